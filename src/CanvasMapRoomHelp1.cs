/*
 * Second map-room help page: its button loads the BattleDeck scene, and the back-key handler
 * closes nothing.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
public class CanvasMapRoomHelp1 : UIScene
{
    public void BtnBattleDeck()
    {
        SceneManager.LoadScene("BattleDeck");
    }
    protected override bool KeyBackHandler()
    {
        return true;
    }
}
