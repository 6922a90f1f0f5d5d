/*
 * Pre-battle panel that shows the three item slots and the selected tower slots before a fight. On
 * each enable it pops the panel in, fills the tower slots at once and fills the item slots when
 * the pop-in ends. A purchase made in canvasBuyItem calls InitItem through buyOkCb to refresh the
 * slots again. Item presses open one of two CanvasBuyItem panels depending on the stored count. An
 * empty tower slot, or a Battle press with no towers chosen, leads to the BattleDeck scene with
 * BattleDeckComeFromReadyFight set; otherwise Battle starts the fight.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using DG.Tweening;

public class CanvasReadyFight : UIScene
{
    public GameObject bg;
    /// <summary>
    /// Indexed by item index 0 to 2, the same indices used for Global item lookups and itemIcons.
    /// </summary>
    public GameObject[] itemImages = new GameObject[3];
    public Sprite[] itemIcons = new Sprite[3];
    public GameObject itemUnlockEffectPrefab;
    public GameObject canvasBuyItem;
    /// <summary>
    /// Opened instead of canvasBuyItem when the item already has a stored count (see BtnItemPress).
    /// </summary>
    public GameObject canvasBuyItemDisable;
    public Button[] selectedTowerBtns;
    public Sprite kuang0, kuangGray1, kuangGreen1, kuangBlue1, kuangOrange1, kuangPurple1;
    static CommonPopup.BtnEvent bi;

    protected override void Start()
    {
        base.Start();

        // Subscribed once in Start, so every successful purchase reruns InitItem and the counts
        // update while this panel stays open.
        canvasBuyItem.GetComponent<CanvasBuyItem>().buyOkCb += InitItem;
    }
    protected override void OnEnable()
    {
        base.OnEnable();
        bg.transform.localScale = Vector3.zero;
        bg.transform.DOScale(1.0f, 0.3f).OnComplete(
            () =>
            {
                // The item slots are filled only after the 0.3s pop-in finishes; the tower slots
                // below are filled straight away.
                InitItem(0);
            }
            );
        updateSelectTower();
    }
    protected override bool KeyBackHandler()
    {
        return false;
    }

    //解锁道具
    void InitItem(int index)
    {
        // Every slot is processed whatever index is passed in; slots whose item is still locked
        // are left untouched.
        for (int i = 0; i < 3; i++)
        {
            if (Global.Instance().IsItemUnlock(i))
            {
                GameObject itemImage = itemImages[i];
                // The first time an unlocked item meets its level condition, the slot shakes, the
                // effect is spawned and the tip is marked as shown. The slot update is delayed,
                // and because the flag is set before the delay, later refreshes take the plain
                // UpdateItem path.
                if (Global.Instance().IsCanItemUnlockLevel(i) && !Global.Instance().HasShowItemUnlockTip(i))
                {
                    itemImage.GetComponent<Animator>().SetTrigger("shake");
                    Instantiate(itemUnlockEffectPrefab, itemImage.transform.position, itemUnlockEffectPrefab.transform.rotation);

                    Global.Instance().SetItemUnlockTipHasShow(i);
                    StartCoroutine(ItemUnlock(i));
                   
                }
                else
                {
                    UpdateItem(i);
                }
            }
        }      
    }

    IEnumerator ItemUnlock(int index)
    {
        // WaitForSeconds counts scaled time, so the slot keeps its old look for 1.3 scaled
        // seconds.
        yield return new WaitForSeconds(1.3f);
        UpdateItem(index);
    }

    void UpdateItem(int i)
    {
        GameObject itemImage = itemImages[i];
        Sprite itemIcon = itemIcons[i];
        // With a count above zero, child 0 is hidden and the count text is shown, e.g. a count of
        // 3 shows "x3"; with zero, child 0 is shown and the text is hidden.
        if (Global.Instance().GetItemNum(i) > 0)
        {
            itemImage.transform.GetChild(0).GetChild(0).gameObject.SetActive(false);
            itemImage.transform.GetChild(0).GetChild(1).gameObject.SetActive(true);
            itemImage.transform.GetChild(0).GetChild(1).GetComponent<Text>().text = "x" + Global.Instance().GetItemNum(i);
        }
        else
        {
            itemImage.transform.GetChild(0).GetChild(0).gameObject.SetActive(true);
            itemImage.transform.GetChild(0).GetChild(1).gameObject.SetActive(false);
        }
        itemImage.transform.GetChild(0).GetComponent<Image>().sprite = itemIcon;
    }

    void updateSelectTower()
    {
        // Buttons at or past the selected count get the empty frame kuang0 with the icon hidden,
        // e.g. 2 selected towers and 4 buttons clear buttons 2 and 3.
        List<int> selectTowerList = Global.Instance().selectedTowerIDs;
        for (var idx = 0; idx < selectedTowerBtns.Length; idx++)
        {
            Transform tr = selectedTowerBtns[idx].transform.GetChild(0);
            if (idx < selectTowerList.Count)
            {
                GameObject towerIcon = MyUtility.GetTowerIconByID(selectTowerList[idx]);
                GameObject towerPrefab = MyUtility.GetTowerByID(selectTowerList[idx]);
                // A slot whose icon lookup returns null is left as it was.
                if (towerIcon!=null)
                {
                    tr.gameObject.SetActive(true);
                    tr.GetComponent<Image>().sprite = towerIcon.GetComponent<SpriteRenderer>().sprite;
                    TurretControl tc = towerPrefab.GetComponent<TurretControl>();
                    // The frame sprite follows tower quality; with no default case, any other
                    // quality keeps the current frame.
                    switch (tc.quality)
                    {
                        case TowerQuality.Gray:
                            selectedTowerBtns[idx].GetComponent<Image>().sprite = kuangGray1;
                            break;
                        case TowerQuality.Green:
                            selectedTowerBtns[idx].GetComponent<Image>().sprite = kuangGreen1;
                            break;
                        case TowerQuality.Blue:
                            selectedTowerBtns[idx].GetComponent<Image>().sprite = kuangBlue1;
                            break;
                        case TowerQuality.Orange:
                            selectedTowerBtns[idx].GetComponent<Image>().sprite = kuangOrange1;
                            break;
                        case TowerQuality.Purple:
                            selectedTowerBtns[idx].GetComponent<Image>().sprite = kuangPurple1;
                            break;
                    }
                }

            }
            else
            {
                tr.gameObject.SetActive(false);
                selectedTowerBtns[idx].GetComponent<Image>().sprite = kuang0;
            }

        }
    }
    //道具点击
    public void BtnItemPress(int index)
    {
        PlayCommonBtnPressSound();
        if (index < 0 || index > 3)
        {
            return;
        }
        // A locked item gets only the click sound.
        if (!Global.Instance().IsItemUnlock(index))
        {
            return;
        }
        int itemNum = Global.Instance().GetItemNum(index);
        // Only canvasBuyItem has InitItem subscribed, so only a purchase made there refreshes
        // these slots.
        if (itemNum > 0)
        {
            canvasBuyItemDisable.SetActive(true);
            CanvasBuyItem canvas = canvasBuyItemDisable.GetComponent<CanvasBuyItem>();
            // Set after activation; the setter fills that panel's texts and icon for this index.
            canvas.SelectItemIndex = index;
        }
        else
        {
            canvasBuyItem.SetActive(true);
            CanvasBuyItem canvas = canvasBuyItem.GetComponent<CanvasBuyItem>();
            canvas.SelectItemIndex = index;
        }
    }

    public void CanvasReadyFightClose()
    {
        PlayCommonBtnPressSound();
        gameObject.SetActive(false);
    }

    //打开棋盘
    public void CanvasReadyFightPressTower(int index)
    {
        PlayCommonBtnPressSound();
        // Slots out of range are ignored, and so are filled slots; only an empty slot (index at or
        // past the selected count) opens the deck scene.
        if (index < 0 || index >= Global.MaxSelectedTowers)
        {
            return;
        }
        if (index >= Global.Instance().selectedTowerIDs.Count)
        {
            SceneManager.LoadScene("BattleDeck");
            // LoadScene finishes on a later frame, so this flag is already set when BattleDeck
            // starts.
            Global.Instance().BattleDeckComeFromReadyFight = true;
        }
    }
    //Battle按钮点击
    public void ReadyFightBattleBtnPress()
    {
        PlayCommonBtnPressSound();
        // With no towers chosen, the popup's OK loads BattleDeck, and the flag is set right away
        // even if the popup is then cancelled.
        if (Global.Instance().selectedTowerIDs.Count == 0)
        {
            CommonPopup cp = CommonPopup.ShowCommonPopup();
            cp.content.text = "You did not choose any towers!";
            cp.AddOkEvent(
                ()=> { SceneManager.LoadScene("BattleDeck"); }
                );
            Global.Instance().BattleDeckComeFromReadyFight = true;
        }
        else
        {
            GotoFightScene();
        }
    }
}
