/*
 * Builds towers by drag and drop during a fight. Dragging is allowed only when the level has
 * enough gold and this button is off cooldown. A raised image then follows the pointer. On
 * release, a ray from the screen point looks for a turret base. A sphere cast checks that no tower
 * already stands there. If the spot is free, the tower prefab for TowerID is spawned, gold is
 * charged and the cooldown starts. Update advances the cooldown, and GetCoolDownPercent reports
 * it.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class BuildTurret : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler   {
	
	public AudioClip buildSound;
	
	public int TowerID{
		get;set;
	}
	public int BuildCost{
		get;set;
	}
	public float BuildCoolDown{
		get;set;
	}
	
	private float currTime = 0;
	private bool isCoolDown = false;
	
	private GameObject canvas;
	private FightScene fight;
	private LevelManager levelManager;
	/// <summary>
	/// Offset added to the dragged image and to the drop ray's screen point. It keeps the build
	/// spot above the finger.
	/// </summary>
	private Vector3 buildDeltaPoint = new Vector3(0, 60, 0);
	private GameObject m_DraggingIcon;
	private RectTransform m_DraggingPlane;
	private AudioSource audioSource;

	// Use this for initialization
	void Start () {
		
		levelManager = GameObject.FindWithTag("LevelManager").GetComponent<LevelManager>();
		
		
		canvas = GameObject.Find("Canvas");
		fight = Camera.main.GetComponent<FightScene>();
		
		audioSource = gameObject.GetComponent<AudioSource>();
	}
	
	// Update is called once per frame
	void Update () {
		// The timer runs only while cooling. Once it reaches BuildCoolDown it resets to 0 and
		// building is allowed again.
		if(isCoolDown){
			currTime += Time.deltaTime;
			if(currTime >= BuildCoolDown){
				isCoolDown = false;
				currTime = 0;
			}
		}
	}
	
	public float GetCoolDownPercent(){
		if(isCoolDown){
			// For example, 1.5 s into a 3 s cooldown returns 0.5. When not cooling, 1 is returned.
			return currTime / BuildCoolDown;
		}
		
		return 1;
	}
	
	public void OnBeginDrag(PointerEventData eventData) {
		if(levelManager.BattleGold < BuildCost){
			return;
		}
		
		if(isCoolDown){
			return;
		}
		
		// TowerID 0 means no tower is assigned, so no drag starts.
		if(TowerID == 0){
			return;
		}
		
		m_DraggingIcon = new GameObject("icon");

		m_DraggingIcon.transform.SetParent (canvas.transform, false);
		m_DraggingIcon.transform.SetAsLastSibling ();
		
		var image = m_DraggingIcon.AddComponent<Image> ();
		RectTransform rectTransform = m_DraggingIcon.GetComponent<RectTransform>();
		// A bottom-centre pivot places the image's base, not its centre, at the pointer.
		rectTransform.pivot = new Vector2(0.5f, 0.0f);
		
		image.sprite = transform.GetChild(0).GetComponent<Image>().sprite;
		image.type = Image.Type.Simple;
		image.SetNativeSize ();

		m_DraggingPlane = canvas.transform as RectTransform;
		
		setDraggedPosition (eventData);
		
		// Paired with ChangeTurretBaseColorEnd in OnEndDrag, which runs before the null check so
		// it follows every drag end.
		fight.ChangeTurretBaseColorStart();
	}
	
	
	
	public void OnDrag (PointerEventData data)
	{
		if (m_DraggingIcon != null)
			setDraggedPosition (data);
	}
	
	private void setDraggedPosition(PointerEventData data){
		var rt = m_DraggingIcon.GetComponent<RectTransform> ();
		Vector3 globalMousePos;
		if (RectTransformUtility.ScreenPointToWorldPointInRectangle (m_DraggingPlane, data.position, data.pressEventCamera, out globalMousePos)) {
			rt.position = globalMousePos + buildDeltaPoint;
			rt.rotation = m_DraggingPlane.rotation;
		}
	}
	
	public void OnEndDrag (PointerEventData eventData)
	{
		
		fight.ChangeTurretBaseColorEnd();

		if (m_DraggingIcon == null) {
			return;
		}

		// The ray starts 70 pixels above the release point: 10 added here plus buildDeltaPoint's
		// 60.
		Ray ray = Camera.main.ScreenPointToRay(new Vector3(eventData.position.x, eventData.position.y + 10, 0) + buildDeltaPoint);
		// Both values are used as Physics layer masks, so each cast only hits colliders on the
		// layers they select.
		var turretBaseMask = 2048;
		var towerMask = 256;
		RaycastHit hit;
		if(Physics.Raycast(ray, out hit, Mathf.Infinity, turretBaseMask)){
			
			// For example, TowerID 3 loads "Prefabs/BuiltTower3".
			string towerpath = "Prefabs/BuiltTower" + TowerID;
			GameObject towerPre = (GameObject)Resources.Load(towerpath);
			TurretControl tc = towerPre.GetComponent<TurretControl>();
			
			// The tower goes at the base's x and z, with y at the bottom of the base collider. The
			// prefab's placeDelta is then added.
			Vector3 pos = new Vector3(hit.transform.position.x,
                hit.collider.bounds.min.y,
                hit.transform.position.z) + tc.placeDelta;
			//SphereCast
			RaycastHit hit2;
			// The cast starts 5 units behind the spot and sweeps forward. If it touches no tower
			// collider, the spot is free.
			if(!Physics.SphereCast(pos + new Vector3(0, 0.2f, -5f), 0.2f, Vector3.forward, out hit2, Mathf.Infinity, towerMask)){
				MusicAndSound.Instance().PlaySound(audioSource, buildSound);
				
				
				// Gold is charged and the cooldown starts only after a tower is actually placed.
				levelManager.BattleGold -= BuildCost;
				isCoolDown = true;
				
				GameObject go = Instantiate(towerPre, pos, towerPre.transform.rotation);
				go.transform.localScale = towerPre.transform.localScale;
				
				CanvasFightHelp1 help = FindObjectOfType<CanvasFightHelp1>();
				if(help != null){
					help.HelpFinish();
				}
			}
			
			
		}
		
		// The dragged image is destroyed whether or not a tower was built.
		Destroy (m_DraggingIcon);
	}
}
