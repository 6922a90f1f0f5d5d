/*
 * Provides the skill base class and two passive skills. Each skill's level lives in PlayerPrefs
 * under its keyName, and PlayerControl calls its hooks: Start once from its own Start,
 * ProcessUpdate every frame, ProcessAttack from Attack and DirectlyUse from UseSkill. Skill0 heals
 * the hero in five ticks once health drops to a tenth or less, with a 180-second cooldown. Skill1
 * sometimes replaces a normal attack with its own animation on track 1 and deals boosted damage
 * when that animation completes.
 */
using UnityEngine;

/// <summary>
/// 最基础的技能类
/// </summary>
public class Skill : Object
{
	protected string skillName;
	protected string keyName;
	protected PlayerControl player;
	/// <summary>
	/// -1 means the level has not yet been read from PlayerPrefs.
	/// </summary>
	protected int level = -1;

	// 技能名称
	public string Name
	{
		// Reads and writes the name of the UnityEngine.Object base.
		get { return base.name; }
		set { base.name = value; }
	}

	/// <summary>
	/// 技能等级
	/// </summary>
	public int Level
	{
		get
		{
			if (this.level == -1)
			{
				// Subclass constructors set keyName, so the first read finds the right key; a
				// missing key gives level 0.
				this.level = PlayerPrefs.GetInt(keyName, 0);
			}
			return level;
		}
		set
		{
			// Values outside 0 to 3 become 0, and every assignment is saved at once.
			this.level = value;
			if (this.level > PlayerControl.MaxHeroSkillLevel || this.level < 0)
			{
				this.level = 0;
			}
			PlayerPrefs.SetInt(keyName, this.level);
		}
	}

	/// <summary>
	/// 可以获取PlayerControl的start函数调用
	/// </summary>
	public virtual void Start(PlayerControl con)
	{
		this.player = con;
	}

	/// <summary>
	/// 战斗中的update函数，在PlayerControl的Update()中每帧调用
	/// </summary>
	public virtual bool ProcessUpdate()
	{
		return false;
	}

	/// <summary>
	/// 开始一次攻击，在PlayerControl中的Attack()中调用
	/// 如果有特效，则返回true，没有则返回false
	/// </summary>
	public virtual bool ProcessAttack()
	{
		return false;
	}

	/// <summary>
	/// 获取技能的冷却百分比
	/// </summary>
	public virtual float GetCoolDownPercent()
	{
		return 0f;
	}
	
	/// <summary>
	/// 是否可以直接使用，在主动技能中使用
	/// </summary>
	public virtual bool DirectlyUse()
	{
		return false;
	}
}

/// <summary>
/// 自动触发的治疗技能
/// </summary>
public class Skill0 : Skill
{
	private float coolDownTime;
	private bool isHealthState;
	private float healTickTimer;
	private int haveHealthTimes;
	private GameObject effObj;
	
	// 治疗时间
	private const float time = 1.5f;
	// 冷却时间
	private const float coolDown = 180f;
	// 生命线
	private const float triggerLine = 0.1f;
	// 治疗百分比
	private float[] percents = { 0.4f, 0.6f, 0.8f };
	// 治疗频率
	private const int healthTimes = 5;

	public Skill0()
	{
		this.keyName = "SkillLevel0";
		// Starting at the full cooldown lets the heal trigger the first time health is low.
		this.coolDownTime = coolDown;
	}

