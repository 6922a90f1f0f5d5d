/*
 * World map scene. Start marks each of levels 1 to 50 with a star prefab, moves qizi onto the
 * current unlocked level, and shows the map page that holds it. It also shows the start hint,
 * free-gems button or ready-fight canvas depending on Global, PlayerPrefs and SDK state.
 * UpdateMapPanel switches map pages and juanZhou buttons together with fade tweens. Picking a
 * level stores it in Global.CurrLevelNumber and opens canvasReadyFight; the back key closes that
 * canvas before leaving for Main.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using DG.Tweening;

/// <summary>
/// 世界地图界面
/// </summary>
public class MapRoom : UIScene
{
    public GameObject qizi;
    public GameObject lvQiPrefab1;
    public GameObject lvQiPrefab2;
    public GameObject lvQiPrefab3;
    public GameObject btnFreeGems;

    public Image[] maps;
    public Image[] juanZhouBtns;
    public Sprite juanZhouSelected;
    public Sprite juanZhouNotSelected;

    public Canvas canvasReadyFight;

    public GameObject starHere;

    protected override void Start()
    {
        base.Start();
        InitLevelData();
        PlayBackgroundMusic();

        //帮助已显示且尚未通关第一关，显示起点指引
        if (Global.Instance().UnlockLevelNum == 1 && PlayerPrefs.GetInt("MapRoomHelpShow", 0) > 0)
        {
            starHere.SetActive(true);
        }
        //有赠送广告
        if (SDKInterface.Instance().HasOfferAd())
        {
            btnFreeGems.SetActive(true);
        }
        //从准备战斗返回
        if (Global.Instance().BattleDeckComeFromReadyFight)
        {
            // This reopens the ready-fight canvas for the level that was chosen before. The flag
            // is then cleared, so later visits to the map do not reopen it.
            LevelBtnPress(Global.Instance().CurrLevelNumber);
            Global.Instance().BattleDeckComeFromReadyFight = false;
        }
    }


    void Update()
    {

    }

    /// <summary>
    /// 赠送按钮
    /// </summary>
    public void BtnFreeGems()
    {
        SDKInterface.Instance().ShowOfferAd();
    }
    /// <summary>
    /// 初始化关卡的数据
    /// </summary>
    private void InitLevelData()
    {
        int unlockLevelNum = Global.Instance().UnlockLevelNum;
        // Every index from 1 to 50 relies on a scene object named "level" + i.
        for (int i = 1; i <= 50; i++)
        {
            GameObject go = GameObject.Find("level" + i);

            // Only levels below UnlockLevelNum count as cleared. A cleared level gets the prefab
            // matching its star count, and a count outside 1 to 3 gets none.
            if (i < unlockLevelNum)
            {
                //设置level底部的立绘
                int starnum = Global.Instance().GetLevelStar(i);
                if (starnum == 1)
                {
                    Instantiate(lvQiPrefab1, go.transform.position, Quaternion.identity, go.transform.parent);
                }
                else if (starnum == 2)
                {
                    Instantiate(lvQiPrefab2, go.transform.position, Quaternion.identity, go.transform.parent);
                }
                else if (starnum == 3)
                {
                    Instantiate(lvQiPrefab3, go.transform.position, Quaternion.identity, go.transform.parent);
                }

            }
            if (i == unlockLevelNum)
            {
                // qizi is reparented to the level's parent first and then placed at the level's
                // world position.
                qizi.transform.SetParent(go.transform.parent);
                qizi.transform.position = go.transform.position;
            }
        }
        // The page is (unlock - 1) / 10 + 1, capped at maps.Length. For example, unlock 23 gives
        // 22 / 10 + 1 = 3, and unlock 1 gives page 1.
        this.UpdateMapPanel((unlockLevelNum - 1) / 10 + 1 > this.maps.Length ? this.maps.Length : (unlockLevelNum - 1) / 10 + 1);
    }

    /// <summary>
    /// 卷轴按钮
    /// </summary>
    public void JuanZhouBtnPress(int num)
    {
        //界面变化
        PlayCommonBtnPressSound();
        UpdateMapPanel(num);
        
    }

    /// <summary>
    /// pageNumber is 1-based and is compared with index + 1.
    /// </summary>
    private void UpdateMapPanel(int pageNumber)
    {
        //更新地图周围的状态
        if (this.maps != null)
        {
            for (int i = 0; i < this.maps.Length; i++)
            {
                //设置渐变效果
                if (i == pageNumber - 1)
                {
                    // Killing the page's running tweens first stops an earlier fade-out's
                    // OnComplete from deactivating a page that is now selected.
                    DOTween.Kill(this.maps[i]);
                    this.maps[i].gameObject.SetActive(true);
                    // The selected page starts fully transparent and fades in over 0.5 seconds.
                    this.maps[i].color = new Color(1, 1, 1, 0);
                    this.maps[i].DOFade(1, 0.5f);
                }
                else
                {
                    DOTween.Kill(this.maps[i]);
                    this.maps[i].color = new Color(1, 1, 1, 1);
                    // Every other page is forced opaque, fades out over 0.35 seconds, and is
                    // deactivated when its tween completes, found through tw.target.
                    Tweener tw = this.maps[i].DOFade(0, 0.35f);
                    
                    tw.OnComplete(() =>
                    {
                        ((Image)tw.target).gameObject.SetActive(false);
                    });
                }
            }
        }

        //更改按钮的状态
        if (this.juanZhouBtns != null)
        {
            for (int i = 0; i < this.juanZhouBtns.Length; i++)
            {
                // Button index i belongs to page i + 1, matching the map indices above.
                if (i == pageNumber - 1)
                {
                    this.juanZhouBtns[i].sprite = juanZhouSelected;
                }
                else
                {
                    this.juanZhouBtns[i].sprite = juanZhouNotSelected;
                }
            }
        }
    }

    /// <summary>
    /// BattleDeck组队按钮
    /// </summary>
    public void BattleDeckBtnPress()
    {
        PlayCommonBtnPressSound();
        SceneManager.LoadScene("BattleDeck");
    }

    /// <summary>
    /// King房间按钮
    /// </summary>
    public void KingRoomBtnPress()
    {
        PlayCommonBtnPressSound();
        SceneManager.LoadScene("HeroRoom");
    }

    /// <summary>
    /// Store按钮
    /// </summary>
    public void StoreBtnPress()
    {
        PlayCommonBtnPressSound();
        SceneManager.LoadScene("Store");
    }

    /// <summary>
    /// 地图上的按钮
    /// </summary>
    public void LevelBtnPress(int levelNum)
    {
        // Presses on levels beyond UnlockLevelNum are ignored without any sound.
        if (levelNum > Global.Instance().UnlockLevelNum)
        {
            return;
        }
        PlayCommonBtnPressSound();
        Global.Instance().CurrLevelNumber = levelNum;
        canvasReadyFight.gameObject.SetActive(true);

    }

    protected override bool KeyBackHandler()
    {
        // With the ready-fight canvas open, the back key only closes it; otherwise it returns to
        // Main.
        if (canvasReadyFight.gameObject.activeInHierarchy)
        {
            canvasReadyFight.gameObject.SetActive(false);
        }
        else
        {
            SceneManager.LoadScene("Main");
        }
        return true;
    }
}
