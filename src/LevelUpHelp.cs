/*
 * Pauses the game while this help overlay exists. Start sets Time.timeScale to 0, and OnDestroy
 * restores it to 1 however the object is destroyed, including through BtnGotIt.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using DG.Tweening;

/// <summary>
/// 升级帮助界面
/// </summary>
public class LevelUpHelp : MonoBehaviour
{
    void Start()
    {
        Time.timeScale = 0;
    }

    void Update()
    {
        
    }

    /// <summary>
    /// 点击Got it按钮
    /// </summary>
    public void BtnGotIt()
    {
        Destroy(this.gameObject);
        
    }

    private void OnDestroy()
    {
        Time.timeScale = 1;
        
    }

}
