/*
 * Freezes game time on Start. Skip restores Time.timeScale before destroying itself, while Next
 * leaves time frozen and opens the CanvasHelp2 prefab.
 */
using UnityEngine;

public class FightHelp1 : UIScene {
	protected override void Start() {
		Time.timeScale = 0f;
	}

	void Update() {
	}

	public void BtnSkipPress() {
		Time.timeScale = 1f;
		Destroy(gameObject);
	}

	public void BtnNextPress() {
		Destroy(gameObject);
		GameObject o = Resources.Load<GameObject>("Prefabs/CanvasHelp2");
		Instantiate(o);
	}

	protected override bool KeyBackHandler() {
		return true;
	}
}
