/*
 * Runs the card draw shown after a level is won. Start picks which of eight card slots hides the
 * best tower, and picks that tower from the pool that matches the level's star count. A press is
 * accepted only after AniFinished has set canGetReward, and only once. CardPress then decides the
 * tower for the pressed card and flips it with ShowCard, which grants the tower when the tween
 * ends. A miss is followed by ShowBest, which reveals the best card without granting it. BtnBack
 * loads the MapRoom scene, asking for confirmation first when nothing has been granted.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class AfterWin : UIScene
{
    public Image[] cards;
    public Sprite[] cardSpriteBg;
    public Image bestSybol;
    public AudioClip chouDaoKaPai;
    public AudioClip kaPaiFanZhuan;
    public AudioClip kaPaiFeiChu;
    public Sprite glowSpr;

    Animator ani;

    /// <summary>
    /// Slot 0 to 7 holding the best tower. Random.Range with int bounds excludes 8, so cards needs
    /// at least eight entries for ShowBest to index it.
    /// </summary>
    int bestIndex;
    int bestTowerId;
    int starNum;
    /// <summary>
    /// Set by AniFinished and cleared by the first accepted CardPress, so only one card can be
    /// drawn per visit.
    /// </summary>
    bool canGetReward = false;
    /// <summary>
    /// Becomes true only inside the flip tween's completion, so pressing back during the 1.5 second
    /// flip still asks for confirmation.
    /// </summary>
    bool hasGet = false;

    /// <summary>
    /// Used both as the picked card's flip duration and as the delay before ShowBest, so the best
    /// card turns only after the picked one has finished.
    /// </summary>
    float cardAniTime = 1.5f;

    /// <summary>
    /// Indexed by the tower quality cast to int, the same index used for cardSpriteBg; it holds
    /// five entries.
    /// </summary>
    Color[] glowColors = new Color[]
    {
        new Color(1f, 1f, 1f, 1f),
        new Color(0.2352f, 1f, 0f, 1f),
        new Color(0f, 0.647f, 0.855f, 1f),
        new Color(1f, 0.729f, 0f, 1f),
        new Color(0.607f, 0.05f, 1f, 1f)
    };

    /// <summary>
    /// 起到跳到卡片翻转结束的时间
    /// </summary>
    bool hasSkipAni = false;
    protected override void Start()
    {
        base.Start();
        //发奖信息
        UnityEngine.Random.InitState(System.DateTime.Now.Minute);
        bestIndex = UnityEngine.Random.Range(0, 8);
        // Reads the stars of the level just won; 1 star gives a green tower, 2 a blue one,
        // anything else an orange one.
        starNum = Global.Instance().GetLevelStar(Global.Instance().CurrLevelNumber);
        if (starNum == 1)
        {
            bestTowerId = Global.Instance().greenTowerID[UnityEngine.Random.Range(0, Global.Instance().greenTowerID.Length)];
        }
        else if (starNum == 2)
        {
            bestTowerId = Global.Instance().blueTowerID[UnityEngine.Random.Range(0, Global.Instance().blueTowerID.Length)];
        }
        else
        {
            bestTowerId = Global.Instance().orangeTowerID[UnityEngine.Random.Range(0, Global.Instance().orangeTowerID.Length)];
        }
        ani = GetComponent<Animator>();

        //播放音乐
        PlayBackgroundMusic();
    }

    private void Update()
    {
        // Only the first click jumps the Canvas_kapai state to 5.6 seconds; later clicks do
        // nothing here.
        if (Input.GetMouseButtonDown(0) && !hasSkipAni)
        {
            ani.PlayInFixedTime("Canvas_kapai", 0, 5.6f);

            hasSkipAni = true;
        }
    }

    public void CardPress(int index)
    {
        if (!canGetReward)
        {
            return;
        }
        canGetReward = false;
        ani.Stop();
        int towerID = 0;
        if (index == bestIndex)
        {
            towerID = bestTowerId;
        }
        else
        {
            // Range(1, 100) returns 1 to 99, so 10 of 99 values (about 10.1%) take this branch. A
            // 2-star level then gives green, 3 stars gives blue, and any other count gives gray.
            if (UnityEngine.Random.Range(1, 100) <= 10)//暂时10%概率抽到排名更高炮塔
            {
                if (starNum == 2)
                {
                    towerID = Global.Instance().greenTowerID[UnityEngine.Random.Range(0, Global.Instance().greenTowerID.Length)];
                }
                else if (starNum == 3)
                {
                    towerID = Global.Instance().blueTowerID[UnityEngine.Random.Range(0, Global.Instance().blueTowerID.Length)];
                }
                else
                {
                    towerID = Global.Instance().grayTowerID[UnityEngine.Random.Range(0, Global.Instance().grayTowerID.Length)];
                }
            }
            else
            {
                towerID = Global.Instance().grayTowerID[UnityEngine.Random.Range(0, Global.Instance().grayTowerID.Length)];
            }
            // Only a miss schedules ShowBest; a hit already moves the best symbol through its own
            // flip.
            Invoke("ShowBest", cardAniTime);
        }
        // Three full turns (1080 degrees) in 1.5 seconds. The tower is always granted, and the
        // best symbol moves only when the pressed slot is the best one.
        ShowCard(towerID, index, cardAniTime, 360 * 3, true, index == bestIndex ? true : false);
    }

    void ShowBest()
    {
        // A half turn in 0.2 seconds with getTower false, so the best card is revealed without the
        // sounds or a reward.
        ShowCard(bestTowerId, bestIndex, 0.2f, 180, false, true);
    }

    void ShowCard(int id, int index, float time, float degree, bool getTower, bool showBestSybol)
    {
        if (getTower)
        {
            MusicAndSound.Instance().PlaySound(audioSource, kaPaiFanZhuan); //播放音乐
        }
        Image card = cards[index];
        // FastBeyond360 lets a 1080 degree target spin all three turns instead of taking the
        // shortest angle. Everything in the callback runs only once the rotation finishes.
        card.transform.parent.DORotate(new Vector3(0, degree, 0), time, RotateMode.FastBeyond360).OnComplete(() =>
        {
            #region 宝石
            GameObject towerGO = MyUtility.GetTowerByID(id);
            int colorIndex = (int)towerGO.GetComponent<TurretControl>().quality;
            card.sprite = cardSpriteBg[colorIndex];
            #endregion

            Image glow = card.transform.parent.GetComponent<Image>();
            glow.sprite = glowSpr;
            glow.color = glowColors[colorIndex];

            // A new child holding the tower icon is created on every flip, placed at the card's
            // world position and sized 120 by 120.
            GameObject iconHolder = new GameObject();
            iconHolder.transform.parent = card.transform;
            iconHolder.transform.position = card.transform.position;
            Image icon = iconHolder.AddComponent<Image>();
            icon.preserveAspect = true;
            icon.rectTransform.sizeDelta = new Vector2(120, 120);
            icon.rectTransform.localScale = new Vector3(1, 1, 1);

            GameObject iconGO = MyUtility.GetTowerIconByID(id);
            icon.sprite = iconGO.GetComponent<SpriteRenderer>().sprite;

            if (getTower)
            {
                // Adds one to the tower's stored count in Global.
                Global.Instance().SetTowerLeftNum(id, Global.Instance().GetTowerLeftNum(id) + 1);
                hasGet = true;
                MusicAndSound.Instance().PlaySound(audioSource, chouDaoKaPai); //播放音乐
            }

            if (showBestSybol)
            {
                // Moves the best symbol to 10 units right of and below the card's centre over 0.4
                // seconds.
                bestSybol.rectTransform.DOMove(new Vector3(card.rectTransform.position.x + 10, card.rectTransform.position.y - 10, 0), 0.4f);
            }
        });
    }

    public void BtnBack()
    {
        if (hasGet)
        {
            SceneManager.LoadScene("MapRoom");
        }
        else
        {
            // Without a grant, leaving goes through the common popup, and only its OK event loads
            // MapRoom.
            var popup = ShowCommonPopup();
            popup.AddOkEvent(() =>
                {
                    SceneManager.LoadScene("MapRoom");
                });
            popup.content.text = "Are you sure to give up your reward ?";
        }

    }

    public void AniFinished()
    {
        canGetReward = true;
    }

    public void CardFly()
    {
        MusicAndSound.Instance().PlaySound(audioSource, kaPaiFeiChu); //播放音乐
    }
}
