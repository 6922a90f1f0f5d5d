/*
 * Lets a filled selected-tower slot be dragged out of the deck. Releasing it outside its own slot
 * removes that tower from Global's selection and refreshes BattleDeck. While dragging, the slot
 * hides its own image and a clone follows the pointer.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class BattleDeckRemoveTower : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler {

	/// <summary>
	/// Position of this slot in Global's selectedTowerIDs and in BattleDeck.selectedTowerBtns.
	/// </summary>
	public int selectIndex;
	
	private GameObject canvas;
	private BattleDeck battleDeck;
	
	private GameObject m_DraggingIcon;
	private RectTransform m_DraggingPlane;

	// Use this for initialization
	void Start () {
		canvas = GameObject.Find("Canvas");
		battleDeck = Camera.main.GetComponent<BattleDeck>();
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	public void OnBeginDrag(PointerEventData eventData) {
		// An empty slot cannot be dragged: with 2 towers selected, index 2 fails because 2 <= 2.
		if(Global.Instance().selectedTowerIDs.Count <= selectIndex){
			return;
		}
		
		m_DraggingIcon = Instantiate (gameObject);
		m_DraggingIcon.transform.SetParent (canvas.transform, false);
		m_DraggingIcon.transform.SetAsLastSibling ();
		m_DraggingIcon.transform.GetChild(1).gameObject.SetActive(false);
		
		m_DraggingPlane = canvas.transform as RectTransform;
		
		setDraggedPosition (eventData);
		
		// The slot's own picture is hidden so only the moving clone is visible. ShowSelfImage
		// restores it when the drag ends.
		HideSelfImage();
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
		
		
		if (m_DraggingIcon == null) {
			return;
		}
		
		if(battleDeck == null){
			Destroy (m_DraggingIcon);
			return;
		}
		
		ShowSelfImage();
		
		RectTransform rt = battleDeck.selectedTowerBtns[selectIndex].GetComponent<RectTransform>();
		// Releasing outside this slot's rectangle counts as removal. Releasing inside it just
		// drops the clone and changes nothing.
		if(!RectTransformUtility.RectangleContainsScreenPoint(rt, eventData.position, eventData.pressEventCamera)){
			Destroy (m_DraggingIcon);
			Global.Instance().RemoveSelectTowerAtIndex(selectIndex);
			battleDeck.UpdateSelectTowerPanel();
			// Passing -1 to BtnSelectedTowerPress follows the removal, after the panel has been
			// redrawn.
			battleDeck.BtnSelectedTowerPress(-1);
			return;
		}
		
		Destroy (m_DraggingIcon);
	}
	
	void ShowSelfImage(){
		transform.GetChild(0).gameObject.SetActive(true);
	}
	
	void HideSelfImage(){
		transform.GetChild(0).gameObject.SetActive(false);
	}

}
