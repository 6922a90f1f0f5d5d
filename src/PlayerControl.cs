/*
 * Runs the player hero as a state machine over CharacterState. Pointer moves (PlayerMove), direct
 * targeting (DirectlySetTarget) and skill casts change State, and Update runs one branch per frame
 * for idling, walking a Pathfinding2D path, chasing, fighting, dying and reviving. The State
 * setter records the previous state in lastState and picks the Spine animation. Normal attacks
 * deal damage only when their animation completes. Hero level, experience and the five Skill
 * objects are static, loaded lazily from PlayerPrefs and written back on destroy; Start derives
 * the combat stats from them once.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;

[RequireComponent(typeof(Combat))]
public class PlayerControl : Pathfinding2D, IDotDamage, ITrap, IStun
{
	/// <summary>
	/// Used by PlayerMove to turn the pointer's screen position into a world ray.
	/// </summary>
	private Camera cam;
	private Spine.Unity.SkeletonAnimation spine;
	[SerializeField]
	private CharacterState state;
	private Combat combat;
	[Tooltip("移动速度")]
	public float moveSpeed;
	[Tooltip("角色类型")]
	public CharacterType characterType = CharacterType.Ground;
	[Tooltip("获取经验的范围")]
	public float expRange;
	[Tooltip("攻击是对地还是对空")]
	public AttackType attackType = AttackType.Ground;
	[Tooltip("待机动画名称（空置则使用默认名称）")]
	public string idleAniName;
	[Tooltip("移动动画名称（空置则使用默认名称）")]
	public string MoveAniName;
	[Tooltip("攻击动画名称（空置则使用默认名称）")]
	public string attackAniName;
	[Tooltip("死亡动画名称（空置则使用默认名称）")]
	public string DieAniName;
	[Tooltip("复活时间")]
	public float reliveTime = 10f;
	[Tooltip("复活特效持续时间")]
	public float reliveLastedTime = 1.5f;

	// 以下都是和技能相关的内容
	// 玩家最大等级
	public const int MaxHeroLevel = 25;
	// 玩家最大技能数量
	public const int MaxHeroSkillNum = 5;
	// 玩家技能最大等级
	public const int MaxHeroSkillLevel = 3;
	// 技能的描述
	private static readonly string[,] skillDesc =
	{
		{
			"Passive: Emergency treatment",
			"Emergency treatment would be triggered automatically while blood less than 10%, it can restore 40% back in 1.5 seconds, and it will not be interrupted. Cooldown will be 3 minutes",
			"Emergency treatment would be triggered automatically while blood less than 10%, it can restore 60% back in 1.5 seconds, and it will not be interrupted. Cooldown will be 3 minutes",
			"Emergency treatment would be triggered automatically while blood less than 10%, it can restore 80% back in 1.5 seconds, and it will not be interrupted. Cooldown will be 3 minutes"
		},
		{
			"Passive: Slashing strike",
			"20% chance of releasing slashing strike, inflicts 150 extra damage to the monomer ",
			"20% chance of releasing slashing strike,  inflicts 300 extra damage to the monomer ",
			"20% chance of releasing slashing strike, inflicts 450 extra damage to the monomer "
		},
		{
			"Active skill: Furor",
			"Cast to release furor, inflicts dizzy to surrounding monsters for 2 seconds, 100 points of area damage, 25s CD",
			"Cast to release furor, inflicts dizzy to surrounding monsters for 3 seconds, 200 points of area damage, 20s CD",
			"Cast to release furor, inflicts dizzy to surrounding monsters for 4 seconds, 300 points of area damage, 15s CD"
		},
		{
			"Active skill: Flying sword",
			"Cast to release flying sword, inflicts 200 damage to a unit on the front line, 18s CD",
			"Cast to release flying sword, inflicts 400 damage to a unit on the front line, 14s CD",
			"Cast to release flying sword, inflicts 600 damage to a unit on the front line, 10s CD"
		},
		{
			"Passive: Armor",
			"Physical and magic armor raised to low level",
			"Physical and magic armor raised to medium level",
			"Physical and magic armor raised to high level"
		}
	};
	private LevelManager levelManager;
	/// <summary>
	/// Not assigned anywhere in this class, so it keeps its default 0, the same track that
	/// PlayAttackAni and Stun set directly.
	/// </summary>
	private int normalAniTrackIndex;
	/// <summary>
	/// The state held before the latest real change; TrapDone and StunDone return to it.
	/// </summary>
	private CharacterState lastState;
	private AudioSource audioSource;
	[Tooltip("技能声音数组")]
	public AudioClip[] skillAudio = new AudioClip[MaxHeroSkillNum];
	public AudioClip deadClip;
	public AudioClip normalAttackClip;
	public AudioClip levelUpClip;
	private float deadTimeCounter;
	private float reliveTimeCounter;
	public GameObject movePointEffectPrefab;
	public GameObject reliveEffectPrefab;
	// 有多少阻止操作的东西
	private int controlCounter;
	// 英雄经验
	private static readonly int[] LevelExps =
	{
		0, 60, 300, 600, 1100, 1700, 2400, 3120, 3930, 4920, 6000, 7170, 8430, 9780, 11310, 12930, 14640, 16440, 18330, 20400,
		22560, 24810, 27150, 29580, 32280
	};
	/// <summary>
	/// -1 means not yet read from PlayerPrefs; the same sentinel is used for playerCurrExp.
	/// </summary>
	private static int playerLevel = -1;
	private static int playerCurrExp = -1;
	// 技能数组
	private static Skill[] skillsArray;

	public Combat PlayerCombat
	{
		get { return combat; }
	}

	public Spine.Unity.SkeletonAnimation Skeleton
	{
		get { return spine; }
	}

	public static int PlayerLevel
	{
		get
		{
			// Loaded once with a default of 1, then served from the static field until OnDestroy
			// or SaveHeroLevelAndExp writes it back.
			if (playerLevel == -1)
			{
				playerLevel = PlayerPrefs.GetInt("PlayerLevel", 1);
			}
			return playerLevel;
		}
		set
		{
			playerLevel = value;
			// Out-of-range values fall back to 1 rather than to the nearest bound, so both 0 and
			// 26 give level 1.
			if (playerLevel < 1 || playerLevel > MaxHeroLevel)
			{
				playerLevel = 1;
			}
		}
	}

	public static int PlayerCurrExp
	{
		get
		{
			if (playerCurrExp == -1)
			{
				playerCurrExp = PlayerPrefs.GetInt("PlayerCurrExp", 0);
			}
			return playerCurrExp;
		}
		set
		{
			playerCurrExp = value;
			// Negative experience becomes 0; this holds experience within the current level, not a
			// running total.
			if (playerCurrExp < 0)
			{
				playerCurrExp = 0;
			}
		}
	}

	public static Skill[] SkillsArray
	{
		get
		{
			// Built once and shared by every PlayerControl and by the static helpers; the array
			// position is the skill index used by descriptions, sounds and PlayerPrefs keys, and
			// GetHeroArmo reads index 4.
			if (skillsArray == null)
			{
				skillsArray = new Skill[]
				{
					new Skill0(),
					new Skill1(),
					new Skill2(),
					new Skill3(),
					new Skill4()
				};
			}
			return skillsArray;
		}
	}

	public CharacterState State
	{
		get { return state; }
		protected set
		{
			// 之前状态
			if (value != state)
			{
				lastState = state;
				state = value;
			}

			// The animation is chosen even when the state did not change, so assigning Idle again
			// restarts the idle loop; Uncontrol and UseSkill pick no animation here.
			try
			{
				if (state == CharacterState.Idle)
				{
					if (!string.IsNullOrEmpty(idleAniName))
					{
						spine.AnimationState.SetAnimation(normalAniTrackIndex, idleAniName, true);
					}
				}
				else if (state == CharacterState.Moving
				         || state == CharacterState.DirectlyGotoTarget
				         || state == CharacterState.FightMoving)
				{
					// The name check keeps the running loop from restarting each time one of the
					// three moving states is assigned.
					if (!string.IsNullOrEmpty(MoveAniName) && spine.AnimationName != MoveAniName)
					{
						spine.AnimationState.SetAnimation(normalAniTrackIndex, MoveAniName, true);
					}
				}
				else if (state == CharacterState.Dead)
				{
					if (!string.IsNullOrEmpty(DieAniName))
					{
						spine.AnimationState.SetAnimation(normalAniTrackIndex, DieAniName, false);
					}
				}
				else if (state == CharacterState.Fighting)
				{
					// Fighting shows idle once, not looping; attack animations are started
					// separately by Attack.
					if (!string.IsNullOrEmpty(idleAniName))
					{
						spine.AnimationState.SetAnimation(normalAniTrackIndex, idleAniName, false);
					}
				}
				else if (state == CharacterState.Relive)
				{
					if (!string.IsNullOrEmpty(idleAniName))
					{
						spine.AnimationState.SetAnimation(normalAniTrackIndex, idleAniName, true);
					}
			}
			}
			catch (System.Exception error)
			{
				// Spine errors, such as an animation name missing from the skeleton, are logged
				// instead of stopping the state change.
				Debug.Log(error.Message);
			}
		}
	}

	void Awake()
	{
		cam = GameObject.FindGameObjectWithTag("MainCamera").GetComponent<Camera>();
		spine = GetComponent("SkeletonAnimation") as Spine.Unity.SkeletonAnimation;
		combat = GetComponent("Combat") as Combat;
		// Registered in Awake so a death is handled even before Start has run.
		combat.AddDeadCallBack(DeadCb);
	}

	void Start()
	{
		// PlayerControl and Skill1 both listen to this Complete event on the same skeleton.
		spine.AnimationState.Complete += SpineAniCompleteCallBack;
		// 最简单的战斗属性
		combat.PhysicalArmor = GetHeroArmo();
		combat.MagicArmor = GetHeroArmo();
		// OrigiHealth and Health get the same value, so the hero starts at full health for its
		// current level.
		combat.OrigiHealth = GetHeroHealth();
		combat.Health = GetHeroHealth();
		combat.AttackMin = GetHeroMinDamage();
		combat.AttackMax = GetHeroMaxDamage();
		audioSource = GetComponent<AudioSource>();
		foreach (var s in SkillsArray)
		{
			// Each skill receives this player; Skill1 also subscribes to the skeleton here, which
			// relies on spine being fetched in Awake.
			s.Start(this);
		}
		// 找到关卡管理者
		levelManager = GameObject.FindWithTag("LevelManager").GetComponent<LevelManager>();
		if (levelManager.endPoints != null && levelManager.endPoints.Length > 0)
		{
			// The hero is placed at the first end point when the level defines any.
			transform.position = levelManager.endPoints[0];
		}
		StartCoroutine(DirectlyGoCheckPath());
	}

	public void PlaySkillSound(int index)
	{
		if (index < 0 || index >= MaxHeroSkillNum)
		{
			return;
		}
		MusicAndSound.Instance().PlaySound(audioSource, skillAudio[index]);
	}

	public void PlayDeadSound()
	{
		MusicAndSound.Instance().PlaySound(audioSource, deadClip);
	}

	public void PlayLevelUpSound()
	{
		MusicAndSound.Instance().PlaySound(audioSource, levelUpClip);
	}

	public void PlayNormalAttackSound()
	{
		MusicAndSound.Instance().PlaySound(audioSource, normalAttackClip);
	}

	public void PlayerMove(PointerEventData eventData)
	{
		// Input is ignored while dead, reviving or under a trap or stun.
		if (this.State == CharacterState.Dead || this.State == CharacterState.Uncontrol || this.State == CharacterState.Relive)
		{
			return;
		}
		Ray ray = cam.ScreenPointToRay(eventData.position);
		RaycastHit hitInfo;
		if (Physics.Raycast(ray, out hitInfo, float.PositiveInfinity))
		{
			this.FindPath(transform.position, hitInfo.point);
			// Clearing the target drops any fight, so a new one is only picked up by the Idle
			// search after the walk ends.
			this.combat.TargetObject = null;
			Instantiate(movePointEffectPrefab, hitInfo.point, movePointEffectPrefab.transform.rotation);
			// The switch to Moving runs about one frame later through TouchSetMoving, which
			// rechecks the state because a skill, stun or death may have come in between.
			Invoke("TouchSetMoving", Time.deltaTime);
		}
	}

	private void TouchSetMoving()
	{
		if (this.State == CharacterState.Dead || this.State == CharacterState.Uncontrol 
			|| this.State == CharacterState.Relive || this.State == CharacterState.UseSkill)
		{
			return;
		}
		this.State = CharacterState.Moving;
	}

	void Update()
	{
		// 所有技能的更新
		foreach (var s in SkillsArray)
		{
			s.ProcessUpdate();
		}

		// 更新状态
		switch (this.State)
		{
			case CharacterState.Idle:
				// On success FindTargetObject has already stored the target; the path is cleared
				// so FightMoving plans a fresh one toward the enemy.
				if (this.FindTargetObject())
				{
					this.State = CharacterState.FightMoving;
					this.Path.Clear();
				}
				break;
			case CharacterState.Moving:
				if (Path.Count > 0)
				{
					this.UpdateMove();
				}
				else
				{
					this.State = CharacterState.Idle;
				}
				break;
			case CharacterState.Fighting:
				// 首先判断是否有攻击目标
				// 然后判断攻击目标是否已经死亡
				// 最后判断是否正在攻击，即攻击动作是否完成
				// 否则就进行一次攻击
				if (this.combat.TargetIsDead() || this.TargetEnemyIsChange())
				{
					this.State = CharacterState.Idle;
				}
				else
				{
					if (this.combat.CheckCanAttack())
					{
						// The attack timer restarts here, but damage is dealt later, when the
						// attack animation completes.
						this.combat.CurrAttackDeltaTime = 0;
						this.Attack();
					}
					// 是否还在攻击范围之内，不在则跑过去
					if (!this.combat.IsInAttackRange())
					{
						this.State = CharacterState.FightMoving;
						this.Path.Clear();
					}
				}
				break;
			case CharacterState.FightMoving:
				// 首先判断攻击目标是否已经死亡
				if (this.combat.TargetIsDead())
				{
					this.State = CharacterState.Idle;
				}
				else
				{
					Combat target = this.combat.TargetObject.GetComponent("Combat") as Combat;
					if (target == null)
					{
						// Returning ends this Update call for the frame; the branch is entered
						// again next frame.
						return;
					}
					
					EnemyControl enemyControl = this.combat.TargetObject.GetComponent<EnemyControl>();
					// 判断是对空攻击还是对地攻击
					if (enemyControl.attackType == AttackType.Ground)
					{
						// 对地攻击时
						// 如果在攻击范围之内，则开始攻击
						// 否则继续奔跑
						if (this.combat.CheckCanAttack())
						{
							this.State = CharacterState.Fighting;

							// 设置翻转
							if (this.combat.TargetObject.transform.position.x < this.transform.position.x)
							{
								this.spine.skeleton.FlipX = true;
							}
							else
							{
								this.spine.skeleton.FlipX = false;
							}
						}
						else
						{
							// 继续奔跑过去
							if (Path.Count == 0)
							{
								this.FindPath(transform.position, this.combat.TargetObject.transform.position);
							}
							this.UpdateMove();
						}
					}
					else
					{
						// 对空攻击时
						// 计算出怪物身前的位置，设置为目的地
						// 判断路径是否存在
						// 是否在战场前的位置
						// 否则继续移动并通知怪物
						BoxCollider box = GetComponent<BoxCollider>();
						// The meeting point is asked of the target, offset by half this hero's box
						// width.
						Vector3 fightTowards = target.GetFightTowardsPosition(box.size.x / 2f);

						// 到达了战斗前的位置上
						if (MyUtility.Distance2D(fightTowards, transform.position) < 0.01f)
						{
							this.State = CharacterState.Fighting;
							// 设置翻转
							Spine.Unity.SkeletonAnimation targetSkeleton = this.combat.TargetObject.GetComponent<Spine.Unity.SkeletonAnimation>();
							if (targetSkeleton.skeleton.FlipX)
							{
								this.spine.skeleton.FlipX = false;
							}
							else
							{
								this.spine.skeleton.FlipX = true;
							}
						}
						else
						{
							// 没有路径就继续寻找路径
							if (Path.Count == 0)
							{
								this.FindPath(transform.position, fightTowards);
							}
							// 继续奔跑
							this.UpdateMove();

							// 通知敌人
							if (enemyControl.State != CharacterState.FightReady)
							{
								enemyControl.MakeEnemyReadyFight(gameObject);
							}
						}
					}
				}
				break;
			case CharacterState.Dead:
				// 死亡倒数计时
				this.deadTimeCounter += Time.deltaTime;
				// For example with reliveTime 10, ten seconds after death health is refilled, the
				// blood bar shown, Relive entered and the revive effect spawned.
				if (this.deadTimeCounter >= this.reliveTime)
				{
					this.deadTimeCounter = 0;
					this.combat.Health = this.combat.OrigiHealth;
					this.combat.SetBloodBarVisible(true);
					this.State = CharacterState.Relive;
					Instantiate(reliveEffectPrefab, this.transform.position, Quaternion.identity);
				}
				break;
			case CharacterState.Relive:
				this.reliveTimeCounter += Time.deltaTime;
				if (this.reliveTimeCounter >= this.reliveLastedTime)
				{
					this.reliveTimeCounter = 0;
					this.State = CharacterState.Idle;
				}
				break;
			case CharacterState.DirectlyGotoTarget:
				if (this.combat.TargetIsDead())
				{
					this.State = CharacterState.Idle;
				}
				else
				{
					Combat target = this.combat.TargetObject.GetComponent("Combat") as Combat;
					if (target == null)
					{
						return;
					}
					
					// 跟目标的距离如果小于了战斗距离
					if (Vector3.Distance(target.transform.position, this.transform.position) <= this.combat.AlertDistance)
					{
						// 换为战斗移动
						EnemyControl enemyControl = this.combat.TargetObject.GetComponent<EnemyControl>();
						if (enemyControl.State != CharacterState.FightReady)
						{
							enemyControl.MakeEnemyReadyFight(gameObject);
						}
						this.State = CharacterState.FightMoving;
						this.Path.Clear();
					}
					else
					{
						// 没有路径就寻找路径
						if (this.Path.Count == 0)
						{
							this.FindPath(this.transform.position, this.combat.TargetObject.transform.position);
						}
						this.UpdateMove();
					}
				}
				break;
		}
	}

	private IEnumerator DirectlyGoCheckPath()
	{
		// Runs for the object's lifetime; every 0.5 s it replans the path toward a directly chosen
		// target, so a moving target is tracked even while the old path still has points.
		while (true)
		{
			yield return new WaitForSeconds(0.5f);

			if (this.State == CharacterState.DirectlyGotoTarget)
			{
				if (this.combat.TargetIsDead())
				{
					this.State = CharacterState.Idle;
				}
				else
				{
					this.FindPath(this.transform.position, this.combat.TargetObject.transform.position);
				}
			}
		}
	}

	private bool TargetEnemyIsChange()
	{
		// True only when the target has an EnemyControl that is in the Change state.
		EnemyControl enemyControl = this.combat.TargetObject.GetComponent<EnemyControl>();
		if (enemyControl != null && enemyControl.State == CharacterState.Change)
		{
			return true;
		}
		return false;
	}
	
	/// <summary>
	/// 是否发现敌人
	/// </summary>
	/// <returns></returns>
	private bool FindTargetObject()
	{
		// 检测所有能战斗的对象
		int layerMask = 512;
		// The sphere of radius AlertDistance is swept along forward with no limit on distance; the
		// first hit that passes the check wins, which need not be the nearest.
		RaycastHit[] hits = Physics.SphereCastAll(transform.position, this.combat.AlertDistance, 
			Vector3.forward, float.PositiveInfinity, layerMask);
		if (hits.Length == 0)
		{
			return false;
		}
		// 遍历每一个碰撞到的对象，寻找敌人
		foreach (var h in hits)
		{
			GameObject enemy = h.collider.gameObject;
		
			// 检测是否是敌人，并且活着
			EnemyControl enemyControl = enemy.GetComponent<EnemyControl>();
			// An enemy qualifies when it has EnemyControl, shares a type flag with attackType and
			// has health above 0.
			if (enemyControl != null && ((int) enemyControl.characterType & (int) attackType) > 0 && enemy.GetComponent<Combat>().Health > 0)
			{
				this.combat.TargetObject = enemy;
				return true;
			}
		}
		return false;
	}

	public void UseSkill(int index)
	{
		if (this.State == CharacterState.Dead || this.State == CharacterState.Uncontrol || this.State == CharacterState.Relive)
		{
			return;
		}
		Skill sk = SkillsArray[index];
		// The state changes only when the skill reports it could be used; AfterUseSkill ends the
		// cast.
		if (sk.DirectlyUse())
		{
			this.State = CharacterState.UseSkill;
		}
	}

	public void AfterUseSkill()
	{
		// Only a hero still in UseSkill moves to Fighting; the Fighting branch of Update then
		// checks the target.
		if (this.State != CharacterState.UseSkill)
		{
			return;
		}
		this.State = CharacterState.Fighting;
	}

	public void DirectlySetTarget(GameObject tar)
	{
		if (this.State == CharacterState.Dead || this.State == CharacterState.Uncontrol || this.State == CharacterState.Relive)
		{
			return;
		}
		EnemyControl enemyControl = tar.GetComponent<EnemyControl>();
		// Same filter as FindTargetObject; a valid target starts DirectlyGotoTarget, which walks
		// toward it until AlertDistance.
		if (enemyControl != null && ((int) enemyControl.characterType & (int) attackType) > 0 && tar.GetComponent<Combat>().Health > 0)
		{
			this.combat.TargetObject = tar;
			this.State = CharacterState.DirectlyGotoTarget;
		}
	}

	/// <summary>
	/// 移动相关，只在此方法中改变目标位置
	/// </summary>
	private void UpdateMove()
	{
		if (Path.Count > 0)
		{
			// Each frame moves at most moveSpeed × deltaTime toward the first waypoint, for
			// example 2 × 0.0167 ≈ 0.033 units at 60 fps.
			transform.position = Vector3.MoveTowards(transform.position, Path[0], Time.deltaTime * this.moveSpeed);
			//寻路点在角色右方时，翻转图片
			if (Path[0].x > transform.position.x)
			{
				this.spine.skeleton.FlipX = false;
			}
			else
			{
				this.spine.skeleton.FlipX = true;
			}			
			// Waypoints closer than 0.1 are dropped, so the next frame heads for the following
			// one.
			if (Vector3.Distance(transform.position, Path[0]) < 0.1f)
			{
				Path.RemoveAt(0);
			}
		}
	}

	private void SpineAniCompleteCallBack(Spine.TrackEntry entry)
	{
		// Damage comes when the attack animation completes, under the configured name or the
		// default "attack", and only while still Fighting, so a fight cut short by a stun or a
		// move deals none.
		if (entry.Animation.Name == this.attackAniName || entry.Animation.Name == "attack")
		{
			if (this.State == CharacterState.Fighting)
			{
				this.combat.Hit(this.combat.AttackMin, this.combat.AttackMax, this.combat.DamagesType, null);
				this.PlayNormalAttackSound();
			}
		}
	}

	/// <summary>
	/// 对攻击对象进行一次攻击
	/// 包括翻转
	/// 包括播放攻击动画
	/// 还有技能也会进行一次更新
	/// </summary>
	protected virtual void Attack()
	{
		// 设置翻转
		if (this.combat.TargetObject.transform.position.x < this.transform.position.x)
		{
			this.spine.skeleton.FlipX = true;
		}
		else
		{
			this.spine.skeleton.FlipX = false;
		}
		// 使用所有的攻击处理是否成功，成功了就不播放动画
		foreach (var s in SkillsArray)
		{
			// Skills are asked in index order; the first that returns true replaces the normal
			// attack, and later skills are not asked.
			if (s.ProcessAttack())
			{
				return;
			}
		}
		// 播放攻击动画
		this.PlayAttackAni();
	}

	protected void PlayAttackAni()
	{
		try
		{
			if (!string.IsNullOrEmpty(attackAniName))
			{
				// Track 0 is used with no loop, and the fallback name matches the one checked in
				// SpineAniCompleteCallBack.
				this.spine.AnimationState.SetAnimation(0, attackAniName, false);
			}
			else
			{
				this.spine.AnimationState.SetAnimation(0, "attack", false);
			}
		}
		catch (System.Exception error)
		{
			Debug.Log(error.Message);
		}
	}

	public void DotDamage(DebuffDot debuff)
	{
		// Damage over time is applied as physical damage from the debuff's caster.
		combat.BeHitted(debuff.caster, debuff.damage, DamageType.Physics, null);
	}

	public void Trap()
	{
		if (State == CharacterState.Dead)
		{
			return;
		}
		// Trap raises controlCounter and TrapDone lowers it, but TrapDone restores lastState
		// without checking the counter.
		controlCounter++;
		// If the hero is already Uncontrol, the setter keeps lastState, so it still holds the
		// state from before the first trap or stun.
		State = CharacterState.Uncontrol;
	}

	public void TrapDone()
	{
		if (State == CharacterState.Dead)
		{
			return;
		}
		controlCounter--;
		State = lastState;
	}

	public void Stun()
	{
		if (State == CharacterState.Dead)
		{
			return;
		}
		// Each stun raises controlCounter; the idle loop is forced on track 0 with "idle" as the
		// fallback name.
		State = CharacterState.Uncontrol;
		controlCounter++;
		if (!string.IsNullOrEmpty(idleAniName))
		{
			spine.AnimationState.SetAnimation(0, idleAniName, true);
		}
		else
		{
			spine.AnimationState.SetAnimation(0, "idle", true);
		}
	}

	public void StunDone()
	{
		if (State == CharacterState.Dead)
		{
			return;
		}
		// With nested stuns the earlier state returns only at zero: two Stun calls need two
		// StunDone calls.
		if (--controlCounter == 0)
		{
			State = lastState;
		}
	}

	// 死亡时调用
	private void DeadCb(GameObject sender, GameObject attacker)
	{
		// Effects are cleared, the sound played and the blood bar hidden before Dead starts the
		// revive countdown in Update.
		ClearAllEffect();
		this.PlayDeadSound();
		this.combat.SetBloodBarVisible(false);
		this.State = CharacterState.Dead;
	}

	public float GetRelivePercent()
	{
		if (this.State == CharacterState.Dead)
		{
			// The fraction of revive time left: 1 at death, 0.6 after 4 of 10 seconds, and 0 in
			// any other state.
			return 1f - this.deadTimeCounter / this.reliveTime;
		}
		else
		{
			return 0f;
		}
	}
	
	private void ClearAllEffect()
	{
		// Requires an EffectControl on the same object.
		GetComponent<EffectControl>().RemoveAll();
	}

	private void OnDestroy()
	{
		// Level and experience persist when the hero object is destroyed, the same as
		// SaveHeroLevelAndExp.
		PlayerPrefs.SetInt("PlayerLevel", PlayerLevel);
		PlayerPrefs.SetInt("PlayerCurrExp", PlayerCurrExp);
	}

	/// <summary>
	/// 获取技能的介绍描述
	/// </summary>
	public static string GetHeroSkillDescription(int index, int skillLevel)
	{
		if (index < 0 || index >= PlayerControl.MaxHeroSkillNum)
		{
			return string.Empty;
		}
		if (skillLevel < 0 || skillLevel > MaxHeroSkillLevel)
		{
			return string.Empty;
		}
		// Each row is one skill; column 0 holds its title and columns 1 to 3 its text per level,
		// so skillLevel 0 returns the title.
		return skillDesc[index, skillLevel];
	}

	/// <summary>
	/// 有多少技能点
	/// </summary>
	public static int GetOwnedSkillPointNum()
	{
		// One point per level plus one per five levels, in integer division: level 12 gives 12 + 2
		// = 14.
		return PlayerLevel + PlayerLevel / 5;
	}

	/// <summary>
	/// 英雄进阶一次所需要消耗的cost数值
	/// </summary>
	public static int GetOwnedCostValue()
	{
		// Level 4 gives 15 + 12 = 27.
		return 15 + PlayerLevel * 3;
	}

	/// <summary>
	/// 获取玩家当前经验百分比
	/// </summary>
	public static float GetHeroCurrExpPercent()
	{
		if (PlayerLevel == MaxHeroLevel)
		{
			return 1;
		}
		// LevelExps is cumulative, so the gap is the experience this level needs: level 2 with 120
		// experience gives 120 / (300 − 60) = 0.5.
		int levelExpGap = LevelExps[PlayerLevel] - LevelExps[PlayerLevel - 1];
		return (float)PlayerCurrExp / levelExpGap;
	}

	/// <summary>
	/// 获取玩家生命值
	/// </summary>
	public static int GetHeroHealth()
	{
		// Level 1 gives 225 and level 25 gives 825.
		return 200 + MaxHeroLevel * PlayerLevel;
	}

	/// <summary>
	/// 获取英雄最小伤害
	/// </summary>
	public static int GetHeroMinDamage()
	{
		// With GetHeroMaxDamage, level 1 gives a damage range of 11 to 19.
		return 10 + PlayerLevel;
	}

	/// <summary>
	/// 获取英雄最大伤害
	/// </summary>
	public static int GetHeroMaxDamage()
	{
		return 18 + PlayerLevel;
	}

	/// <summary>
	/// 经验增加，升级则返回升级数量
	/// </summary>
	public int AddExp(int value)
	{
		// 最高等级
		if (PlayerLevel == MaxHeroLevel)
		{
			// Experience gained at the top level or while dead is dropped and reports no level-up.
			return 0;
		}
		// 死亡了
		if (State == CharacterState.Dead)
		{
			return 0;
		}
		PlayerCurrExp += value;
		int levelUp = 0;
		// For example at level 1 with 0 experience, adding 400 gives 340 after the 60 gap (level
		// 2), then 100 after the 240 gap (level 3), and stops before the 300 gap, returning 2.
		int levelExpGap = LevelExps[PlayerLevel] - LevelExps[PlayerLevel - 1];
		// 升级
		while (PlayerLevel < MaxHeroLevel && PlayerCurrExp >= levelExpGap)
		{
			levelUp++;
			PlayerCurrExp -= levelExpGap;
			PlayerLevel++;
			// At the top level the gap is not recomputed, since LevelExps has no next entry; the
			// loop condition ends the loop.
			if (PlayerLevel < MaxHeroLevel)
			{
				levelExpGap = LevelExps[PlayerLevel] - LevelExps[PlayerLevel - 1];
			}
		}
		if (levelUp > 0)
		{
			this.PlayLevelUpEffect();
			this.PlayLevelUpSound();
			this.CheckLevelUpTips();
			// A level-up refills health to OrigiHealth.
			this.combat.Health = this.combat.OrigiHealth;
		}
		return levelUp;
	}

	private void CheckLevelUpTips()
	{
		// A PlayerPrefs flag makes the help prefab appear only on the first level-up ever.
		bool isShow = PlayerPrefs.GetInt("LevelUpHelpShow", 0) > 0 ? true : false;
		if (!isShow)
		{
			// 第一次升级，提示玩家新手帮助信息
			GameObject levelUpHelpPrefab = Resources.Load<GameObject>("Prefabs/CanvasLevelUpHelp");
			Instantiate(levelUpHelpPrefab);
			PlayerPrefs.SetInt("LevelUpHelpShow", 1);
		}
	}

	private void PlayLevelUpEffect()
	{
		GameObject levelUpEffectPrefab = Resources.Load<GameObject>("Effects/Common/guowang_attack_6");
		// The effect is a child of the hero so it follows it, and is removed after 2 seconds.
		GameObject levelUpEffect = Instantiate(levelUpEffectPrefab, this.transform.position, Quaternion.identity, this.transform);
		Destroy(levelUpEffect, 2f);
	}

	/// <summary>
	/// 保存角色的升级和经验
	/// </summary>
	public static void SaveHeroLevelAndExp()
	{
		PlayerPrefs.SetInt("PlayerLevel", PlayerLevel);
		PlayerPrefs.SetInt("PlayerCurrExp", PlayerCurrExp);
	}

	/// <summary>
	/// 获取英雄的技能等级
	/// </summary>
	public static int GetHeroSkillLevel(int index)
	{
		if (index < 0 || index >= MaxHeroSkillNum)
		{
			return 0;
		}
		// Out-of-range indexes give level 0.
		return SkillsArray[index].Level;
	}

	/// <summary>
	/// 还剩下多少技能点
	/// </summary>
	public static int GetHeroLeftSkillPoint()
	{
		int ownedPoint = GetOwnedSkillPointNum();
		int usedPoint = 0;
		// 使用了多少
		for (int i = 0; i < MaxHeroSkillNum; ++i)
		{
			// Reaching level n costs 1 + … + n points, so levels 3, 1, 0, 0, 2 use 6 + 1 + 0 + 0 +
			// 3 = 10.
			int level = SkillsArray[i].Level;
			for (int j = 1; j <= level; ++j)
			{
				usedPoint += j;
			}
		}
		// The result is clamped at 0 when spent points exceed owned ones.
		return ownedPoint - usedPoint >= 0 ? ownedPoint - usedPoint : 0;
	}

	/// <summary>
	/// 增加技能等级，如果无法增加则返回false
	/// </summary>
	public static bool AddSkillLevel(int index)
	{
		if (index < 0 || index >= MaxHeroSkillNum)
		{
			return false;
		}
		int leftPoint = GetHeroLeftSkillPoint();
		// 技能点大于指定等级的技能点才可增加技能点
		if (SkillsArray[index].Level < MaxHeroSkillLevel 
			&& leftPoint >= GetSkillLevelUpPoint(index))
		{
			SkillsArray[index].Level++;
			return true;
		}
		return false;
	}

	/// <summary>
	/// 将要增加的技能等级点数
	/// </summary>
	public static int GetSkillLevelUpPoint(int index)
	{
		if (index < 0 || index >= MaxHeroSkillNum)
		{
			return 0;
		}
		// The next level costs one point more than the current level.
		return SkillsArray[index].Level + 1;
	}
	
	/// <summary>
	/// 获取护甲值类型
	/// </summary>
	public static ArmorValueType GetHeroArmo()
	{
		// Armor depends on the skill at index 4, so Start must run after its level is known.
		switch (SkillsArray[4].Level)
		{
			case 0:
				return ArmorValueType.None;
			case 1:
				return ArmorValueType.Low;
			case 2:
				return ArmorValueType.Medium;
			case 3:
				return ArmorValueType.Hight;
			default:
				return ArmorValueType.None;
		}
	}

	/// <summary>
	/// 获取护甲值字符串
	/// </summary>
	public static string GetHeroArmoString()
	{
		// Maps the armor enum to display text.
		switch (GetHeroArmo())
		{
			case ArmorValueType.None:
				return "None";
			case ArmorValueType.Low:
				return "Low";
			case ArmorValueType.Medium:
				return "Medium";
			case ArmorValueType.Hight:
				return "High";
			default:
				return "None";
		}
	}
	
	/// <summary>
	/// 重置英雄技能等级
	/// </summary>
	public static void ResetHeroSkill()
	{
		for (var i = 0; i < MaxHeroSkillNum; ++i)
		{
			// The Level setter saves each 0 to PlayerPrefs.
			SkillsArray[i].Level = 0;
		}
	}

}
