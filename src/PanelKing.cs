using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

/// <summary>
/// 面板-国王
/// </summary>
public class PanelKing : MonoBehaviour
{

    public Text kingLevel;
    public Image kingExp;
    private int maxLength = 300;

    // Use this for initialization
    void Start()
    {
        kingLevel.text = PlayerControl.PlayerLevel.ToString();
        // The bar width is 300 times the experience fraction; a fraction of 0.4 gives 120.
        kingExp.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, maxLength * PlayerControl.GetHeroCurrExpPercent());
    }

    // Update is called once per frame
    void Update()
    {

    }

}
