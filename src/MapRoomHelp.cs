using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// 地图界面帮助界面
/// </summary>
public class MapRoomHelp : MonoBehaviour {

    //全局变量(1:是或显示 0:否或不显示)
    private bool isMapRoomHelpShow;

    void Start()
    {
        // The saved flag means the help has been shown before, not that it should be shown.
        isMapRoomHelpShow = PlayerPrefs.GetInt("MapRoomHelpShow", 0) > 0 ? true : false;
        CheckHelp();
    }


    void Update()
    {

    }


    /// <summary>
    /// 插入帮助UI
    /// </summary>
    private void CheckHelp()
    {
        if (isMapRoomHelpShow)
        {
            // After level 1 the map leads to the store's draw until CanvasStoreHelp1 saves MapRoomGotoChouJiang.
            if (Global.Instance().UnlockLevelNum >= 2 && PlayerPrefs.GetInt("MapRoomGotoChouJiang", 0) == 0)
            {
                Instantiate(Resources.Load<GameObject>("Prefabs/CanvasMapRoomGotoCjHelp"));
            }
            return ;
        }
        GameObject canvasPrefab = Resources.Load<GameObject>("Prefabs/CanvasMapRoomHelp");
        Instantiate(canvasPrefab);
        // The flag is saved as soon as the help opens, so it shows only once even if it is closed
        // early.
        this.isMapRoomHelpShow = true;
        PlayerPrefs.SetInt("MapRoomHelpShow", 1);
    }
}
