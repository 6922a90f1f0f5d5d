/*
 * Help page whose Next button destroys it and spawns the CanvasMapRoomGotoCjHelp1 prefab from
 * Resources.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class CanvasMapRoomGotoCjHelp : UIScene {
	public void BtnNext() {
		Destroy(gameObject);
		GameObject o = Resources.Load<GameObject>("Prefabs/CanvasMapRoomGotoCjHelp1");
		Instantiate(o);
	}

	protected override bool KeyBackHandler() {
		return true;
	}
}
