/*
 * Generic popup with a text body and OK and Cancel buttons. Callers create it, set content and
 * attach handlers with AddOkEvent or AddCancelEvent. A button press plays the click sound, runs
 * that button's handlers if any are attached and then destroys the popup.
 */
using UnityEngine;
using DG.Tweening;
public class CommonPopup : UIScene
{
    public delegate void BtnEvent();

    private event BtnEvent btnOkEvt; //确定按钮事件
    private event BtnEvent btnCancelEvt;  //取消按钮事件

    public UnityEngine.UI.Text content;
    public UnityEngine.UI.Button btnOk;
    public UnityEngine.UI.Button btnCancel;
    public GameObject bg;

    protected override void Start()
    {
        base.Start();

        bg.transform.localScale = Vector3.zero;
        bg.transform.DOScale(1f, 0.3f);
    }
    void Update()
    {
      
    }

    //确定按钮按下
    public void BtnOkPress()
    {
        PlayCommonBtnPressSound();

        if (btnOkEvt!=null)
        {
            btnOkEvt();
        }
        Destroy(gameObject);
    }
    //取消按钮按下
    public void BtnCancelPress()
    {
        PlayCommonBtnPressSound();
        if (btnCancelEvt!=null)
        {
            btnCancelEvt();
        }
        Destroy(gameObject);
    }

    //添加确定按钮事件
    public void AddOkEvent(BtnEvent call)
    {
        // Multicast: adding the same handler twice makes it run twice.
        btnOkEvt += call;
    }
    //添加取消按钮事件
    public void AddCancelEvent(BtnEvent call)
    {
        btnCancelEvt += call;
    }

    protected override bool KeyBackHandler()
    {
        // The back key counts as Cancel and runs the cancel handlers.
        BtnCancelPress();
        return true;
    }
}
