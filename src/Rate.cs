/*
 * Rating prompt that hides itself on Start unless it has never been answered and UnlockLevelNum is
 * above 10. When it does show, its background scales up from zero over 0.6 seconds. Both buttons
 * and the back key store hasRate = 1, so the prompt never returns; only BtnRate opens the rating
 * page through the SDK.
 */
using UnityEngine;
using DG.Tweening;

public class Rate : UIScene
{

    public GameObject bgImg;
    protected override void Start()
    {
        base.Start();
        if (CheckCanShow() == false)
        {
            this.gameObject.SetActive(false);
        }
        else
        {
            bgImg.transform.localScale = Vector3.zero;
            bgImg.transform.DOScale(1, 0.6f);
        }
    }

    private bool CheckCanShow()
    {
        //没有显示过并且通过了图2关
        if (PlayerPrefs.GetInt("hasRate", 0) == 0 && Global.Instance().UnlockLevelNum > 10)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// BtnRate
    /// </summary>
    public void BtnRate()
    {
        //显示过了评分界面，之后就再不显示了
        PlayerPrefs.SetInt("hasRate", 1);
        // The prompt is hidden before the SDK leaves for the rating page.
        this.gameObject.SetActive(false);
        SDKInterface.Instance().GotoRate();
    }

    /// <summary>
    /// BtnLater
    /// </summary>
    public void BtnLater()
    {
        //显示过了评分界面，之后就再不显示了
        PlayerPrefs.SetInt("hasRate", 1);
        this.gameObject.SetActive(false);
    }

    protected override bool KeyBackHandler()
    {
        // The back key counts as "later", so it also stops the prompt from appearing again.
        BtnLater();
        return true;
    }
}
