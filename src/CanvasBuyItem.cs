/*
 * Shows one purchasable item and buys it with gems. Setting SelectItemIndex fills in the name,
 * description, icon and a price scaled by BuyXiShu. BtnBuyItem works out that same scaled price
 * and then either takes the gems and stores the item count, or opens a shortage popup whose OK
 * loads the gem store. Buying and closing both hide the panel first and then raise buyOkCb or
 * buyCloseCb, so the panel's owner can refresh.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
public class CanvasBuyItem : UIScene
{
    public delegate void BuyItemOKCallBack(int index);
    public delegate void BuyItemCloseCallBack();

    public event BuyItemOKCallBack buyOkCb;
    public event BuyItemCloseCallBack buyCloseCb;

    public Text buyItemName;
    public Text buyItemDes;
    public Text buyItemPrice;
    public Image buyItemIcon;
    public Button btnBuy;
    /// <summary>
    /// Indexed by the selected item index, so there must be one sprite for each index that callers
    /// use.
    /// </summary>
    public Sprite[] itemIcons=new Sprite[3];
    private int selectItemIndex;
    public int SelectItemIndex
    {
        set
        {
            selectItemIndex = value;
            UpdateBuyItemCanvas();
        }
        get
        {
            return selectItemIndex;
        }
    }
    //购买3种道具的系数
    public float BuyXiShu
    {
        get;set;
    }
    public GameObject bg;

    void Awake()
    {
        // Starts at 1, so prices show unscaled until a caller sets another coefficient.
        BuyXiShu = 1.0f;
    }
    protected override void Start()
    {
        base.Start();
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        // Restarting from zero scale on every enable makes each reopen replay the 0.5s pop-in.
        bg.transform.localScale = Vector3.zero;
        bg.transform.DOScale(1, 0.5f);
    }
    void Update()
    {

    }

    public void BtnBuyItemClose()
    {
        PlayCommonBtnPressSound();

        gameObject.SetActive(false);
        if (buyCloseCb!=null)
        {
            // The handler runs after the panel has already been deactivated.
            buyCloseCb();
        }
    }

    void UpdateBuyItemCanvas()
    {
        buyItemName.text = Global.Instance().GetItemName(selectItemIndex);
        buyItemDes.text = Global.Instance().GetItemDes(selectItemIndex);
        // The scaled price is truncated to an int, e.g. a price of 45 with BuyXiShu 0.5 gives 22.5
        // and shows 22.
        buyItemPrice.text = ((int)(Global.Instance().GetItemPrice(selectItemIndex)*BuyXiShu)).ToString();
        buyItemIcon.sprite = itemIcons[selectItemIndex];
    }

    public void BtnBuyItem()
    {
        PlayCommonBtnPressSound();

        int mGems = Global.Instance().Gems;
        // Uses the same formula as the displayed price, so the amount charged matches what the
        // player saw.
        int needGems =(int)(Global.Instance().GetItemPrice(selectItemIndex)*BuyXiShu);
        if (needGems > mGems)
        {
            CommonPopup p = CanvasBuyItem.ShowCommonPopup();
            p.AddOkEvent(PopupOK);
            p.content.text = "You do not have enough gems!";
        }
        else
        {
            Global.Instance().Gems = Global.Instance().Gems - needGems;
            // Stores a count of 3 for the item; it does not add to the existing count.
            Global.Instance().SetItemNum(selectItemIndex, 3);
            gameObject.SetActive(false);
            if (buyOkCb != null)
            {
                // Passes the index through the property, which holds the same value as
                // selectItemIndex.
                buyOkCb(SelectItemIndex);
            }
        }
    }

    void PopupOK()
    {
        // A fresh copy of the store prefab is instantiated each time the popup's OK is pressed.
        Object go=Resources.Load("Prefabs/CanvasStoreGems");
        Object.Instantiate(go);
    }
    void PopupCancel()
    {

    }
    protected override bool KeyBackHandler()
    {
        // The back key acts like the close button, including the close callback.
        BtnBuyItemClose();
        return true;
    }
}
