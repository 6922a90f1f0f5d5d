/*
 * Enemy tip popup that pauses the game while it is up. Start sets timeScale to 0, pops the panel
 * in and plays showTip, and OnDestroy sets timeScale back to 1. Only BtnGotId dismisses it,
 * shrinking the panel and then destroying the object.
 */
using UnityEngine;
using DG.Tweening;

public class CanvasEnemyTipControl : UIScene
{
    public GameObject bg;

    public AudioClip showTip;

    protected override void Start()
    {
        base.Start();

        Time.timeScale = 0;
        bg.transform.localScale = Vector3.zero;
        bg.transform.DOScale(1.0f, 0.3f);

        MusicAndSound.Instance().PlaySound(audioSource, showTip);
    }
    void Update()
    {

    }

    void OnDestroy()
    {
        Time.timeScale = 1.0f;
    }

    public void BtnGotId()
    {
        PlayCommonBtnPressSound();
        bg.transform.DOScale(0, 0.3f).OnComplete(
            () =>
            {
                Object.Destroy(gameObject);
            }
            );
    }
    protected override bool KeyBackHandler()
    {
        // Does nothing else, so the back key does not close this tip.
        return true;
    }
}
