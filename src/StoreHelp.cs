/*
 * Activates canvasStoreHelp1 on Start when the StoreHelpShow flag is unset and at least level 2 is
 * unlocked. This class only reads that flag and never sets it.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

/// <summary>
/// Store界面的步骤指引
/// </summary>
public class StoreHelp : MonoBehaviour
{
    public GameObject canvasStoreHelp1;

    private void Start()
    {
        CheckHelp();

    }

    private void Update()
    {
        
    }

    //检查是否是第一次进入到这个界面
    private void CheckHelp()
    {
        bool isStoreHelpShow = PlayerPrefs.GetInt("StoreHelpShow", 0) > 0 ? true : false;
        // With UnlockLevelNum below 2 the guide is never shown, whatever the flag holds.
        if (isStoreHelpShow || Global.Instance().UnlockLevelNum < 2)
        {
            return;
        }
        else
        {
            canvasStoreHelp1.SetActive(true);
        }


    }
}
