/*
 * A help canvas. A tower-type button forwards its type to BattleDeck and then removes this canvas.
 */
using UnityEngine;

public class CanvasBattleDeckHelpNew2 : UIScene {
	
	private BattleDeck bd;
	
	protected override bool KeyBackHandler()
    {
        return true;
    }
	
	protected override void Start () {
		base.Start ();
		// The BattleDeck is found once at start. BtnTypePressed depends on it being present.
		bd = GameObject.FindObjectOfType<BattleDeck>();
	}
	
	public void BtnTypePressed(int type){
		
		bd.BtnTowerTypePress(type);
		
		Destroy(gameObject);
	}
}
