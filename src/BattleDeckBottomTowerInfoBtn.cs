/*
 * Forwards a press on a bottom icon's info button to the BattleDeck on the main camera, passing
 * the towerID held by the parent's BattleDeckDragTower.
 */
using UnityEngine;
using UnityEngine.UI;

public class BattleDeckBottomTowerInfoBtn : MonoBehaviour
{
    BattleDeck battleDeck;
    void Start()
    {
        battleDeck = Camera.main.GetComponent<BattleDeck>();
    }
    void Update()
    {
    }
    public void BtnTowerInfoPress()
    {
        battleDeck.BtnBottomTowerInfoPress(transform.parent.GetComponent<BattleDeckDragTower>().towerID);
    }
}
