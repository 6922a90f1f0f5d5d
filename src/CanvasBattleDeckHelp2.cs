/*
 * Second help page: Next destroys it and loads the CanvasBattleDeckHelp3 prefab; Skip only
 * destroys it.
 */
using UnityEngine;

public class CanvasBattleDeckHelp2 : UIScene {
	public void BtnNext() {
		Destroy(gameObject);
		GameObject o = Resources.Load<GameObject>("Prefabs/CanvasBattleDeckHelp3");
		Instantiate(o);
	}

	public void BtnSkip() {
		Destroy(gameObject);
	}

	protected override bool KeyBackHandler() {
		return true;
	}
}
