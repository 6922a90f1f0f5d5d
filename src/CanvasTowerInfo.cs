/*
 * Tower detail panel. Setting TowerID loads the tower prefab and fills in the stats, attack-type
 * icon, tower icon, quality frame, description image and either a create or a scrap button.
 * BtnCompose and BtnDecompose then spend or earn dust, change the owned count in Global and close
 * the panel. Closing first calls the handlers added through RegisterCloseCallBack, then shrinks
 * the panel over 0.3s and destroys it.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
public class CanvasTowerInfo : UIScene
{
    public delegate void CloseCallBack(CanvasTowerInfo sender);

    public GameObject bg;
    public Text towerDamage;
    public Text towerRange;
    public Text towerHitSpeed;
    public Text towerCost;
    public Text towerBuildGold;
    public Text towerCoolDown;
    public Image towerDescip;
    public Image towerIcon;
    public Image kuang;
    public Image imageAttackIcon;
    public Button compose;
    public Button decompose;
    public Sprite kuangGray;
    public Sprite kuangGreen;
    public Sprite kuangBlue;
    public Sprite kuangOrange;
    public Sprite kuangPurple;
    public Sprite physicalAttackIcon;
    public Sprite magicAttackIcon;
    public AudioClip soundCreat;
    public AudioClip soundDissan;
    /// <summary>
    /// Indexed by towerID - 1, so tower IDs start at 1 and each needs an image here.
    /// </summary>
    public Sprite[] desImgs;

    /// <summary>
    /// Multicast: each RegisterCloseCallBack call adds one more handler.
    /// </summary>
    private event CloseCallBack closeCb;
    private int towerID;
    public int TowerID
    {
        set
        {
            towerID = value;
            GameObject go = MyUtility.GetTowerByID(towerID);
            TurretControl tc = go.GetComponent<TurretControl>();
            Sprite kuangSprite = null;
            // The frame follows tower quality; a quality not listed falls back to the gray frame.
            switch (tc.quality)
            {
                case TowerQuality.Gray:
                    kuangSprite = kuangGray;
                    break;
                case TowerQuality.Green:
                    kuangSprite = kuangGreen;
                    break;
                case TowerQuality.Blue:
                    kuangSprite = kuangBlue;
                    break;
                case TowerQuality.Orange:
                    kuangSprite = kuangOrange;
                    break;
                case TowerQuality.Purple:
                    kuangSprite = kuangPurple;
                    break;
                default:
                    kuangSprite = kuangGray;
                    break;
            }

            // E.g. attackMin 10 and attackMax 20 show "10-20", and attackSpeed 1.5 shows "1.5s".
            towerDamage.text = tc.attackMin + "-" + tc.attackMax;
            towerRange.text = tc.attackDistance.ToString();
            towerHitSpeed.text = tc.attackSpeed + "s";
            towerCost.text = tc.selectCostValue.ToString();
            towerBuildGold.text = tc.buildCost.ToString();
            towerCoolDown.text = tc.buildCoolDown + "s";
            if (tc.damageType == DamageType.Physics)
            {
                imageAttackIcon.sprite = physicalAttackIcon;
            }
            else
            {
                imageAttackIcon.sprite = magicAttackIcon;
            }
            towerIcon.sprite = MyUtility.GetTowerIconByID(towerID).GetComponent<SpriteRenderer>().sprite;
            kuang.sprite = kuangSprite;

            // Only towers with a positive creation cost get a button: an unlocked tower gets scrap
            // marked "+" and its disenchant value, any other gets create marked "-" and its
            // creation cost. The setter turns on one button and turns neither off.
            if (tc.CreateDustValue > 0)
            {

                if (Global.Instance().IsTowerUnlock(towerID))
                {
                    decompose.gameObject.SetActive(true);
                    // Child 2 of the button holds the amount Text.
                    decompose.transform.GetChild(2).GetComponent<Text>().text = "+" + tc.DisenchantDustValue;
                }
                else
                {
                    compose.gameObject.SetActive(true);
                    compose.transform.GetChild(2).GetComponent<Text>().text = "-" + tc.CreateDustValue;
                }
            }
            // E.g. TowerID 1 uses desImgs[0].
            towerDescip.sprite = desImgs[towerID-1];
        }
        get
        {
            return towerID;
        }
    }

    protected override void Start()
    {
        base.Start();

        bg.transform.localScale = new Vector3(0, 0, 0);
        bg.transform.DOScale(1.0f, 0.3f);
    }
    void Update()
    {

    }

    public void BtnClose()
    {
        PlayCommonBtnPressSound();

        // Close handlers run before the shrink starts, while the panel is still fully shown.
        if (closeCb != null)
        {
            closeCb(this);
        }
        bg.transform.DOScale(0, 0.3f).OnComplete(
            () =>
            {
                Destroy(gameObject);
            }
            );
    }

    public void RegisterCloseCallBack(CloseCallBack cb)
    {
        closeCb += cb;
    }

    public void BtnCompose()
    {
        GameObject go = MyUtility.GetTowerByID(TowerID);
        TurretControl tc = go.GetComponent<TurretControl>();

        // E.g. 100 dust and a cost of 40 leaves 60 and raises the owned count by one; with 30 dust
        // the shortage popup appears and nothing changes.
        if (Global.Instance().Dusts >= tc.CreateDustValue)
        {

            // The SDK is told about the creation before the local dust and count change.
            SDKInterface.Instance().CreateTower(TowerID);

            Global.Instance().Dusts -= tc.CreateDustValue;
            Global.Instance().SetTowerLeftNum(TowerID, Global.Instance().GetTowerLeftNum(TowerID) + 1);
            audioSource.clip = soundCreat;
            audioSource.Play();
            BtnClose();
            
        }
        else
        {
            PlayCommonBtnPressSound();
            CommonPopup p = CommonPopup.ShowCommonPopup();
            p.content.text = "You do not have enough dust!";
        }
    }

    public void BtnDecompose()
    {
        // A tower no longer held (a second press during the closing tween) is not scrapped.
        if (!Global.Instance().IsTowerUnlock(TowerID))
        {
            return;
        }
        // Mirrors BtnCompose: reports to the SDK, adds DisenchantDustValue, lowers the owned count
        // by one, plays the sound and closes.
        SDKInterface.Instance().DisenchantTower(TowerID);
        GameObject go = MyUtility.GetTowerByID(TowerID);
        TurretControl tc = go.GetComponent<TurretControl>();
        Global.Instance().Dusts += tc.DisenchantDustValue;
        Global.Instance().SetTowerLeftNum(TowerID, Global.Instance().GetTowerLeftNum(TowerID) - 1);
        audioSource.clip = soundDissan;
        audioSource.Play();
        BtnClose();
    }
    protected override bool KeyBackHandler()
    {
        // The back key closes the same way as the button, close handlers included.
        this.BtnClose();
        return true;
    }
}
