/*
 * Opens a box and awards random towers. A Spine chest animation plays; when it completes, the
 * callback rolls three towers for "baoxiang_a" or five for "baoxiang_b". The results are shown in
 * the image slots, and each tower's left count in Global rises by one. Towers are bucketed by
 * quality once in Awake. A tap closes the panel only after a 3 or 5 second lock.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using Spine.Unity;
using System.Collections.Generic;
using UnityEngine.EventSystems;

public class CanvasBaoXiang : UIScene, IPointerDownHandler {
	
	/// <summary>
	/// Numbers of towers drawn by the uncommon and rare openings. rareNum must not exceed the five
	/// slots in imgs and bgGlow.
	/// </summary>
	public static int uncommonNum = 3;
	public static int rareNum = 5;
	
	public AudioClip soundOpenBox;
	public AudioClip soundGetCard;
	
	public SkeletonGraphic spine;
	/// <summary>
	/// Result slots. Index i shows the i-th drawn tower.
	/// </summary>
	public Image[] imgs = new Image[5];
	public Image[] bgGlow = new Image[5];
	
	public Sprite kuangGreen;
	public Sprite kuangBlue;
	public Sprite kuangOrange;
	public Sprite kuangPurple;
	private Color colorGreen = new Color(0.2352f, 1.0f, 0.0f, 1.0f);
	private Color colorBlue = new Color(0.0f, 0.647f, 0.855f, 1.0f);
	private Color colorOrange = new Color(1.0f, 0.729f, 0.0f, 1.0f);
	private Color colorPurple = new Color(0.607f, 0.05f, 1.0f, 1.0f);
	
	private Animator anim;
	/// <summary>
	/// Tower ids grouped by quality, from Purple down to Green. They are filled once in
	/// InitAllTowers.
	/// </summary>
	private List<int> epicTowers = new List<int>();
	private List<int> rareTowers = new List<int>();
	private List<int> superiorTowers = new List<int>();
	private List<int> commonTowers = new List<int>();
	
	private List<int> uncommonGet = new List<int>(uncommonNum);
	private List<int> rareGet = new List<int>(rareNum);
	
	/// <summary>
	/// Set when the caller supplies the tower ids, so the next CalculateUncommon shows them instead
	/// of rolling.
	/// </summary>
	private bool isSpecifiledUncommonChouJiang = false;
	
	/// <summary>
	/// Blocks closing by tap until SetCanCacel's delay elapses.
	/// </summary>
	private bool canCacel = false;
	
	void Awake(){
		anim = GetComponent<Animator>();
		
		InitAllTowers();
	}
	
	// Use this for initialization
	protected override void Start () {
		base.Start();
		
		// The Complete event drives the result step, so the rolls happen only when a chest
		// animation finishes.
		spine.AnimationState.Complete += new Spine.AnimationState.TrackEntryDelegate(SpineAnimCallBack);
	}

	void InitAllTowers(){
		// Ids run from 1 to MaxTowerID inclusive. A quality outside the four cases lands in no
		// list.
		for(int i = 1; i <= Global.MaxTowerID; i++){
			GameObject go = MyUtility.GetTowerByID(i);
			TurretControl tc = go.GetComponent<TurretControl>();
			
			switch(tc.quality){
				case TowerQuality.Green:
					commonTowers.Add(i);
					break;
				case TowerQuality.Blue:
					superiorTowers.Add(i);
					break;
				case TowerQuality.Orange:
					rareTowers.Add(i);
					break;
				case TowerQuality.Purple:
					epicTowers.Add(i);
					break;
			}
		}
	}
	
	// Update is called once per frame
	void Update () {
	}
	
	public void PlaySoundGetCard(){
		MusicAndSound.Instance().PlaySound(audioSource, soundGetCard);
	}
	
	void PlaySoundOpenBox(){
		MusicAndSound.Instance().PlaySound(audioSource, soundOpenBox);
	}
	
	void SpineAnimCallBack(Spine.TrackEntry entry){
		// Matching is by animation name. The names are the ones set in the two Start methods.
		if(entry.Animation.name == "baoxiang_a"){
			anim.SetBool("show3", true);
			CalculateUncommon();
		}else if(entry.Animation.name == "baoxiang_b"){
			anim.SetBool("show5", true);
			CalculateRare();
		}
	}
	
	/// <summary>
	/// 指定武器抽奖.
	/// </summary>
	public void StartUncommonChouJiang(List<int> specifiledIds = null){
		
		Invoke("PlaySoundOpenBox", 0.1f);
		
		// The object is activated before StartCoroutine, which Unity refuses on an inactive
		// object.
		gameObject.SetActive(true);
        
		anim.Play("standby");
		uncommonGet.Clear();
		spine.gameObject.SetActive(true);
		spine.AnimationState.SetAnimation(0, "baoxiang_a", false);
		
		if(specifiledIds != null){
			isSpecifiledUncommonChouJiang = true;
			// The supplied ids are shown as they are, so their count sets how many slots are
			// filled.
			uncommonGet.AddRange(specifiledIds);
		}
		
		canCacel = false;
		StartCoroutine(SetCanCacel(3));
	}
	
	public void StartRareChouJiang(){
		Invoke("PlaySoundOpenBox", 0.1f);
		
		gameObject.SetActive(true);
		anim.Play("standby");
		rareGet.Clear();
		
		spine.gameObject.SetActive(true);
		spine.AnimationState.SetAnimation(0, "baoxiang_b", false);
		
		canCacel = false;
		StartCoroutine(SetCanCacel(5));
	}
	
	IEnumerator SetCanCacel(float time){
		yield return new WaitForSeconds(time);
		
		canCacel = true;
	}
	
	int GetRandomIdFormList(List<int> list){
		
		// Random.Range with ints excludes the maximum, so any index from 0 to Count - 1 can be
		// picked.
		return list[Random.Range(0, list.Count)];
	}
	
	void CalculateUncommon(){
		if(isSpecifiledUncommonChouJiang){
			isSpecifiledUncommonChouJiang = false;
		}else{
			for(int i = 0; i < uncommonNum; i++){
				float value = Random.value;
				// Odds per draw: 6% rare (up to 0.06), 36% superior (up to 0.42), 58% common.
				if(value <= 0.06f){
					uncommonGet.Add(GetRandomIdFormList(rareTowers));
				}else if(value > 0.06f && value <= 0.42f){
					uncommonGet.Add(GetRandomIdFormList(superiorTowers));
				}else{
					uncommonGet.Add(GetRandomIdFormList(commonTowers));
				}
			}
		}
		
		for(int i = 0; i < uncommonGet.Count; i++){
			GameObject towerPre = MyUtility.GetTowerByID(uncommonGet[i]);
			GameObject towerIcon = MyUtility.GetTowerIconByID(uncommonGet[i]);
			TurretControl tc = towerPre.GetComponent<TurretControl>();
			Image image = imgs[i];
			Image bgGlowImage = bgGlow[i];
			
			Image iconImage = image.transform.GetChild(0).GetComponent<Image>();
			switch(tc.quality){
				case TowerQuality.Green:
					image.sprite = kuangGreen;
					bgGlowImage.color = colorGreen;
					break;
				case TowerQuality.Blue:
					image.sprite = kuangBlue;
					bgGlowImage.color = colorBlue;
					break;
				case TowerQuality.Orange:
					image.sprite = kuangOrange;
					bgGlowImage.color = colorOrange;
					break;
				case TowerQuality.Purple:
					image.sprite = kuangPurple;
					bgGlowImage.color = colorPurple;
					break;
			}
			
			image.gameObject.SetActive(true);
			iconImage.sprite = towerIcon.GetComponent<SpriteRenderer>().sprite;

			// Each entry adds one, so drawing the same id twice adds two.
			Global.Instance().SetTowerLeftNum(uncommonGet[i], Global.Instance().GetTowerLeftNum(uncommonGet[i]) + 1);
		}
	}
	
	void CalculateRare(){
		for(int i = 0; i < rareNum; i++){
			float value = Random.value;
			// Odds per draw: 3.25% epic, 3.25% rare, 35.81% superior (up to 0.4231), 57.69%
			// common.
			if(value <= 0.0325f){
				rareGet.Add(GetRandomIdFormList(epicTowers));
			}else if(value > 0.0325f && value <= 0.065f){
				rareGet.Add(GetRandomIdFormList(rareTowers));
			}else if(value > 0.065f && value <= 0.4231f){
				rareGet.Add(GetRandomIdFormList(superiorTowers));
			}else{
				rareGet.Add(GetRandomIdFormList(commonTowers));
			}
		}
		
		for(int i = 0; i < rareGet.Count; i++){
			GameObject towerPre = MyUtility.GetTowerByID(rareGet[i]);
			GameObject towerIcon = MyUtility.GetTowerIconByID(rareGet[i]);
			TurretControl tc = towerPre.GetComponent<TurretControl>();
			Image image = imgs[i];
			Image bgGlowImage = bgGlow[i];
			
			Image iconImage = image.transform.GetChild(0).GetComponent<Image>();
			switch(tc.quality){
				case TowerQuality.Green:
					image.sprite = kuangGreen;
					bgGlowImage.color = colorGreen;
					break;
				case TowerQuality.Blue:
					image.sprite = kuangBlue;
					bgGlowImage.color = colorBlue;
					break;
				case TowerQuality.Orange:
					image.sprite = kuangOrange;
					bgGlowImage.color = colorOrange;
					break;
				case TowerQuality.Purple:
					image.sprite = kuangPurple;
					bgGlowImage.color = colorPurple;
					break;
			}
			image.gameObject.SetActive(true);
			iconImage.sprite = towerIcon.GetComponent<SpriteRenderer>().sprite;
			
			Global.Instance().SetTowerLeftNum(rareGet[i], Global.Instance().GetTowerLeftNum(rareGet[i]) + 1);
		}
	}
	
	public void OnPointerDown(PointerEventData eventData) {
		Debug.Log("choujiangPointerDown");	
		if(!canCacel){
			return;
		}
		
		// All slots are hidden again because only the Calculate methods reactivate them. The next
		// opening therefore shows only its own results.
		for(int i = 0; i < imgs.Length; i++){
			imgs[i].gameObject.SetActive(false);
			bgGlow[i].gameObject.SetActive(false);
		}
		
		gameObject.SetActive(false);
	}
	
	protected override bool KeyBackHandler()
    {
        return true;
    }
}
