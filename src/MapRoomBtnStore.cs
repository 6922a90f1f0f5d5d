/*
 * Shows tanhao on the Store button only when Global reports that a free luck draw is available.
 * This is the same test Store uses for its free-draw item.
 */
using UnityEngine;

/// <summary>
/// MapRoom Store按钮的提示
/// </summary>
public class MapRoomBtnStore : MonoBehaviour
{
    public GameObject tanhao;
    private void Start()
    {
        if (Global.Instance().CanFreeLuckDraw())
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
