/*
 * Gem-purchase overlay. BtnDiamonds maps indices 0 to 5 to the same product IDs as
 * Store.BtnDiamonds and passes them to SDKInterface.Purchase. BtnClose and the back key destroy
 * the overlay's own object instead of changing scene.
 */
using UnityEngine;

public class StoreGems : UIScene
{
    void Update()
    {
        
    }

    public void BtnClose()
    {
        // Destroys the object this component sits on, which removes the whole overlay.
        Destroy(this.gameObject);
    }
    public void BtnDiamonds(int index)
    {
        PlayCommonBtnPressSound();
        // An index outside 0 to 5 plays the sound but buys nothing.
        switch (index)
        {
            case 0:
                SDKInterface.Instance().Purchase("product_gem199");
                break;
            case 1:
                SDKInterface.Instance().Purchase("product_gem299");
                break;
            case 2:
                SDKInterface.Instance().Purchase("product_gem599");
                break;
            case 3:
                SDKInterface.Instance().Purchase("product_gem1399");
                break;
            case 4:
                SDKInterface.Instance().Purchase("product_gem3199");
                break;
            case 5:
                SDKInterface.Instance().Purchase("product_gem6999");
                break;
            default:
                break;
        }
    }
    protected override bool KeyBackHandler()
    {
        BtnClose();
        return true;
    }
}
