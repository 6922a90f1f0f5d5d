using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 货币panel
/// </summary>
public class PanelCurrency : MonoBehaviour
{
    public Text gems;
    public Text dusts;
    // Use this for initialization
    void Start()
    {
        this.gems.text = Global.Instance().Gems.ToString();
        this.dusts.text = Global.Instance().Dusts.ToString();
    }

    // Update is called once per frame
    void Update()
    {
        // The text is refreshed every frame so it follows gem and dust changes made by purchases
        // and draws.
        this.gems.text = Global.Instance().Gems.ToString();
        this.dusts.text = Global.Instance().Dusts.ToString();
    }
}
