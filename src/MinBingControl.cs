/*
 * Drives a player soldier as a per-frame state machine: Update runs the UpdateSelf hook, then acts
 * on State, and the State setter starts the matching Spine animation. An idle soldier scans for
 * enemies, walks into reach or to a slot beside the enemy, and then fights. Damage is dealt only
 * when an attack animation completes, through the Complete handler subscribed in Start. Losing or
 * leaving the target sends the soldier along a path back to its rally point, and the Combat death
 * callback switches it to Dead. Subclasses hook in through UpdateSelf, Attack and Start.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using Spine;
using Spine.Unity;


//士兵单位基类
[RequireComponent(typeof(Combat))]
public class MinBingControl : Pathfinding2D, IPointerClickHandler
{
	protected SkeletonAnimation spine;
	[SerializeField]
	private CharacterState state;

	protected Combat combat;

	[Tooltip("移动速度")]
	public float moveSpeed;
	[Tooltip("待机动画名称（空置则使用默认名称）")]
	public string idleAniName;
	[Tooltip("移动动画名称（空置则使用默认名称）")]
	public string MoveAniName;
	[Tooltip("攻击动画名称（空置则使用默认名称）")]
	public string attackAniName;
	[Tooltip("死亡动画名称（空置则使用默认名称）")]
	public string DieAniName;
	[Tooltip("角色类型")]
	public CharacterType characterType = CharacterType.Ground;
	[Tooltip("攻击是对地还是对空")]
	public AttackType attackType = AttackType.Ground;

	public AudioClip normalAttackClip;



	private FightScene fightScene;
	private AudioSource audioSource;
	/// <summary>
	/// Centre of the leash area; CheckRange measures the current position from here.
	/// </summary>
	private Vector3 moveOri;
	/// <summary>
	/// Leash radius; the soldier turns back once it is more than MoveRange + 3 units from MoveOri.
	/// </summary>
	private float moveRange;
	private Vector3 concentratedPosition;//集结点

	public Vector3 MoveOri
	{
		get { return moveOri; }
		set { moveOri = value; }
	}

	public float MoveRange
	{
		get { return moveRange; }
		set { moveRange = value; }
	}

	public Vector3 ConcentratedPosition
	{
		get { return concentratedPosition; }
	}

	public CharacterState State
	{
		get
		{
			return state;
		}
		protected set
		{
			// Fighting plays nothing here because Attack starts the attack animation each time an
			// attack is allowed; Idle clears all tracks rather than playing idleAniName.
			state = value;
			switch (state)
			{
				case CharacterState.Idle:
					spine.AnimationState.ClearTracks();
					break;
				case CharacterState.Moving:
					if (!string.IsNullOrEmpty(MoveAniName))
					{
						spine.AnimationState.SetAnimation(0, MoveAniName, true);
					}
					else
					{
						spine.AnimationState.SetAnimation(0, "move", true);
					}
					break;
				case CharacterState.Dead:
					if (!string.IsNullOrEmpty(DieAniName))
					{
						spine.AnimationState.SetAnimation(0, DieAniName, false);
					}
					else
					{
						spine.AnimationState.SetAnimation(0, "die", false);
					}
					break;
				case CharacterState.Fighting:
					break;
				case CharacterState.FightMoving:
					if (!string.IsNullOrEmpty(MoveAniName))
					{
						spine.AnimationState.SetAnimation(0, MoveAniName, true);
					}
					else
					{
						spine.AnimationState.SetAnimation(0, "move", true);
					}
					break;
				default:
					break;
			}
		}
	}

	void Awake()
	{
		// Combat is guaranteed by RequireComponent, and the dead callback registered here is what
		// moves the soldier into Dead.
		spine = GetComponent("SkeletonAnimation") as SkeletonAnimation;
		combat = GetComponent("Combat") as Combat;
		combat.AddDeadCallBack(DeadCb);
		audioSource = GetComponent<AudioSource>();
		fightScene = Camera.main.GetComponent<FightScene>();
	}

	protected virtual void Start()
	{
		// Damage depends on this subscription: the hit lands when an attack animation finishes,
		// not when Attack is called.
		spine.AnimationState.Complete += new Spine.AnimationState.TrackEntryDelegate(SpineAniCompleteCallBack);
	}

	void Update()
	{
		// Runs before the state switch, so subclass timers and skills see the state left by the
		// previous frame.
		UpdateSelf();
		switch (State)
		{
			case CharacterState.Idle:
				if (FindTargetObject())
				{
					State = CharacterState.FightMoving;
					// Dropping the old path makes FightMoving plan a fresh one toward the new
					// target.
					Path.Clear();
				}
				UpdateIdleAni();
				break;
			case CharacterState.Moving:
				if (Path.Count > 0)
				{
					UpdateMove();
				}
				else
				{
					State = CharacterState.Idle;
				}
				break;
			case CharacterState.Fighting:

				if (combat.TargetIsDead() || TargetEnemyIsChange())
				{
					// A dead target, or one in the Change state, ends the fight and sends the
					// soldier back to its rally point.
					FindPath(transform.position, ConcentratedPosition);
					State = CharacterState.Moving;
				}
				else
				{
					//攻击逻辑
					if (combat.CheckCanAttack())
					{
						//攻击时间重置
						combat.CurrAttackDeltaTime = 0;
						Attack();
					}

					//超出攻击范围
					if (!combat.IsInAttackRange())
					{
						State = CharacterState.FightMoving;
						Path.Clear();
					}
				}
				break;
			case CharacterState.FightMoving:
				// The leash check comes first: past the range it reroutes home, clears the target
				// and skips the rest of this frame.
				if (CheckRange())
				{
					return;
				}
				if (combat.TargetIsDead())
				{
					State = CharacterState.Idle;
				}
				else
				{
					if (combat.TargetObject.GetComponent("Combat") as Combat == null)
					{
						return;
					}
					Combat enemyCombat = combat.TargetObject.GetComponent("Combat") as Combat;
					EnemyControl control = combat.TargetObject.GetComponent<EnemyControl>();
					// An enemy whose attack type is Ground is fought from wherever the soldier
					// comes within reach; any other enemy is approached to a slot position that
					// the enemy provides.
					if (control.attackType == AttackType.Ground)
					{
						// CheckCanAttack decides here whether to start fighting; until then the
						// soldier keeps walking, planning a path only when none is left.
						if (combat.CheckCanAttack())
						{
							State = CharacterState.Fighting;
							//目标对哨兵士兵战斗时的朝向调整
							if (combat.TargetObject.transform.position.x < transform.position.x)
							{
								spine.skeleton.FlipX = true;
							}
							else
							{
								spine.skeleton.FlipX = false;
							}
						}
						else
						{
							if (Path.Count == 0)
							{
								FindPath(transform.position, combat.TargetObject.transform.position);
							}
							UpdateMove();
						}
					}
					else
					{
						BoxCollider collider = GetComponent<BoxCollider>();
						// Half this soldier's collider width is passed so the slot sits beside the
						// enemy rather than overlapping it.
						Vector3 targetPosition = enemyCombat.GetFightTowardsPosition(collider.size.x / 2);
						// 0.01 is the arrival tolerance; on arrival the soldier faces opposite to
						// the enemy's facing, so the two look at each other.
						if (MyUtility.Distance2D(targetPosition, transform.position) < 0.01f)
						{
							State = CharacterState.Fighting;
							SkeletonAnimation enemySkeleAni = combat.TargetObject.GetComponent<SkeletonAnimation>();
							if (enemySkeleAni.skeleton.FlipX)
							{
								spine.skeleton.FlipX = false;
							}
							else
							{
								spine.skeleton.FlipX = true;
							}
						}
						else
						{
							if (Path.Count == 0)
							{
								FindPath(transform.position, targetPosition);
							}
							UpdateMove();
							//敌人进入攻击顺序
							if (control.State != CharacterState.FightReady)
							{
								control.MakeEnemyReadyFight(gameObject);
							}
						}
					}
				}
				break;
			case CharacterState.Dead:
				// The 1.5 s delay leaves time for the death animation started by the State setter.
				Destroy(gameObject, 1.5f);
				break;
			default:
				break;
		}
	}

	/// <summary>
	/// A target without EnemyControl never counts as changed.
	/// </summary>
	private bool TargetEnemyIsChange()
	{
		EnemyControl enemyControl = combat.TargetObject.GetComponent<EnemyControl>();
		if (enemyControl != null)
		{
			if (enemyControl.State == CharacterState.Change)
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// With dirSet true the rally point is appended to the current path, so the soldier goes
	/// straight to it after any remaining waypoints; with false a new path is planned from the
	/// current position.
	/// </summary>
	public void SetConstratedPoint(Vector3 newPoint, bool dirSet)
	{
		concentratedPosition = newPoint;
		SetGoBack(dirSet);
	}

	private void SetGoBack(bool dirSet)
	{
		if (dirSet)
		{
			Path.Add(ConcentratedPosition);
		}
		else
		{
			FindPath(transform.position, ConcentratedPosition);
		}
		State = CharacterState.Moving;
		combat.TargetObject = null;
	}

	private bool CheckRange()
	{
		// Example: with MoveRange 5 the soldier turns back once it is more than 8 units from
		// MoveOri, measured with Distance2D.
		if (MyUtility.Distance2D(transform.position, MoveOri) > MoveRange + 3f)
		{
			SetGoBack(false);
			return true;
		}
		return false;
	}

	bool FindTargetObject()
	{
		// Only colliders on layer 9 are considered.
		int layerMask = 1 << 9;
		RaycastHit[] hits = Physics.SphereCastAll(transform.position, combat.AlertDistance, Vector3.forward, Mathf.Infinity, layerMask);

		if (hits.Length == 0)
		{
			return false;
		}
		else
		{
			int targetIndex = -1;
			// The first qualifying hit in the returned order is taken, not the nearest one.
			for (int i = 0; i < hits.Length; i++)
			{
				GameObject go = hits[i].collider.gameObject;
				EnemyControl control = go.GetComponent<EnemyControl>();
				if (control != null)
				{
					// characterType and attackType are compared as bit flags: the enemy qualifies
					// when the two share at least one bit.
					if (((int) control.characterType & (int) attackType) > 0)
					{
						//非死人状态
						if (go.GetComponent<Combat>().Health > 0)
						{
							targetIndex = i;
							break;
						}
					}
				}
			}
			if (targetIndex == -1)
			{
				return false;
			}
			combat.TargetObject = hits[targetIndex].collider.gameObject;
			return true;
		}
	}

	private void UpdateIdleAni()
	{
		// At 60 frames per second this chance gives about 0.3 flips per second, so the idle
		// soldier turns around every few seconds on average.
		if (Random.value < 0.005f)
		{
			if (spine.skeleton.FlipX)
			{
				spine.skeleton.FlipX = false;
			}
			else
			{
				spine.skeleton.FlipX = true;
			}
		}
	}

	protected virtual void UpdateSelf()
	{

	}

	public virtual void Attack()
	{
		PlayAttackAni();
	}

	private void SpineAniCompleteCallBack(TrackEntry entry)
	{
		// Accepts either the configured name or the default, matching the names PlayAttackAni can
		// play.
		if (entry.Animation.Name == attackAniName || entry.Animation.Name == "attack")
		{
			combat.Hit(combat.AttackMin, combat.AttackMax, combat.DamagesType, null);
			//攻击声音
			PlayNormalAttackSound();
		}
	}

	#region 声音

	/// <summary>
	/// 播放攻击声音
	/// </summary>
	protected void PlayNormalAttackSound()
	{
		MusicAndSound.Instance().PlaySound(audioSource, normalAttackClip);
	}

	#endregion

	/// <summary>
	/// 播放攻击动画
	/// </summary>
	protected void PlayAttackAni()
	{
		try
		{
			if (!string.IsNullOrEmpty(attackAniName))
				spine.AnimationState.SetAnimation(0, attackAniName, false);
			else
				spine.AnimationState.SetAnimation(0, "attack", false);
		}
		catch (System.Exception e)
		{
			// Any exception from SetAnimation is logged instead of propagating, so Update keeps
			// running.
			Debug.Log(e.Message);
		}
	}

	public void OnPointerClick(PointerEventData eventData)
	{
		// Instantiated objects carry the "(Clone)" suffix, which is removed so the scene receives
		// the base object name.
		fightScene.FightClickMinBing(name.Replace("(Clone)", string.Empty));
	}

	private void UpdateMove()
	{
		if (Path.Count > 0)
		{
			if (Path[0].x > transform.position.x)
			{
				spine.skeleton.FlipX = false;
			}
			else
			{
				spine.skeleton.FlipX = true;
			}
			// Each frame moves at most moveSpeed × deltaTime: with moveSpeed 2 at 0.02 s per frame
			// that is 0.04 units.
			transform.position = Vector3.MoveTowards(transform.position, Path[0], Time.deltaTime * moveSpeed);
			// A waypoint counts as reached within 0.1 units and is then removed, so the next frame
			// heads for the following one.
			if (Vector3.Distance(transform.position, Path[0]) < 0.1f)
			{
				Path.RemoveAt(0);
			}
		}
	}

	void DeadCb(GameObject sender, GameObject attacker)
	{
		State = CharacterState.Dead;
	}

}
