/*
 * Shows a help page; Next destroys it and instantiates the CanvasBattleDeckHelp2 prefab loaded
 * from Resources, while Skip only destroys it.
 */
using UnityEngine;

public class CanvasBattleDeckHelp1 : UIScene {
	public void BtnNext() {
		Destroy(gameObject);
		GameObject o = Resources.Load<GameObject>("Prefabs/CanvasBattleDeckHelp2");
		Instantiate(o);
	}

	public void BtnSkip() {
		Destroy(gameObject);
	}

	protected override bool KeyBackHandler() {
		return true;
	}
}
