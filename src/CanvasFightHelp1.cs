/*
 * Fight tutorial overlay that pauses time on Start and loops a finger moving toward targetPoint.
 * HelpFinish destroys it, and OnDestroy restores the time scale and stops the finger tween.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using DG.Tweening;

public class CanvasFightHelp1 : UIScene
{
    public GameObject targetPoint;
    public GameObject finger;
    Tweener tw;
    protected override void Start()
    {
        Time.timeScale = 0;
        tw = finger.transform.DOMove(targetPoint.transform.position, 1.2f, false).SetLoops(int.MaxValue);
    }
    void Update()
    {

    }

    public void HelpFinish()
    {
        Destroy(gameObject);
    }


    void OnDestroy()
    {
        Time.timeScale = 1.0f;
        // The tween loops int.MaxValue times, so it has to be killed here rather than left to end
        // by itself.
        tw.Kill(false);
    }

    protected override bool KeyBackHandler()
    {
        return true;
    }
}
