/*
 * Drags a tower copy from a help canvas into a BattleDeck selected slot. It follows the same drop
 * rules as the deck drag: a full selection rejects the drop, and a cost overrun undoes it. A
 * successful drop also destroys the help canvas and spawns the CanvasBattleDeckHelpNew2 prefab in
 * its place. The canvas reference is set on the component rather than found by name, and there is
 * no scroll mode.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class BattleDeckDragTowerHelpNew : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler {

	public int towerID;
	/// <summary>
	/// Parent for the dragged clone and also the object destroyed after a successful drop.
	/// </summary>
	public GameObject canvas;
	private BattleDeck battleDeck;

	private GameObject m_DraggingIcon;
	private RectTransform m_DraggingPlane;
	
	public void OnBeginDrag(PointerEventData eventData) {
		
		m_DraggingIcon = Instantiate (gameObject);
		m_DraggingIcon.transform.SetParent (canvas.transform, false);
		m_DraggingIcon.transform.SetAsLastSibling ();
		
		m_DraggingPlane = canvas.transform as RectTransform;
		
		battleDeck.IsDragingTower = true;
		
		 setDraggedPosition (eventData);
	}
	
	public void OnDrag (PointerEventData data) {
		if (m_DraggingIcon != null)
			setDraggedPosition (data);
	}
	
	private void setDraggedPosition(PointerEventData data){
		var rt = m_DraggingIcon.GetComponent<RectTransform> ();
		Vector3 globalMousePos;
		if (RectTransformUtility.ScreenPointToWorldPointInRectangle (m_DraggingPlane, data.position, data.pressEventCamera, out globalMousePos)) {
			rt.position = globalMousePos;
			rt.rotation = m_DraggingPlane.rotation;
		}
	}
	
	public void OnEndDrag (PointerEventData eventData) {
		battleDeck.IsDragingTower = false;
		if (m_DraggingIcon == null) {
			return;
		}
		
		if(battleDeck == null){
			Destroy (m_DraggingIcon);
			return;
		}
		
		if(Global.Instance().selectedTowerIDs.Count >= Global.MaxSelectedTowers){
			Destroy (m_DraggingIcon);
			return;
		}
		
		// The drop counts if the pointer lies inside any selected-slot rectangle. The first
		// matching slot ends the loop.
		for(int i = 0; i < battleDeck.selectedTowerBtns.Length; i++){
			RectTransform rt = battleDeck.selectedTowerBtns[i].GetComponent<RectTransform>();
			if(RectTransformUtility.RectangleContainsScreenPoint(rt, eventData.position, eventData.pressEventCamera)){
				Destroy (m_DraggingIcon);
				Global.Instance().AddSelectedTower(towerID);
				
				if(battleDeck.GetSelectTowersTotalCost() > PlayerControl.GetOwnedCostValue()){
					Global.Instance().RemoveSelectTower(towerID);
					battleDeck.NotEnoughCost();
				}else{
					battleDeck.UpdateSelectTowerPanel();
					
					// Only the affordable branch removes this canvas, so a failed drop leaves the
					// player on the same help screen.
					Destroy(canvas);
					GameObject go = (GameObject)Resources.Load("Prefabs/CanvasBattleDeckHelpNew2");
					Instantiate(go);
				}

				return;
			}
		}
		
		
		Destroy (m_DraggingIcon);
	}
	
	// Use this for initialization
	void Start () {
		battleDeck = Camera.main.GetComponent<BattleDeck>();
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	public void BtnBottomTowerPress(){
		battleDeck.BtnBottomTowerPress(gameObject);
	}
}
