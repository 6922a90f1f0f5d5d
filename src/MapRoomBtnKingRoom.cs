/*
 * Shows tanhao on the King room button exactly when the hero has unspent skill points, checked
 * once in Start. This is the same count that HeroRoom displays.
 */
using UnityEngine;

/// <summary>
/// MapRoom KingRoom按钮的提示
/// </summary>
public class MapRoomBtnKingRoom : MonoBehaviour
{
    public GameObject tanhao;
    private void Start()
    {
        //检查是否有英雄升级
        if (PlayerControl.GetHeroLeftSkillPoint() > 0)
        {
            tanhao.SetActive(true);
        }
        else
        {
            tanhao.SetActive(false);
        }
    }

    void Update()
    {
        
    }
}
