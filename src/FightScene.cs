/*
 * Runs one battle. On load it instantiates the level and background prefabs for the current level
 * number, hides path and wall renderers, and fills the tower, skill and item bars from global
 * state. Each frame, Update copies level-manager and player values into the HUD and then tests for
 * a win or a fail. A win sets isWin and shows a win canvas three seconds later. A fail stops time
 * and shows the fail canvas at once. Both outcomes go through CalculateCurrLevelStarAndGem, which
 * awards stars and gems. Pause, item purchase and the end screens stop time through
 * Time.timeScale, and the buy-item callbacks restore it only while neither isWin nor isFail is
 * set.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System.Collections.Generic;

public class FightScene : UIScene
{
    public GameObject canvasWin;
    public GameObject canvasWinFirstTime;
    public GameObject canvasFail;
    public GameObject canvasPause;
    public GameObject canvasPauseNativeAd;
    public GameObject nativeStartPos;
    public GameObject nativeEndPos;
    /// <summary>
    /// Item slots on the fail canvas, indexed like itemImages: child 0 of each image is the buy
    /// marker and child 1 the count text.
    /// </summary>
    public Image[] failItemImages = new Image[3];
    public Text textFailCollectedGems;
    public Text textEscapeHealth;
    public Text textBattleGold;
    public Text textWave;
    public Image expBg;
    public Image expBar;
    public Text levelText;
	public Image playerReliveCDImg;
	public GameObject canvasBuyItem;
	public FightTowerInfoTip towerInfoTip;
	public FightEnemyInfoTip enemyInfoTip;
	public FightMinBingInfoTip minBingTip;
	public Image[] towerIcons;
	public Image[] coolDownImgs;
	public Text[] buildCosts;
	public Text textWatchVideo;
	public GameObject btnWatchVideo;
	public GameObject btnGotoStore;
	public Image[] skillCoolDownImgs;
	/// <summary>
	/// Maps a skill button slot to an index in PlayerControl.SkillsArray. It needs at least as many
	/// entries as skillCoolDownImgs, because InitBtnSkill and UpdateSkillIcon read it by button
	/// slot.
	/// </summary>
	public int[] skillIconCorrespondingSkillIndex;
	public Sprite[] itemIcons = new Sprite[3];
	public Image[] itemImages = new Image[3];
	/// <summary>
	/// Purchase counter per item, starting at 1 and raised after each confirmed buy. ItemPress
	/// turns it into the price factor 1.34^n: 1.34 for the first buy and about 1.80 after one
	/// purchase.
	/// </summary>
	private int[] itemBuyTimes = new int[] {1,1,1};
	public AudioClip[] itemAudios = new AudioClip[3];
	public Sprite kuang0;
	public Sprite kuangGray1;
	public Sprite kuangGreen1;
	public Sprite kuangBlue1;
	public Sprite kuangOrange1;
	public Sprite kuangPurple1;

	private LevelManager levelManager;
    private Combat playerCombat;
	private PlayerControl playerControl;
	public Material gray;
	/// <summary>
	/// Filled once in Start from objects tagged TurretBase, so bases created later are not touched
	/// by the colour-change methods.
	/// </summary>
	private GameObject[] turretBases;
	public AnimationClip turretBaseAniClip;
	private bool isWin = false;
	private bool isFail = false;
	private static int pauseAdCounter = 0;
	private static int winFailAdCounter = 0;

	public bool IsWin {
		get {
			return isWin;
		}
	}

	public bool IsFail {
		get {
			return isFail;
		}
	}

    void Awake()
    {
        // The prefab path comes from the level number; for level 3 it is Prefabs/Levels/level3RM.
        // Its LevelManager supplies the enemies, gold, rounds and escape count read every frame.
        GameObject level = Resources.Load<GameObject>("Prefabs/Levels/level" + Global.Instance().CurrLevelNumber + "RM");
        GameObject go = Instantiate<GameObject>(level);
        levelManager = go.GetComponent<LevelManager>();
        // Both lookups assume an object tagged Player exists; a null result makes the GetComponent
        // call throw.
        playerCombat = GameObject.FindGameObjectWithTag("Player").GetComponent<Combat>();
		playerControl = GameObject.FindGameObjectWithTag("Player").GetComponent<PlayerControl>();

		GameObject prefabLevelBg = Resources.Load<GameObject>("Prefabs/LevelBg/Bg" + Global.Instance().CurrLevelNumber);
		Instantiate<GameObject>(prefabLevelBg);
    }

    protected override void Start()
    {
        base.Start();

        // 设置不可见的区域（不隐藏会影响性能）
        GameObject[] paths = GameObject.FindGameObjectsWithTag("Path");
        foreach (GameObject path in paths){
            Renderer renderer = path.GetComponent<Renderer>();
            renderer.enabled = false;
        }
        GameObject[] walls = GameObject.FindGameObjectsWithTag("Wall");
        foreach (GameObject wall in walls)
        {
            // Walls are null-checked because some may lack a MeshRenderer, whereas every Path
            // object must have a Renderer.
            MeshRenderer meshRenderer = wall.GetComponent<MeshRenderer>();
            if (meshRenderer != null){
                meshRenderer.enabled = false;
            }
        }
        turretBases = GameObject.FindGameObjectsWithTag("TurretBase");
		InitSelectTowerIcons();
		InitBtnSkill();
		InitItem();
		PlayBackgroundMusic();

		// Subscribed with +=. Both callbacks resume time only while the battle is neither won nor
		// lost.
		canvasBuyItem.GetComponent<CanvasBuyItem>().buyOkCb += CanvasBuyItemOKCallBack;
		canvasBuyItem.GetComponent<CanvasBuyItem>().buyCloseCb += CanvasBuyItemCloseCallBack;

		SDKInterface.Instance().StartLevel(Global.Instance().CurrLevelNumber);
    }

	private void InitItem() {
		UpdateItem();
	}

	/// <summary>
	/// Refreshes the three in-battle item slots. An item that is unlocked and whose unlock tip has
	/// been shown gets its icon, plus either its count text (child 1) or, at zero, the buy marker
	/// (child 0). Any other item's slot is hidden. It runs at start and after every use or
	/// purchase, so the counts stay in step with Global.
	/// </summary>
	private void UpdateItem() {
		for(int i = 0; i < 3; i++) {
			if(Global.Instance().IsItemUnlock(i) && Global.Instance().HasShowItemUnlockTip(i)) {
				Image img = itemImages[i];
				Sprite sp = itemIcons[i];
				// 数量大于0，正常显示，否则，显示购买按钮
				if(Global.Instance().GetItemNum(i) > 0) {
					img.transform.GetChild(0).gameObject.SetActive(false);
					img.transform.GetChild(1).gameObject.SetActive(true);
					img.transform.GetChild(1).GetComponent<Text>().text = "x" + Global.Instance().GetItemNum(i).ToString();
				} else {
					img.transform.GetChild(0).gameObject.SetActive(true);
					img.transform.GetChild(1).gameObject.SetActive(false);
				}
				img.sprite = sp;
			} else {
				itemImages[i].gameObject.SetActive(false);
			}

		}
	}
		
	/// <summary>
	/// Prepares the fail canvas. It fills item slots like UpdateItem but leaves locked or empty
	/// slots as they are laid out in the scene. It then shows the video button when a video ad is
	/// available and the store button otherwise.
	/// </summary>
	private void InitFailSelectItem() {
		for(int i = 0; i < 3; i++) {
			if(Global.Instance().IsItemUnlock(i) && Global.Instance().HasShowItemUnlockTip(i)) {
				Image img = failItemImages[i];
				Sprite sp = itemIcons[i];
				if(Global.Instance().GetItemNum(i) > 0) {
					img.transform.GetChild(0).gameObject.SetActive(false);
					img.transform.GetChild(1).gameObject.SetActive(true);
					img.transform.GetChild(1).GetComponent<Text>().text = "x" + Global.Instance().GetItemNum(i).ToString();
				}
				img.sprite = sp;
			}
				
		}

		if(SDKInterface.Instance().HasVideoAd()) {
			btnWatchVideo.SetActive(true);
			btnGotoStore.SetActive(false);
			textWatchVideo.text = "Watch video and install to continue!";
		} else {
			btnWatchVideo.SetActive(false);
			btnGotoStore.SetActive(true);
			textWatchVideo.text = "Try to use another combination of different towers?";
		}
	}

	/// <summary>
	/// For each cached base, a ray is cast from the camera through the base's screen point. If it
	/// hits a collider on layer 8, the base is skipped; otherwise the base clip is attached and
	/// played. An Animation component is added when missing, and the clip is re-added under the
	/// name base on every call.
	/// </summary>
	public void ChangeTurretBaseColorStart() {
		for(int i = 0; i != turretBases.Length; ++i) {
			GameObject turretBase = turretBases[i];
			Ray ray = Camera.main.ScreenPointToRay(Camera.main.WorldToScreenPoint(turretBase.transform.position));
			RaycastHit hit;
			int layerMask = 1 << 8;
			if(Physics.Raycast(ray, out hit, Mathf.Infinity, layerMask)) {
				continue;
			} else {
				Animation anim = turretBase.GetComponent<Animation>();
				if(anim == null) {
					anim = turretBase.AddComponent<Animation>();
				}
				anim.AddClip(turretBaseAniClip, "base");
				anim.Play("base");
			}
		}
	}

	/// <summary>
	/// Stops any animation on every base and sets its SpriteRenderer colour back to white, whatever
	/// colour the clip left. Each base must have a SpriteRenderer.
	/// </summary>
	public void ChangeTurretBaseColorEnd() {
		for(int i = 0; i != turretBases.Length; ++i) {
			GameObject turretBase = turretBases[i];
			Animation anim = turretBase.GetComponent<Animation>();
			if(anim != null) {
				anim.Stop();
			}
			SpriteRenderer spRen = turretBase.GetComponent<SpriteRenderer>();
			spRen.color = Color.white;
		}
	}

	public void BtnWatchVideo() {
		PlayCommonBtnPressSound();
		SDKInterface.Instance().ShowVideoAd();
		GameContinueAfterWatchVideo();
	}
	/// <summary>
	/// Revives a failed battle. An escape count of 0 becomes 5, so CheckFail is false again.
	/// Clearing isFail lets Update resume its checks, and time restarts at scale 1.
	/// </summary>
	public void GameContinueAfterWatchVideo() {
		levelManager.AllowedEscape += 5;
		isFail = false;
		// The gems picked up so far were credited by the fail screen.
		levelManager.collectedGems = 0;
		canvasFail.SetActive(false);
		Time.timeScale = 1;
	}

	public void BtnGotoStore() {
		PlayCommonBtnPressSound();
		SceneManager.LoadScene("BattleDeck");
	}

	public void CanvasBuyItemCloseCallBack() {
		if(!this.IsWin && !this.isFail) {
			Time.timeScale = 1;
		}
	}

	/// <summary>
	/// After a purchase, redraws the item slots with the new count, resumes time unless the battle
	/// has ended, and raises that item's counter so the next price factor is 1.34 times higher.
	/// </summary>
	public void CanvasBuyItemOKCallBack(int index) {
		UpdateItem();
		if(!this.IsWin && !this.isFail) {
			Time.timeScale = 1;
		}
		itemBuyTimes[index]++;
	}

	/// <summary>
	/// Uses an item only if it is unlocked and its unlock tip has been shown. With none left, it
	/// opens the buy canvas instead, passing the price factor and index and pausing time until a
	/// buy callback resumes it.
	/// </summary>
	public void ItemPress(int index) {
		if(index < 0 || index > 3) {
			return;
		}
		if(!Global.Instance().IsItemUnlock(index)) {
			return;
		}
		if(!Global.Instance().HasShowItemUnlockTip(index)) {
			return;//未解锁跳过
		}
		if(Global.Instance().GetItemNum(index) <= 0) {
			canvasBuyItem.SetActive(true);
			// Price factor is 1.34 to the power of the purchase counter: counter 1 gives 1.34 and
			// counter 3 about 2.41.
			canvasBuyItem.GetComponent<CanvasBuyItem>().BuyXiShu = Mathf.Pow(1.34f, itemBuyTimes[index]);
			canvasBuyItem.GetComponent<CanvasBuyItem>().SelectItemIndex = index;
			Time.timeScale = 0;
			return;
		}

		// 播放点击音效，并减去道具数量
		PlayCommonBtnPressSound();
		MusicAndSound.Instance().PlaySound(audioSource, itemAudios[index]);
		Global.Instance().SetItemNum(index, -1);
		UpdateItem();

		SDKInterface.Instance().UseItem(index);
		// Item 0 freezes every living enemy; item 1 shows an explosion effect and a second later
		// hits every living enemy for 1000 magic damage; item 2 adds five allowed escapes.
		if(index == 0) {
			List<GameObject> enemies = levelManager.Enemies;
			foreach(GameObject go in enemies) {
				Combat goCombat = go.GetComponent<Combat>();
				// 减速的添加
				if(goCombat.Health <= 0) {
					continue;
				}
				List<BuffDebuff> sBuffs = new List<BuffDebuff>();
				sBuffs.Add(new BuffDebuffItem1(6f));
				// A zero-damage hit used only to apply the 6-second freeze debuff, credited to the
				// player.
				goCombat.BeHitted(this.playerCombat.gameObject, 0, DamageType.Physics, sBuffs);
			}
			// 特效的添加
			GameObject prefab = Resources.Load<GameObject>("Effects/Common/js/daoju_ice_qp");
			// Spawned at the prefab's own stored position and rotation, not at any enemy.
			Instantiate<GameObject>(prefab, prefab.transform.position, prefab.transform.rotation);
		} else if(index == 1) {
			// 爆炸的添加
			GameObject prefab = Resources.Load<GameObject>("Effects/Common/js/daoju_exp");
			Instantiate<GameObject>(prefab, prefab.transform.position, prefab.transform.rotation);
			// 1 秒之后，爆炸的效果
			Invoke("ItemDaoDanAfter", 1.0f);
		} else if(index == 2) {
			levelManager.AllowedEscape += 5;
		}
	}

	/// <summary>
	/// Reads the enemy list when it fires, so enemies spawned during the delay are hit too. Enemies
	/// at or below 0 health are skipped.
	/// </summary>
	private void ItemDaoDanAfter() {
		List<GameObject> enemies = levelManager.Enemies;
		foreach(GameObject go in enemies) {
			Combat goCombat = go.GetComponent<Combat>();
			// 爆炸的添加
			if(goCombat.Health <= 0) {
				continue;
			}
			goCombat.BeHitted(this.playerCombat.gameObject, 1000, DamageType.Magic, null);
		}
	}

	IEnumerator DaoDanExplode(float time, Vector3 pos) {
		yield return new WaitForSeconds(time);
		GameObject daoju_exp = Resources.Load<GameObject>("Effects/Common/js/daoju_exp");
		Instantiate<GameObject>(daoju_exp, pos, daoju_exp.transform.rotation);
	}

    /// <summary>
    /// Returns early once the battle is decided, so the HUD stays frozen behind the win or fail
    /// canvas.
    /// </summary>
    void Update()
    {
        if (isWin || isFail)
        {
            return;
        }
        textEscapeHealth.text = levelManager.AllowedEscape.ToString();
        textBattleGold.text = levelManager.BattleGold.ToString();
        textWave.text = levelManager.CurrRoundNumber.ToString() + "/" + levelManager.TotalRoundsNumber;
        // The experience bar width is the background width times the hero's experience fraction; a
        // 200-unit background at 0.25 gives a 50-unit bar.
        var ExpBgWidth = expBg.GetComponent<RectTransform>().sizeDelta.x;
        var barPercent = PlayerControl.GetHeroCurrExpPercent();
        expBar.GetComponent<RectTransform>().SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, ExpBgWidth * barPercent);
		playerReliveCDImg.fillAmount = playerControl.GetRelivePercent ();
		levelText.text = PlayerControl.PlayerLevel.ToString ();
		UpdateTowerIcon ();
		UpdateSkillIcon ();
        // Win is tested before fail, so a frame meeting both sets isWin and fail does not run.
        if (CheckWin()) {
            SetWin();
        }
        else if (CheckFail())
        {
            // isFail is set first so later frames return early. Time stops here at once, whereas a
            // win stops it three seconds later in FightWin.
            isFail = true;
            canvasFail.SetActive(true);
			InitFailSelectItem();
            CalculateCurrLevelStarAndGem(canvasFail);
            Time.timeScale = 0;
            bgm.PlayFailBgm();
            SDKInterface.Instance().FailLevel(Global.Instance().CurrLevelNumber);
        }
    }

	/// <summary>
	/// Sets isWin at once, which halts Update's checks, and reports the finish. The result canvas
	/// follows after three seconds of scaled time, so it waits if time is paused meanwhile.
	/// </summary>
	public void SetWin() {
		isWin = true;
		Invoke ("FightWin", 3);
		SDKInterface.Instance().FinishLevel(Global.Instance().CurrLevelNumber);
	}

	private void FightWin() {
		Time.timeScale = 0;
		// Only winning the highest unlocked level unlocks the next one and shows the first-time
		// canvas; with current 5 and UnlockLevelNum 5 it becomes 6. Replays show the plain win
		// canvas.
		if (Global.Instance().CurrLevelNumber == Global.Instance().UnlockLevelNum) {
			Global.Instance().UnlockLevelNum++;
			SDKInterface.Instance().SDKSetLevel(Global.Instance().UnlockLevelNum);
			canvasWinFirstTime.SetActive(true);
			CalculateCurrLevelStarAndGem(canvasWinFirstTime);
		} else {
			canvasWin.SetActive(true);
			CalculateCurrLevelStarAndGem(canvasWin);
		}
		bgm.PlayWinBgm();
	}

	private void ShowAdAfterWin() {
		SDKInterface.Instance().ShowInterstitialAdAfter(SDKInterface.PAGE_SUCCESS);
	}

	private void ShowAdAfterFail() {
		SDKInterface.Instance().ShowInterstitialAdAfter(SDKInterface.PAGE_FAIL);
	}

    /// <summary>
    /// Requests the success or fail interstitial and schedules its follow-up 0.2 s of scaled time
    /// later. On a win it converts the remaining escapes into stars. In both cases it adds the gems
    /// picked up in battle to Global.Gems.
    /// </summary>
    private void CalculateCurrLevelStarAndGem(GameObject canvasObj)
    {
		if(isWin)  {
			SDKInterface.Instance().ShowInterstitialAdBefore(SDKInterface.PAGE_SUCCESS);
			Invoke("ShowAdAfterWin", 0.2f);
		} else {
			SDKInterface.Instance().ShowInterstitialAdBefore(SDKInterface.PAGE_FAIL);
			Invoke("ShowAdAfterFail", 0.2f);
		}
		if (isWin) {
			int starNum = 0;
			int addGem = 0;
			int beforeLvlStar = Global.Instance().GetLevelStar(Global.Instance().CurrLevelNumber);
			// Stars come from the remaining escapes: 9 or fewer gives 1, 10 to 19 gives 2, and 20
			// or more gives 3. With 15 left the result is 2 stars.
			if (levelManager.AllowedEscape <= 9) {
				starNum = 1;
				canvasObj.GetComponent<Animator>().SetTrigger("star1");
			} else if (levelManager.AllowedEscape > 9 && levelManager.AllowedEscape <= 19) {
				starNum = 2;
				canvasObj.GetComponent<Animator>().SetTrigger("star2");
			} else if(levelManager.AllowedEscape > 19) {
				starNum = 3;
				canvasObj.GetComponent<Animator>().SetTrigger("star3");
			}
			// 首次通关这些全拿了
			if(starNum > beforeLvlStar) {
				// Only a better result is saved; a replay with fewer stars leaves the stored count
				// unchanged.
				Global.Instance().SetLevelStar(Global.Instance().CurrLevelNumber, starNum);
				Global.Instance().Gems += addGem;
			}
		} else {
			textFailCollectedGems.text = levelManager.collectedGems.ToString();
		}
        // Added on both outcomes, which is why a revive must zero the count so the same gems are
        // not paid twice.
        Global.Instance().Gems += levelManager.collectedGems;
    }

    private bool CheckWin()
    {
        // All three must hold in the same frame: no live enemies, an empty Configs list and the
        // last round reached.
        if (levelManager.Enemies.Count == 0 && levelManager.Configs.Count == 0 && levelManager.CurrRoundNumber == levelManager.TotalRoundsNumber)
        {
            return true;
        }
        return false;
    }

    private bool CheckFail()
    {
        if (levelManager.AllowedEscape <= 0)
        {
            return true;
        }
        return false;
    }


    public void BtnGotoChouKa()
    {
        PlayCommonBtnPressSound();
        SceneManager.LoadScene("AfterWin");
    }

    public void BtnContinue()
    {
        PlayCommonBtnPressSound();
        GotoMapRoomScene();
    }

    /// <summary>
    /// From the first-time win canvas, the restart waits for the popup's OK; in any other state it
    /// reloads at once. Both paths hide the native ad first.
    /// </summary>
    public void BtnRestart()
    {
        if (canvasWinFirstTime.activeInHierarchy)
        {
            CommonPopup popup = ShowCommonPopup();
            popup.content.text = "Do you really want to give up your reward?";
            popup.AddOkEvent(delegate
            {
                PlayCommonBtnPressSound();
                SDKInterface.Instance().HideNativeAd();
                GotoFightScene();
            });
        }
        else
        {
            PlayCommonBtnPressSound();
            SDKInterface.Instance().HideNativeAd();
            GotoFightScene();
        }
    }

    public void BtnTryAgain()
    {
        PlayCommonBtnPressSound();
        GotoFightScene();
    }

    public void BtnQuit()
    {
        SDKInterface.Instance().QuitLevel(Global.Instance().CurrLevelNumber);
        PlayCommonBtnPressSound();
        SDKInterface.Instance().HideNativeAd();
        GotoMapRoomScene();
    }

    /// <summary>
    /// Stops time, then shows the native-ad pause canvas when a native ad is available, or the
    /// plain pause canvas otherwise. An interstitial request follows in either case.
    /// </summary>
    public void BtnPause()
    {
        PlayCommonBtnPressSound();
        Time.timeScale = 0;

        if (SDKInterface.Instance().HasNativeAd())
        {
            canvasPauseNativeAd.SetActive(true);
            Vector3 startPos = nativeStartPos.transform.position;
            Vector3 endPos = nativeEndPos.transform.position;
            // Size is end minus start and the origin is the start marker, truncated to ints. Start
            // (100,200) and end (400,350) give 300 by 150 at (100,200).
            SDKInterface.Instance().ShowNativeAd((int)(endPos.x - startPos.x), (int)(endPos.y - startPos.y), (int)startPos.x, (int)startPos.y);
        }
        else
        {
            canvasPause.SetActive(true);
        }

        SDKInterface.Instance().ShowInterstitialAd(SDKInterface.PAGE_PAUSE);
    }

    /// <summary>
    /// Closes both pause canvases, whichever one was opened, and resumes time at scale 1.
    /// </summary>
    public void BtnPauseClose()
    {
        PlayCommonBtnPressSound();
        canvasPause.SetActive(false);
        canvasPauseNativeAd.SetActive(false);
        SDKInterface.Instance().HideNativeAd();
        Time.timeScale = 1.0f;
    }

	/// <summary>
	/// The button slot is mapped through skillIconCorrespondingSkillIndex, so any slot can trigger
	/// any entry of the player's skill array.
	/// </summary>
	public void BtnSkillUse(int index) {
		int indexInSkillArray = skillIconCorrespondingSkillIndex [index];
		playerControl.UseSkill (indexInSkillArray);
	}

    /// <summary>
    /// Time.timeScale is global, so it is reset here; otherwise leaving from a paused or end screen
    /// would carry a timeScale of 0 into the next scene.
    /// </summary>
    void OnDestroy()
    {
        Time.timeScale = 1;
    }

	/// <summary>
	/// Hides the parent button of each skill with level 0 or less. UpdateSkillIcon still sets the
	/// fill on hidden buttons.
	/// </summary>
	private void InitBtnSkill() {
		for(int i = 0; i < skillCoolDownImgs.Length; ++i) {
			int indexInSkillArray = skillIconCorrespondingSkillIndex [i];
			Skill skill = PlayerControl.SkillsArray [indexInSkillArray];
			if(skill.Level <= 0) {
				skillCoolDownImgs [i].transform.parent.gameObject.SetActive (false);
			}
		}
	}
		
	private void UpdateSkillIcon() {
		for(int i = 0; i < skillCoolDownImgs.Length; ++i) {
			int indexInSkillArray = skillIconCorrespondingSkillIndex [i];
			Skill skill = PlayerControl.SkillsArray [indexInSkillArray];
			skillCoolDownImgs[i].fillAmount = skill.GetCoolDownPercent();
		}
	}

	/// <summary>
	/// For each slot holding a selected tower, the overlay fill is 1 minus the build cooldown
	/// percent, clamped to 0..1 (0.3 gives 0.7). Frame and icon turn grey when the cost exceeds
	/// current gold. The cost is parsed back from the label InitSelectTowerIcons wrote, so that
	/// label must stay a plain integer.
	/// </summary>
	private void UpdateTowerIcon()
	{
		for(int i = 0; i < this.towerIcons.Length; i++)
		{
			if(i < Global.Instance().selectedTowerIDs.Count)
			{
				Image coolDownImg = this.coolDownImgs[i];
				coolDownImg.fillAmount = Mathf.Clamp(1 - this.towerIcons[i].GetComponent<BuildTurret>().GetCoolDownPercent(), 0.0f, 1.0f);
				Transform spIcon = this.towerIcons[i].transform.GetChild(0);
				if(System.Convert.ToInt32(this.buildCosts[i].text) > levelManager.BattleGold) {
					spIcon.GetComponent<Image>().material = gray;
					this.towerIcons [i].GetComponent<Image> ().material = gray;
				} else {
					spIcon.GetComponent<Image>().material = null;
					this.towerIcons [i].GetComponent<Image> ().material = null;
				}
			}
		}
	}

	/// <summary>
	/// Sets up each slot from Global.selectedTowerIDs, hiding slots beyond the list. Each other
	/// slot gets the icon sprite, the ID, cost and cooldown copied from the tower prefab into its
	/// BuildTurret, the cost label, and a frame sprite chosen by quality. A slot whose icon lookup
	/// returns null, or whose quality matches no case, keeps its scene sprite.
	/// </summary>
	private void InitSelectTowerIcons()
	{
		List<int> towerIDs = Global.Instance().selectedTowerIDs;
		for(int i = 0; i < this.towerIcons.Length; i++)
		{
			Transform spriteIcon = this.towerIcons[i].transform.GetChild(0);
			if(i < towerIDs.Count)
			{
				GameObject towerIcon = MyUtility.GetTowerIconByID(towerIDs[i]);
				GameObject tower = MyUtility.GetTowerByID(towerIDs[i]);
				if(towerIcon != null)
				{
					spriteIcon.gameObject.SetActive(true);
					spriteIcon.GetComponent<Image>().sprite = towerIcon.GetComponent<SpriteRenderer>().sprite;
					TurretControl turretCon = tower.GetComponent<TurretControl>();
					BuildTurret attachScript = this.towerIcons[i].GetComponent<BuildTurret>();
					// set tower id
					attachScript.TowerID = towerIDs[i];
					attachScript.BuildCost = turretCon.buildCost;
					attachScript.BuildCoolDown = turretCon.buildCoolDown;
					buildCosts[i].text = turretCon.buildCost.ToString();
					switch(turretCon.quality) {
					case TowerQuality.Gray:
						this.towerIcons[i].GetComponent<Image>().sprite = this.kuangGray1;
						break;
					case TowerQuality.Green:
						this.towerIcons[i].GetComponent<Image>().sprite = this.kuangGreen1;
						break;
					case TowerQuality.Blue:
						this.towerIcons[i].GetComponent<Image>().sprite = this.kuangBlue1;
						break;
					case TowerQuality.Orange:
						this.towerIcons[i].GetComponent<Image>().sprite = this.kuangOrange1;
						break;
					case TowerQuality.Purple:
						this.towerIcons[i].GetComponent<Image>().sprite = this.kuangPurple1;
						break;
					default:
						break;
					}
				}
			}
			else
			{
				this.towerIcons[i].gameObject.SetActive(false);
			}
		}
	}

	/// <summary>
	/// Each click handler shows one tip and hides the other two, so at most one tip is visible at a
	/// time.
	/// </summary>
	public void FightClickTower(string name) {
		towerInfoTip.gameObject.SetActive (true);
		towerInfoTip.Show(name);

		enemyInfoTip.gameObject.SetActive(false);
		minBingTip.gameObject.SetActive(false);
	}
	public void FightClickEnemy(GameObject enemy, string name) {
		enemyInfoTip.gameObject.SetActive (true);
		enemyInfoTip.Show(name);

		towerInfoTip.gameObject.SetActive(false);
		minBingTip.gameObject.SetActive(false);

		// Clicking an enemy also makes it the player's target.
		playerControl.DirectlySetTarget(enemy);
	}
	public void FightClickMinBing(string name) {
		minBingTip.gameObject.SetActive (true);
		minBingTip.Show(name);

		enemyInfoTip.gameObject.SetActive(false);
		towerInfoTip.gameObject.SetActive(false);
	}	

	/// <summary>
	/// While the battle runs, the back key toggles pause; once the battle is decided it does
	/// nothing. The method returns true in every case.
	/// </summary>
	protected override bool KeyBackHandler(){
		if (this.IsWin || this.IsFail) {
			return true;
		}
		if(this.canvasPause.activeInHierarchy || this.canvasPauseNativeAd.activeInHierarchy) {
			BtnPauseClose();
		} else {
			BtnPause();
		}
		return true;
	}
}
