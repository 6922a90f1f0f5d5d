/*
 * Store tutorial step whose button starts an uncommon draw. It closes itself, stores two
 * PlayerPrefs flags, uses up the free draw, hides the free-draw entry and passes three fixed
 * values to CanvasBaoXiang.StartUncommonChouJiang.
 */
using UnityEngine;
using System.Collections.Generic;

public class CanvasStoreHelp1 : UIScene
{
    public GameObject canvasBaoXiang;
    public GameObject itemFreeLuckDraw;
    public void BtnChouJiang()
    {
        Object.Destroy(gameObject);
        PlayerPrefs.SetInt("StoreHelpShow", 1);
        PlayerPrefs.SetInt("MapRoomGotoChouJiang", 1);
        Global.Instance().SetHasFreeDraw();
        itemFreeLuckDraw.SetActive(false);
        // The list capacity comes from CanvasBaoXiang.uncommonNum; the three values are added in
        // this order.
        List<int> uncommonList = new List<int>(CanvasBaoXiang.uncommonNum);
        uncommonList.Add(18);
        uncommonList.Add(34);
        uncommonList.Add(29);

        canvasBaoXiang.GetComponent<CanvasBaoXiang>().StartUncommonChouJiang(uncommonList);
    }
    protected override bool KeyBackHandler()
    {
        return true;
    }
}
