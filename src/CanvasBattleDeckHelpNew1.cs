/*
 * A UIScene that only overrides the back-key hook to return true.
 */
using UnityEngine;

public class CanvasBattleDeckHelpNew1 : UIScene {
	
	protected override bool KeyBackHandler()
    {
        return true;
    }
}
