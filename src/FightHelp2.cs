/*
 * Destroying this page with its button resets Time.timeScale to 1.
 */
using UnityEngine;

public class FightHelp2 : UIScene {
	public void BtnGotIt() {
		Destroy(gameObject);
	}

	void OnDestroy() {
		Time.timeScale = 1f;
	}

	protected override bool KeyBackHandler() {
		return true;
	}
}
