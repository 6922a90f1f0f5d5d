/*
 * Activates tanhao on the map's BattleDeck button when any owned tower's unlock tip has not been
 * shown yet. This is checked once in Start, and the loop stops at the first match; otherwise
 * tanhao is left in its existing state.
 */
using UnityEngine;

/// <summary>
/// MapRoom battledeck按钮的提示
/// </summary>
public class MapRoomBtnBattleDeck : MonoBehaviour
{
    public GameObject tanhao;
    private void Start()
    {
        //检查是否有塔解锁
        foreach (int id in Global.Instance().ownedTowerIDs)
        {
            if (Global.Instance().IsTowerUnlockTipShow(id) == false)
            {
                tanhao.SetActive(true);
                break;
            }
        }
    }

    void Update()
    {
        
    }
}
