/*
 * Popup for one built tower, with a range indicator, sell button and constrate button. In the
 * normal state, any mouse release destroys the popup. BtnConstrated switches towers that have
 * TurretControlHall into a state where the next press on the UI element named "range" sets the
 * tower's constrated point from a physics raycast, and the popup is destroyed on that press either
 * way. BtnSell refunds half the build cost into LevelManager.BattleGold, destroys the popup and
 * the tower, and shows a flying coin label.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// 建塔操作
/// 作用：确保点击操作和鼠标移动松开这两个操作只有在同一个点的情况下才有效
/// </summary>
public class TowerOperation : MonoBehaviour
{
    private GameObject tower;
    private GameObject btnSell;
    private GameObject btnConstrate;
    private GameObject range;
    private GameObject canvas;
    //辅助
    private LevelManager lm;
    /// <summary>
    /// When true, Update waits for one mouse press to pick a point instead of closing on mouse
    /// release.
    /// </summary>
    private bool isConsState=false;

    public GameObject Tower
    {
        get
        {
            return tower;
        }
        set
        {
            tower = value;
        }
    }

    private void Awake()
    {
        // Children must be ordered range, sell, constrate. The constrate button starts hidden
        // until SetConstratedBtnVisible(true) is called.
        range = transform.GetChild(0).gameObject;
        btnSell = transform.GetChild(1).gameObject;
        btnConstrate = transform.GetChild(2).gameObject;
        btnConstrate.SetActive(false);
    }


    void Start()
    {
        // The object named "Canvas" supplies the GraphicRaycaster for the range check and parents
        // the coin label.
        canvas = GameObject.Find("Canvas");
        lm = GameObject.FindWithTag("LevelManager").GetComponent<LevelManager>();
    }

    void Update()
    {
        if (isConsState)
        {
            if (Input.GetMouseButtonDown(0))
            {
                PointerEventData pd = new PointerEventData(EventSystem.current);
                pd.position = Input.mousePosition;
                GraphicRaycaster gr = canvas.GetComponent<GraphicRaycaster>();
                List<RaycastResult> list = new List<RaycastResult>();
                // The UI raycast tells whether the press landed on the range image; only then is a
                // physics ray cast from the main camera. The loop stops at the first "range"
                // result.
                gr.Raycast(pd, list);
                foreach (RaycastResult rr in list)
                {
                    if (rr.gameObject.name == "range")
                    {
                        Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
                        RaycastHit hit;
                        if (Physics.Raycast(ray, out hit))
                        {
                            Tower.GetComponent<TurretControlHall>().SetConstratedPoint(hit.point, false);
                        }
                        break;
                    }
                }
                // The popup is destroyed on this press whether or not a point was set, so picking
                // a point happens once.
                Destroy(this.gameObject);
                return;
            }
        }
        else if (Input.GetMouseButtonUp(0))
        {
            // In the normal state, releasing the mouse closes the popup.
            Destroy(this.gameObject);
        }
    }

    public void SetConstratedBtnVisible(bool v)
    {
        btnConstrate.SetActive(v);
    }

    /// <summary>
    /// 根据攻击范围更改range的大小
    /// </summary>
    public void UpdateRange()
    {
        Image rangeImg = range.GetComponent<Image>();
        RectTransform rangeRt = rangeImg.transform as RectTransform;
        // The target is the range diameter in sprite pixels. It is divided by the image height and
        // this object's scale so the image matches. For example, attackDistance 3 and 100 pixels
        // per unit give 600; with a height of 200 and scale 1, the result is 3.
        float targetSize = Tower.GetComponent<TurretControl>().attackDistance * 2 * rangeImg.sprite.pixelsPerUnit;
        //和父亲的长度进行比较
        float parentToTarget = targetSize / rangeRt.sizeDelta.y / transform.localScale.y;
        rangeRt.localScale = new Vector3(parentToTarget, parentToTarget, parentToTarget);
    }

    public void BtnSell()
    {
        //加钱
        int addNum = Tower.GetComponent<TurretControl>().buildCost / 2;
        lm.BattleGold += addNum;


        Destroy(this.gameObject);
        Destroy(Tower);

        //飞出金币提示 金币 -
        Vector3 screenPos = Camera.main.WorldToScreenPoint(Tower.transform.position);
        GameObject coinTipPrefab = Resources.Load<GameObject>("Effects/Common/GoldCoin");
        GameObject coinTipGO = GameObject.Instantiate(coinTipPrefab, screenPos, coinTipPrefab.transform.rotation, canvas.transform);
        // The amount text is expected at the first child of the coin prefab's first child.
        coinTipGO.transform.GetChild(0).GetChild(0).GetComponent<Text>().text = "+" + addNum;
    }

    public void BtnConstrated()
    {
        TurretControlHall tch = Tower.GetComponent<TurretControlHall>();
        // Only towers with TurretControlHall support constrate; for others, the buttons and state
        // are left unchanged.
        if (tch == null)
        {
            return;
        }

        this.btnSell.SetActive(false);
        this.btnConstrate.SetActive(false);
        isConsState = true;
    }
}