	public override bool ProcessUpdate()
	{
		// 没有技能
		if (Level <= 0)
		{
			return false;
		}
		// 冷却时间
		if (this.coolDownTime < coolDown)
		{
			// The cooldown counts from the moment of triggering, including the 1.5 seconds of
			// healing.
			this.coolDownTime += Time.deltaTime;
		}
		// 治疗中，持续治疗
		if (this.isHealthState)
		{
			// 死了就取消治疗
			if (this.player.State == CharacterState.Dead)
			{
				// Death cancels a running heal and removes its effect early.
				this.haveHealthTimes = 0;
				this.isHealthState = false;
				if (this.effObj != null)
				{
					Destroy(this.effObj);
				}
				return false;
			}
			this.healTickTimer += Time.deltaTime;
			// 没治疗到底
			if (this.healTickTimer >= time / healthTimes && this.haveHealthTimes < healthTimes)
			{
				this.healTickTimer = 0;
				// Each tick adds a fifth of the level's share, truncated: with OrigiHealth 225 at
				// level 2, 225 × 0.6 / 5 = 27, every 0.3 s, 135 in total.
				this.player.PlayerCombat.Health = 
					this.player.PlayerCombat.Health + 
					(int)(this.player.PlayerCombat.OrigiHealth * this.percents[Level - 1] / healthTimes) ;
				++this.haveHealthTimes;
			}
			// 治疗完毕
			else if (healthTimes == this.haveHealthTimes)
			{
				this.haveHealthTimes = 0;
				this.isHealthState = false;
			}
		}
		else
		{
			// 生命低于一定值了，发动治疗
			if (((float)this.player.PlayerCombat.Health / this.player.PlayerCombat.OrigiHealth) <= triggerLine 
			    && this.coolDownTime >= coolDown)
			{
				this.coolDownTime = 0;
				this.isHealthState = true;
				this.PlayEffect();
			}
		}
		return false;
	}

	private void PlayEffect()
	{
		GameObject prefab = Resources.Load<GameObject>("Effects/Common/guowang_attack_5");
		this.effObj = Instantiate(prefab, this.player.transform.position,
			Quaternion.identity, this.player.transform);
		this.player.PlaySkillSound(0);
		// The effect follows the player and is removed 0.1 s after the heal time.
		Destroy(this.effObj, Skill0.time + 0.1f);
	}
}

/// <summary>
/// 自动触发的暴击特效
/// </summary>
public class Skill1 : Skill
{
	/// <summary>
	/// Bonus damage for levels 1 to 3.
	/// </summary>
	private int[] damages = {150, 300, 450};
	private float chance = 0.2f;
	
	public Skill1()
	{
		this.keyName = "SkillLevel1";
	}
	
	public override void Start(PlayerControl con)
	{
		base.Start(con);
		// 注册spine完成时间
		con.Skeleton.AnimationState.Complete += SpineAniCompleteCallBack;
	}
	
	public override bool ProcessAttack()
	{
		// 没有技能
		if (this.Level <= 0)
		{
			return false;
		}
		// 攻击
		if (Random.value <= this.chance)
		{
			this.player.Skeleton.AnimationState.SetAnimation(1, "attack_2", false);
			this.PlayEffect();
			return true;
		}
		return false;
	}
	
	private void SpineAniCompleteCallBack(Spine.TrackEntry entry)
	{
		if (this.Level <= 0)
		{
			return;
		}
		// 判断是否是暴击的攻击动作完成了
		if (entry.Animation.Name == "attack_2")
		{
			// 现在还要继续进行造成伤害
			this.player.PlayerCombat.Hit(this.player.PlayerCombat.AttackMin + this.damages[Level - 1], 
				this.player.PlayerCombat.AttackMax + this.damages[Level - 1], 
				this.player.PlayerCombat.DamagesType, null);
			this.player.Skeleton.AnimationState.ClearTrack(1);
		}
	}

	private void PlayEffect()
	{
		// The effect prefab depends on which way the hero faces, and is removed after 2 seconds.
		if (this.player.Skeleton.Skeleton.FlipX)
		{
			GameObject prefab = Resources.Load<GameObject>("Effects/Common/js/guowang_attack_2_L");
			GameObject effect = Instantiate(prefab, this.player.transform.position, Quaternion.identity);
			Destroy(effect, 2f);
		}
		else
		{
			GameObject prefab = Resources.Load<GameObject>("Effects/Common/guowang_attack_2");
			GameObject effect = Instantiate(prefab, this.player.transform.position, Quaternion.identity);
			Destroy(effect, 2f);
		}
		this.player.PlaySkillSound(1);
	}
}
