/*
 * Help page whose only button action loads the scene named Store.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class CanvasMapRoomGotoCjHelp1 : UIScene {
	public void BtnStore() {
		SceneManager.LoadScene("Store");
	}

	protected override bool KeyBackHandler() {
		return true;
	}
}
