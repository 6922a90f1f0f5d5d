/*
 * Shows the CanvasBattleDeckHelpNew1 prefab once per install. The PlayerPrefs flag is stored as 1
 * after the first showing, so later Starts skip it.
 */
using UnityEngine;

public class BattleDeckHelp : MonoBehaviour {
	
	private bool isBattleDeckHelpShow = false;
	
	// Use this for initialization
	void Start () {
		// A missing key reads as 0, so the help is shown on first run.
		isBattleDeckHelpShow = PlayerPrefs.GetInt("BattleDeckHelpShow", 0) > 0 ? true : false;
		CheckHelp();
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	
	void CheckHelp(){
		if(isBattleDeckHelpShow){
			return;
		}
		
		GameObject go = (GameObject)Resources.Load("Prefabs/CanvasBattleDeckHelpNew1");
		Instantiate(go);
		
		isBattleDeckHelpShow = true;
		PlayerPrefs.SetInt("BattleDeckHelpShow", 1);
	}
}
