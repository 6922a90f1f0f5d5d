/*
 * Store scene. Start shows chest prices, and shows the free-draw item only when Global allows a
 * free draw. Draws run on the CanvasBaoXiang canvas. Paid chests take gems from Global before
 * starting the draw and report the cost to the SDK; when the player is short of gems, a common
 * popup explains instead. Gem packs are bought through SDKInterface.Purchase by index, and back
 * goes to the map room.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class Store : UIScene
{
    public Text textUncommon;
    public Text textRare;
    public GameObject canvasBaoXiang;
    public GameObject itemFreeLuckDraw;

    /// <summary>
    /// These prices are public, so inspector values replace 299 and 599, and Start displays
    /// whatever values are set.
    /// </summary>
    public int uncommonCost = 299;
    public int rareCost = 599;

    //UI方法

    protected override void Start()
    {
        base.Start();
        this.textUncommon.text = "x" + uncommonCost;
        this.textRare.text = "x" + rareCost;

        if (Global.Instance().CanFreeLuckDraw() == false)
        {
            itemFreeLuckDraw.SetActive(false);
        }
        else
        {
            itemFreeLuckDraw.SetActive(true);
        }
    }

    void Update()
    {
        
    }

    /// <summary>
    /// 返回按钮
    /// </summary>
    public void BtnBack()
    {
        PlayCommonBtnPressSound();
        GotoMapRoomScene();
    }

    /// <summary>
    /// 故事塔按钮
    /// </summary>
    public void BtnSagaChest()
    {
        PlayCommonBtnPressSound();
        SceneManager.LoadScene("SagaChest");
    }

    /// <summary>
    /// 免费的抽奖
    /// </summary>
    public void BtnFreeLuckDraw()
    {
        PlayCommonBtnPressSound();
        this.canvasBaoXiang.SetActive(true);
        // The free draw runs the same uncommon draw as the paid chest, with a null argument.
        this.canvasBaoXiang.GetComponent<CanvasBaoXiang>().StartUncommonChouJiang(null);
        // The draw is recorded in Global and the item is hidden, so the free draw cannot be
        // repeated from this screen.
        Global.Instance().SetHasFreeDraw();
        this.itemFreeLuckDraw.SetActive(false);
    }

    /// <summary>
    /// 中级宝箱按钮
    /// </summary>
    public void BtnUncommonChest()
    {
        PlayCommonBtnPressSound();
        // The check uses >= before subtracting, so gems never drop below zero here. For example,
        // 300 gems buys the uncommon chest and leaves 1, while 298 shows the popup.
        if (Global.Instance().Gems >= uncommonCost)
        {
            Global.Instance().Gems -= uncommonCost;
            this.canvasBaoXiang.SetActive(true);
            this.canvasBaoXiang.GetComponent<CanvasBaoXiang>().StartUncommonChouJiang(null);
            // The SDK is told the gem cost only after the deduction and draw have started.
            SDKInterface.Instance().ChouJiang(uncommonCost);
        }
        else
        {
            CommonPopup cp = ShowCommonPopup();
            cp.content.text = "You do not have enough gems!";
        }

    }

    /// <summary>
    /// 高级宝箱
    /// </summary>
    public void BtnRareChest()
    {
        PlayCommonBtnPressSound();
        if (Global.Instance().Gems >= rareCost)
        {
            Global.Instance().Gems -= rareCost;
            this.canvasBaoXiang.SetActive(true);
            this.canvasBaoXiang.GetComponent<CanvasBaoXiang>().StartRareChouJiang();
            SDKInterface.Instance().ChouJiang(rareCost);
        }
        else
        {
            CommonPopup cp = ShowCommonPopup();
            cp.content.text = "You do not have enough gems!";
        }
    }

    /// <summary>
    /// 钻石商品按钮
    /// </summary>
    /// <param name="index"></param>
    public void BtnDiamonds(int index)
    {
        PlayCommonBtnPressSound();
        // Indices 0 to 5 map in order to six product IDs, and any other index does nothing.
        // StoreGems.BtnDiamonds uses the same table, so the two must be kept matching.
        switch (index)
        {
            case 0:
                SDKInterface.Instance().Purchase("product_gem199");
                break;
            case 1:
                SDKInterface.Instance().Purchase("product_gem299");
                break;
            case 2:
                SDKInterface.Instance().Purchase("product_gem599");
                break;
            case 3:
                SDKInterface.Instance().Purchase("product_gem1399");
                break;
            case 4:
                SDKInterface.Instance().Purchase("product_gem3199");
                break;
            case 5:
                SDKInterface.Instance().Purchase("product_gem6999");
                break;
            default:
                break;
        }


    }




    protected override bool KeyBackHandler()
    {
        // The back key leaves for the map room without the button sound.
        GotoMapRoomScene();
        return true;
    }

}
