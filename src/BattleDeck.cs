/*
 * Drives the battle deck screen. Owned tower ids from Global are sorted by tower type into four
 * lists, the bottom scroll view shows the list for currTypeIndex, and the top slots show
 * Global.selectedTowerIDs with a frame sprite per quality. Update writes the selected towers'
 * summed cost against the player's owned cost every frame. A marker per type stays lit while that
 * type has towers whose unlock tip Global has not marked shown; opening that type's tab hides the
 * marker and marks them shown. Closing any tower info canvas rebuilds the lists and both panels
 * from Global.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class BattleDeck : UIScene
{
    /// <summary>
    /// 0 is archery, 1 bombard, 2 hall and 3 magic. It also indexes tanhaoArray and the type
    /// sprites, and it starts at 0, so the archery list shows first.
    /// </summary>
    int currTypeIndex;

    public Text cost;

    /// <summary>
    /// Frame for top slots beyond the number of selected towers.
    /// </summary>
    public Sprite kuang0;

    /// <summary>
    /// Sprites ending in 1 frame the top selected slots and those ending in 2 frame the bottom
    /// icons; the one used is chosen by TurretControl.quality.
    /// </summary>
    public Sprite kuangGray1;
    public Sprite kuangGreen1;
    public Sprite kuangBlue1;
    public Sprite kuangOrange1;
    public Sprite kuangPurple1;

    public Sprite kuangGray2;
    public Sprite kuangGreen2;
    public Sprite kuangBlue2;
    public Sprite kuangOrange2;
    public Sprite kuangPurple2;

    public Sprite[] typeSprsSelected;
    public Sprite[] typeSprsNonSelected;

    public Button[] selectedTowerBtns;
    public Image[] btnTowerTypes;

    public GameObject canvasCost;

    public GameObject bottomTowerIconPref;

    public RectTransform viewContent;

    /// <summary>
    /// While true, BtnTowerTypePress ignores presses, so the bottom list is not rebuilt during a
    /// drag.
    /// </summary>
    private bool isDragingTower = false;

    //弓箭塔能力list
    List<int> archeryTowers = new List<int>();
    //炸弹塔能力list
    List<int> bombardTowers = new List<int>();
    //兵营能力list
    List<int> hallTowers = new List<int>();
    //魔法塔能力list
    List<int> magicTowers = new List<int>();

    /// <summary>
    /// Icons currently in viewContent. UpdateBottomPanel destroys and refills this list, and
    /// BtnBottomTowerPress matches against it by reference.
    /// </summary>
    List<GameObject> bottomShowedTowers = new List<GameObject>();

    /// <summary>
    /// One entry per type index, 0 to 3.
    /// </summary>
    public GameObject[] tanhaoArray;

    /// <summary>
    /// 不显示解锁弓箭塔解锁提示的列表（没必要及时更新，下次切换的时候更新即可）
    /// </summary>
    List<int> noShowUnlockTipArchery = new List<int>();
    /// <summary>
    /// 不显示解锁炸弹塔解锁提示的列表（没必要及时更新，下次切换的时候更新即可）
    /// </summary>
    List<int> noShowUnlockTipBombard = new List<int>();
    /// <summary>
    /// 不显示解锁兵营解锁提示的列表（没必要及时更新，下次切换的时候更新即可）
    /// </summary>
    List<int> noShowUnlockTipHall = new List<int>();
    /// <summary>
    /// 不显示解锁魔法塔解锁提示的列表（没必要及时更新，下次切换的时候更新即可）
    /// </summary>
    List<int> noShowUnlockTipMagic = new List<int>();

    public bool IsDragingTower
    {
        get
        {
            return isDragingTower;
        }

        set
        {
            isDragingTower = value;
        }
    }

    /// <summary>
    /// InitOwnTowers must run first because UpdateBottomPanel reads the per-type lists it fills.
    /// </summary>
    protected override void Start()
    {
        base.Start();

        InitOwnTowers();

        UpdateSelectTowerPanel();
        UpdateBottomPanel();
    }

    private void Update()
    {
        // For example, a selected cost of 7 against 10 owned shows "7/10". The sum is recomputed
        // from every selected tower each frame.
        cost.text = GetSelectTowersTotalCost().ToString()+"/"+PlayerControl.GetOwnedCostValue().ToString();
    }

    /// <summary>
    /// Rebuilds all eight lists from scratch, so calling it again never duplicates ids. Towers
    /// whose type is none of the four are left out of every list.
    /// </summary>
    void InitOwnTowers()
    {
        List<int> ownedIDs = Global.Instance().ownedTowerIDs;
        archeryTowers.Clear();
        bombardTowers.Clear();
        hallTowers.Clear();
        magicTowers.Clear();

        noShowUnlockTipArchery.Clear();
        noShowUnlockTipBombard.Clear();
        noShowUnlockTipHall.Clear();
        noShowUnlockTipMagic.Clear();

        foreach (int id in ownedIDs)
        {
            GameObject tower = MyUtility.GetTowerByID(id);
            TurretControl towerControl = tower.GetComponent<TurretControl>();
            switch (towerControl.towerType)
            {
                case TowerType.Archery:
                    archeryTowers.Add(id);
                    if (!Global.Instance().IsTowerUnlockTipShow(id))
                    {
                        noShowUnlockTipArchery.Add(id);
                    }
                    break;
                case TowerType.Bombard:
                    bombardTowers.Add(id);
                    if (!Global.Instance().IsTowerUnlockTipShow(id))
                    {
                        noShowUnlockTipBombard.Add(id);
                    }
                    break;
                case TowerType.Hall:
                    hallTowers.Add(id);
                    if (!Global.Instance().IsTowerUnlockTipShow(id))
                    {
                        noShowUnlockTipHall.Add(id);
                    }
                    break;
                case TowerType.Magic:
                    magicTowers.Add(id);
                    if (!Global.Instance().IsTowerUnlockTipShow(id))
                    {
                        noShowUnlockTipMagic.Add(id);
                    }
                    break;
                default:
                    break;
            }
        }
        // Markers are only switched on here; one that is lit stays lit until UpdateBottomPanel
        // runs for its tab.
        if (noShowUnlockTipArchery.Count>0)
        {
            tanhaoArray[0].SetActive(true);
        }
        if (noShowUnlockTipBombard.Count>0)
        {
            tanhaoArray[1].SetActive(true);
        }
        if (noShowUnlockTipHall.Count>0)
        {
            tanhaoArray[2].SetActive(true);
        }
        if (noShowUnlockTipMagic.Count>0)
        {
            tanhaoArray[3].SetActive(true);
        }
    }

    public void BtnCanvasCostOkPress()
    {
        canvasCost.SetActive(false);
    }

    public void NotEnoughCost()
    {
        canvasCost.SetActive(true);
    }

    /// <summary>
    /// Any currTypeIndex outside 0 to 3 returns before the old icons are removed, leaving the panel
    /// as it was.
    /// </summary>
    public void UpdateBottomPanel()
    {
        List<int> currTowers;
        if (currTypeIndex == 0)
        {
            currTowers = archeryTowers;
        }
        else if (currTypeIndex == 1)
        {
            currTowers = bombardTowers;
        }
        else if (currTypeIndex == 2)
        {
            currTowers = hallTowers;
        }
        else if (currTypeIndex == 3)
        {
            currTowers = magicTowers;
        }
        else
        {
            return;
        }

        foreach (GameObject item in bottomShowedTowers)
        {
            Destroy(item);
        }
        bottomShowedTowers.Clear();

        // With an empty list the old icons are still removed, but viewContent keeps its previous
        // width.
        if (currTowers.Count != 0)
        {
            // Each icon takes 121 units. For 3 towers the width is 398 and the last icon centre
            // sits at 70.5 + 2 * 121 = 312.5, leaving 85.5 to the right edge.
            viewContent.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, currTowers.Count * 121 + 35);//主要是确定最后一个位置边到最右侧边的大小

            for (int i = 0; i < currTowers.Count; i++)
            {
                GameObject towerBtnIcon = Instantiate(bottomTowerIconPref, Vector3.zero, Quaternion.identity, viewContent);
                bottomShowedTowers.Add(towerBtnIcon);
                BattleDeckDragTower dragTower = towerBtnIcon.GetComponent<BattleDeckDragTower>();
                RectTransform rect = towerBtnIcon.GetComponent<RectTransform>();
                if (rect != null)
                {
                    // Icons without a RectTransform keep the position they were instantiated at.
                    rect.anchoredPosition = new Vector2(70.5f + i * 121, 0);// 每个距离大概121x
                }
                // The id that the drag and info buttons read from this component.
                dragTower.towerID = currTowers[i];

                GameObject iconGO = MyUtility.GetTowerIconByID(currTowers[i]);
                GameObject towerGO = MyUtility.GetTowerByID(currTowers[i]);
                // If either lookup is null, the icon keeps the prefab's picture and frame.
                if (towerGO != null && iconGO != null)
                {
                    towerBtnIcon.transform.GetChild(0).GetComponent<Image>().sprite = iconGO.GetComponent<SpriteRenderer>().sprite;
                    TurretControl con = towerGO.GetComponent<TurretControl>();
                    switch (con.quality)
                    {
                        case TowerQuality.Gray:
                            towerBtnIcon.GetComponent<Image>().sprite=kuangGray2;
                            break;
                        case TowerQuality.Green:
                            towerBtnIcon.GetComponent<Image>().sprite=kuangGreen2;
                            break;
                        case TowerQuality.Blue:
                            towerBtnIcon.GetComponent<Image>().sprite = kuangBlue2;
                            break;
                        case TowerQuality.Orange:
                            towerBtnIcon.GetComponent<Image>().sprite = kuangOrange2;
                            break;
                        case TowerQuality.Purple:
                            towerBtnIcon.GetComponent<Image>().sprite = kuangPurple2;
                            break;
                        default:
                            break;
                    }
                }
            }
        }

        // Marks every pending tower of the shown type as tip-shown in Global. The local list is
        // not cleared, so the same ids are written again on each visit until InitOwnTowers runs
        // again.
        tanhaoArray[currTypeIndex].SetActive(false);
        if (currTypeIndex==0)
        {
            SetTowerInListAllShowTip(noShowUnlockTipArchery);
        }else if (currTypeIndex==1)
        {
            SetTowerInListAllShowTip(noShowUnlockTipBombard);
        }
        else if (currTypeIndex == 2)
        {
            SetTowerInListAllShowTip(noShowUnlockTipHall);
        }
        else if (currTypeIndex == 3)
        {
            SetTowerInListAllShowTip(noShowUnlockTipMagic);
        }
    }

    /// <summary>
    /// Each slot is first reset to scale 1 with its child 1 highlight hidden, which clears any
    /// BtnSelectedTowerPress selection. Slots past the selected count get kuang0 and a hidden icon,
    /// and ids past the slot count are not shown.
    /// </summary>
    public void UpdateSelectTowerPanel()
    {
        List<int> ids = Global.Instance().selectedTowerIDs;

        for (int i = 0; i < selectedTowerBtns.Length; i++)
        {
            Button btn = selectedTowerBtns[i];

            btn.transform.localScale = new Vector3(1f, 1f, 1f);
            Transform hasBianTu = btn.transform.GetChild(1);
            hasBianTu.gameObject.SetActive(false);

            Transform icon = selectedTowerBtns[i].transform.GetChild(0);

            if (i < ids.Count)
            {
                GameObject iconGO = MyUtility.GetTowerIconByID(ids[i]);
                GameObject towerGO = MyUtility.GetTowerByID(ids[i]);
                // If a lookup fails, the slot keeps its previous icon and frame.
                if (iconGO != null && towerGO != null)
                {
                    icon.gameObject.SetActive(true);
                    icon.GetComponent<Image>().sprite = iconGO.GetComponent<SpriteRenderer>().sprite;
                    TurretControl con = towerGO.GetComponent<TurretControl>();
                    switch (con.quality)
                    {
                        case TowerQuality.Gray:
                            selectedTowerBtns[i].GetComponent<Image>().sprite = kuangGray1;
                            break;
                        case TowerQuality.Green:
                            selectedTowerBtns[i].GetComponent<Image>().sprite = kuangGreen1;
                            break;
                        case TowerQuality.Blue:
                            selectedTowerBtns[i].GetComponent<Image>().sprite = kuangBlue1;
                            break;
                        case TowerQuality.Orange:
                            selectedTowerBtns[i].GetComponent<Image>().sprite = kuangOrange1;
                            break;
                        case TowerQuality.Purple:
                            selectedTowerBtns[i].GetComponent<Image>().sprite = kuangPurple1;
                            break;
                        default:
                            break;
                    }
                }
            }
            else
            {
                icon.gameObject.SetActive(false);
                selectedTowerBtns[i].GetComponent<Image>().sprite = kuang0;
            }
        }
    }

    /// <summary>
    /// Returns zero when nothing is selected.
    /// </summary>
    public int GetSelectTowersTotalCost()
    {
        int totalCost = 0;
        List<int> ids = Global.Instance().selectedTowerIDs;
        foreach (int id in ids)
        {
            GameObject towerGO = MyUtility.GetTowerByID(id);
            TurretControl towerControl = towerGO.GetComponent<TurretControl>();
            totalCost += towerControl.selectCostValue;
        }
        return totalCost;
    }

    /// <summary>
    /// Shifts the content 50 units per press; left means negative x.
    /// </summary>
    public void BtnArrowPress(bool isLeft)
    {
        PlayCommonBtnPressSound();

        if (isLeft)
        {
            viewContent.anchoredPosition = new Vector2(viewContent.anchoredPosition.x - 50, viewContent.anchoredPosition.y);
        }
        else
        {
            viewContent.anchoredPosition = new Vector2(viewContent.anchoredPosition.x + 50, viewContent.anchoredPosition.y);
        }
    }

    /// <summary>
    /// Presses on empty slots are ignored after the sound plays. The pressed slot grows to 1.2 and
    /// shows child 1, and every other slot is reset.
    /// </summary>
    public void BtnSelectedTowerPress(int index)
    {
        PlayCommonBtnPressSound();
        if (index >= Global.Instance().selectedTowerIDs.Count)
        {
            return;
        }

        for (int i = 0; i < selectedTowerBtns.Length; i++)
        {
            Button btn = selectedTowerBtns[i];
            if (i == index)
            {
                btn.transform.localScale = new Vector3(1.2f, 1.2f, 1.2f);
                Transform hasBianTu = btn.transform.GetChild(1);
                hasBianTu.gameObject.SetActive(true);
            }
            else
            {
                btn.transform.localScale = new Vector3(1f, 1f, 1f);
                Transform hasBianTu = btn.transform.GetChild(1);
                hasBianTu.gameObject.SetActive(false);
            }
        }
    }

    public void BtnBackPress()
    {
        PlayCommonBtnPressSound();
        GotoMapRoomScene();
    }

    public void BtnTowerInfoPress(int index)
    {
        PlayCommonBtnPressSound();
        if (index >= Global.Instance().selectedTowerIDs.Count)
        {
            return;
        }

        // The info canvas prefab is loaded from Resources and a new instance is created on each
        // press; its close callback rebuilds this screen.
        var go = Resources.Load<GameObject>("Prefabs/CanvasTowerInfo");

        GameObject goIns = Instantiate(go);
        CanvasTowerInfo info = goIns.GetComponent<CanvasTowerInfo>();
        info.TowerID = Global.Instance().selectedTowerIDs[index];
        info.RegisterCloseCallBack(TowerInfoCloseCb);
    }

    /// <summary>
    /// Rebuilds in the same order as Start, so the screen again matches Global's owned and selected
    /// ids.
    /// </summary>
    void TowerInfoCloseCb(CanvasTowerInfo sender)
    {
        InitOwnTowers();
        UpdateSelectTowerPanel();
        UpdateBottomPanel();
    }

    public void BtnBottomTowerPress(GameObject btn)
    {
        PlayCommonBtnPressSound();

        // Highlights the pressed icon, matched by reference, at scale 1.1 with child 1 shown, and
        // resets the rest.
        for (int i = 0; i < bottomShowedTowers.Count; i++)
        {
            GameObject item = bottomShowedTowers[i];
            if (item == btn)
            {
                item.transform.localScale = new Vector3(1.1f, 1.1f, 1.1f);
                Transform hasBianTu = item.transform.GetChild(1);
                hasBianTu.gameObject.SetActive(true);
            }
            else
            {
                item.transform.localScale = new Vector3(1f, 1f, 1f);
                Transform hasBianTu = item.transform.GetChild(1);
                hasBianTu.gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Works like BtnTowerInfoPress, but takes any id and does not check the selected list.
    /// </summary>
    public void BtnBottomTowerInfoPress(int id)
    {
        PlayCommonBtnPressSound();

        var go = Resources.Load<GameObject>("Prefabs/CanvasTowerInfo");

        GameObject goIns = Instantiate(go);
        CanvasTowerInfo info = goIns.GetComponent<CanvasTowerInfo>();
        info.TowerID = id;
        info.RegisterCloseCallBack(TowerInfoCloseCb);
    }

    public void BtnTowerTypePress(int type)
    {
        // Ignored entirely, with no sound, while a tower is being dragged.
        if (IsDragingTower)
        {
            return;
        }

        PlayCommonBtnPressSound();

        // The index is stored without a range check; UpdateBottomPanel then does nothing for
        // values outside 0 to 3.
        currTypeIndex = type;
        for (int i = 0; i < btnTowerTypes.Length; i++)
        {
            var btn = btnTowerTypes[i];
            if (i == type)
            {
                btn.sprite = typeSprsSelected[i];
            }
            else
            {
                btn.sprite = typeSprsNonSelected[i];
            }
        }

        UpdateBottomPanel();
    }

    /// <summary>
    /// 将表中所有炮塔显示提示
    /// </summary>
    /// <param name="towers">炮塔id列表</param>
    void SetTowerInListAllShowTip(List<int> towers)
    {
        // Only Global is written; the list passed in is left unchanged.
        for (int i = 0; i < towers.Count; i++)
        {
            Global.Instance().SetTowerUnlockTipShow(towers[i]);
        }
    }

    /// <summary>
    /// The first back press closes the cost popup if it is showing, and the next one returns to the
    /// map; true is returned in both cases.
    /// </summary>
    protected override bool KeyBackHandler()
    {
        //返回到关卡界面
        if (canvasCost.activeInHierarchy)
        {
            canvasCost.SetActive(false);
        }
        else
        {
            GotoMapRoomScene();
        }
        return true;
    }
}
