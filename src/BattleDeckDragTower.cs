/*
 * Lets a deck tower icon be dragged into one of BattleDeck's selected-tower slots, or scrolls the
 * deck list when the drag starts sideways. OnBeginDrag picks the mode and, for a tower drag,
 * clones this object onto the canvas. OnDrag moves either the list content or the clone. OnEndDrag
 * destroys the clone and may add towerID to Global's selection.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class BattleDeckDragTower : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler {

	public int towerID;

	/// <summary>
	/// Set for the whole gesture when the first drag delta is mostly horizontal, and cleared in
	/// OnEndDrag.
	/// </summary>
	private bool isScrollContent = false;
	private GameObject canvas;
	private BattleDeck battleDeck;
	private RectTransform viewContent;
	
	private GameObject m_DraggingIcon;
	private RectTransform m_DraggingPlane;
	
	public void OnBeginDrag(PointerEventData eventData) {
		// Only the first movement decides the mode: a delta of (5, 2) scrolls the list, while (1,
		// 4) drags a tower copy.
		if(Mathf.Abs(eventData.delta.x) > Mathf.Abs(eventData.delta.y)){
			isScrollContent = true;
			return;
		}
		
		m_DraggingIcon = Instantiate (gameObject);
		// The clone has its second child hidden. Being the canvas's last sibling draws it above
		// the other UI.
		m_DraggingIcon.transform.GetChild(1).gameObject.SetActive(false);
		m_DraggingIcon.transform.SetParent (canvas.transform, false);
		m_DraggingIcon.transform.SetAsLastSibling ();
		
		m_DraggingPlane = canvas.transform as RectTransform;
		
		battleDeck.IsDragingTower = true;
		
		 setDraggedPosition (eventData);
	}
	
	public void OnDrag (PointerEventData data) {
		if(isScrollContent){
			// Only x follows the pointer, so the list scrolls horizontally by exactly the drag
			// delta.
			viewContent.anchoredPosition = new Vector2(viewContent.anchoredPosition.x + data.delta.x, viewContent.anchoredPosition.y);
		}
		
		if (m_DraggingIcon != null)
			setDraggedPosition (data);
	}
	
	private void setDraggedPosition(PointerEventData data){
		var rt = m_DraggingIcon.GetComponent<RectTransform> ();
		Vector3 globalMousePos;
		// If the screen point cannot be projected onto the canvas plane, the icon keeps its last
		// position.
		if (RectTransformUtility.ScreenPointToWorldPointInRectangle (m_DraggingPlane, data.position, data.pressEventCamera, out globalMousePos)) {
			rt.position = globalMousePos;
			rt.rotation = m_DraggingPlane.rotation;
		}
	}
	
	public void OnEndDrag (PointerEventData eventData) {
		isScrollContent = false;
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
		
		for(int i = 0; i < battleDeck.selectedTowerBtns.Length; i++){
			RectTransform rt = battleDeck.selectedTowerBtns[i].GetComponent<RectTransform>();
			if(RectTransformUtility.RectangleContainsScreenPoint(rt, eventData.position, eventData.pressEventCamera)){
				Destroy (m_DraggingIcon);
				Global.Instance().AddSelectedTower(towerID);
				
				// The tower is added first so the new total cost can be compared. If that total
				// exceeds the player's owned cost, the addition is undone.
				if(battleDeck.GetSelectTowersTotalCost() > PlayerControl.GetOwnedCostValue()){
					Global.Instance().RemoveSelectTower(towerID);
					battleDeck.NotEnoughCost();
				}else{
					battleDeck.UpdateSelectTowerPanel();
				}

				return;
			}
		}
		
		
		Destroy (m_DraggingIcon);
	}
	
	// Use this for initialization
	void Start () {
		canvas = GameObject.Find("Canvas");
		battleDeck = Camera.main.GetComponent<BattleDeck>();
		viewContent = GameObject.Find("Content").transform as RectTransform;
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	public void BtnBottomTowerPress(){
		battleDeck.BtnBottomTowerPress(gameObject);
	}

}
