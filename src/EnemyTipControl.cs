/*
 * Freezes game time on Start; OnDestroy, reached through the button, sets Time.timeScale back to
 * 1.
 */
using UnityEngine;

public class EnemyTipControl : UIScene {
	protected override void Start() {
		Time.timeScale = 0f;
	}

	void Update() {
	}

	void OnDestroy() {
		Time.timeScale = 1f;
	}

	public void BtnGotId() {
		Destroy(gameObject);
	}

	protected override bool KeyBackHandler() {
		return true;
	}
}
