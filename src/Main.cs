/*
 * Title scene. Start initializes Global, plays music, tells the Android activity through
 * FirstSceneLoaded, and slides the logo down over 0.5 seconds. A click outside any UI element
 * opens the map room, and the back key asks the SDK for its exit ad.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using DG.Tweening;

public class Main : UIScene {

    public GameObject logo;
    private Canvas canvas;


    protected override void Start()
    {
        base.Start();
        Global.Instance();
        canvas = GameObject.Find("Canvas").GetComponent<Canvas>();
        PlayBackgroundMusic();

        //java call
        if (Application.platform == RuntimePlatform.Android)
        {
            // This runs only on Android and requires the current activity to expose a method named
            // FirstSceneLoaded.
            AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity");
            jo.Call("FirstSceneLoaded");
        }

        //LOGO动画
        logo.transform.localPosition = new Vector3(0, 16, 3.85f);
        logo.transform.DOLocalMove(new Vector3(0, 3.4f, 3.85f), 0.5f);
        

    }


    void Update()
    {
        // Clicks that land on UI are ignored here, so pressing a title-screen button does not also
        // change the scene.
        if (Input.GetMouseButtonDown(0) && !MyUtility.IsPointerOverUIObject(canvas, Input.mousePosition))
        {
            GotoMapRoomScene();
        }
    }

    protected override bool KeyBackHandler()
    {
        SDKInterface.Instance().ExitGameAd();
        return true;
    }
}
