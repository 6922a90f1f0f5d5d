/*
 * Turns pointer input on the battle ground into player moves and sideways camera panning. A press
 * and release less than 10 pixels apart counts as a tap and goes to PlayerControl.PlayerMove. A
 * drag instead steps the camera 0.25 units per event toward one of two x limits computed at start.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class FightSceneGround : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IDragHandler
{
	private GameObject player;
	private Vector3 minPos;
	private Vector3 maxPos;

	private float designHalfWidth = 16f;
	private Vector2 downPos = new Vector2();
	void Start()
	{
		player = GameObject.FindWithTag("Player");
		// The limits keep the view inside a 32-unit-wide area. Size 5 at aspect 16:9 gives a half
		// view of about 8.89, so x stays within ±7.11.
		var halfViewWidth = Camera.main.orthographicSize * Camera.main.aspect;
		minPos = new Vector3(-(designHalfWidth - halfViewWidth), Camera.main.transform.position.y, Camera.main.transform.position.z);
		maxPos = new Vector3(designHalfWidth - halfViewWidth, Camera.main.transform.position.y, Camera.main.transform.position.z);
	}

	void Update()
	{
	}

	public void OnPointerDown(PointerEventData eventData)
	{
		downPos = eventData.position;
	}

	public void OnPointerUp(PointerEventData eventData)
	{
		if(Vector2.Distance(eventData.position, downPos) < 10)
		player.GetComponent<PlayerControl>().PlayerMove(eventData);
	}

	public void OnDrag(PointerEventData eventData)  
	{    
		// Dragging left moves the camera toward maxPos, so the scene follows the finger.
		if(eventData.delta.x < 0){
			Camera.main.transform.position = Vector3.MoveTowards(Camera.main.transform.position, maxPos, 0.25f);
		}else{
			Camera.main.transform.position = Vector3.MoveTowards(Camera.main.transform.position, minPos, 0.25f);
		}
	}  
}
