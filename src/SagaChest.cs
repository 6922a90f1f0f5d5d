/*
 * Tower collection screen. On Start, each tower ID from 1 to Global.MaxTowerID updates the panel
 * named "tower" + id, showing the remaining count for unlocked towers or "Not Owned". Pressing a
 * tower opens a CanvasTowerInfo prefab for that ID and registers TowerInfoClseCb, so that single
 * panel is refreshed when the info canvas closes. Back returns to Store.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// 故事塔界面
/// </summary>
public class SagaChest : UIScene
{
    public Material gray;
    protected override void Start()
    {
        base.Start();
        InitTowerState();
    }

    void Update()
    {

    }


    void InitTowerState()
    {
        for (int i = 1; i <= Global.MaxTowerID; i++)
        {
            this.UpdateSingleTower(i);
        }
    }

    void UpdateSingleTower(int id)
    {
        //显示塔的数量或者Not owned
        GameObject towerPanelGo = GameObject.Find("tower" + id);
        // An ID with no matching panel in the scene is skipped.
        if (towerPanelGo != null)
        {
            // The count text is expected as the first child of the panel's first child.
            GameObject textGo = towerPanelGo.transform.GetChild(0).GetChild(0).gameObject;
            if (Global.Instance().IsTowerUnlock(id))
            {
                int leftnum = Global.Instance().GetTowerLeftNum(id);
                // For example, a leftnum of 3 shows "x3" at size 36, while "Not Owned" uses size
                // 22.
                textGo.GetComponent<Text>().text = "x" + leftnum;
                textGo.GetComponent<Text>().fontSize = 36;
            }
            else
            {
                textGo.GetComponent<Text>().fontSize = 22;
                textGo.GetComponent<Text>().text = "Not Owned";
            }
        }
    }

    private void TowerInfoClseCb(CanvasTowerInfo sender)
    {
        // Only the tower whose info canvas closed is redrawn, using the ID stored on that canvas.
        this.UpdateSingleTower(sender.TowerID);
    }

    /// <summary>
    /// 返回按钮
    /// </summary>
    public void BtnBack()
    {
        PlayCommonBtnPressSound();
        SceneManager.LoadScene("Store");
    }
    /// <summary>
    /// 塔的按钮
    /// </summary>
    public void BtnTowerPress(int towerid)
    {
        GameObject canvasPerf = Resources.Load<GameObject>("Prefabs/CanvasTowerInfo");
        GameObject canvasInstance = GameObject.Instantiate(canvasPerf);
        // TowerID is set on the instance before the close callback is registered, so the
        // callback's sender.TowerID is the tower that was pressed.
        canvasInstance.GetComponent<CanvasTowerInfo>().TowerID = towerid;

        canvasInstance.GetComponent<CanvasTowerInfo>().RegisterCloseCallBack(TowerInfoClseCb);
    }

    protected override bool KeyBackHandler()
    {
        SceneManager.LoadScene("Store");
        return true;
    }

}
