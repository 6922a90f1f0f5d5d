/*
 * Last page after CanvasBattleDeckHelp2: Next and Skip both just destroy this canvas.
 */
using UnityEngine;

public class CanvasBattleDeckHelp3 : UIScene {
	public void BtnNext() {
		Destroy(gameObject);
	}

	public void BtnSkip() {
		Destroy(gameObject);
	}

	protected override bool KeyBackHandler() {
		return true;
	}
}
