/*
 * Attack either plays the "MT_b_5_chufa" animation (chance specialAttackRate) or fires a base
 * bullet. The death ray itself is created later in CompleteCb, when that animation finishes,
 * against whatever the target is at that moment. Separately, with chance changeRate, one other
 * valid enemy within attackDistance of the turret's box-collider center receives a zero-damage
 * base bullet. That bullet carries a BuffDebuff26 built with 3.
 */
using UnityEngine;
using System.Collections.Generic;
using Spine;

public class TurretControl26 : TurretControl
{
	[Header("自有属性:")]
	[Tooltip("死亡射线预设")]
	public GameObject specialBullet;
	[Tooltip("死亡射线命中效果预设")]
	public GameObject specialBulletHitEffect;
	[Tooltip("施放死亡射线的几率")]
	[Range(0, 1)]
	public float specialAttackRate = 0.3f;
	[Tooltip("死亡射线的伤害")]
	public int specialAttackDamage = 1000;
	[Tooltip("施放变形巫术的几率")]
	[Range(0, 1)]
	public float changeRate = 0.15f;

	void Start()
	{
		InitSpine();

		// This subscription is the only path that creates the death ray; without it the special
		// branch only plays an animation.
		spine.AnimationState.Complete += new Spine.AnimationState.TrackEntryDelegate(this.CompleteCb);
	}

	protected override void Attack()
	{
		if (Random.value <= specialAttackRate)
		{
			// Non-looping on track 0, so Complete fires once when it ends.
			spine.AnimationState.SetAnimation(0, "MT_b_5_chufa", false);
		}
		else
		{
			OccurBaseBullet();
		}

		if (Random.value <= changeRate)
		{
			//查找攻击范围内的敌人
			int mask = 1 << 9;
			// Requires a BoxCollider on this turret; bounds.center is in world space, so the sweep
			// starts at the collider's center rather than the pivot.
			BoxCollider box = this.GetComponent<BoxCollider>();
			Vector3 boxCenter = box.bounds.center;
			RaycastHit[] hits = Physics.SphereCastAll(boxCenter, attackDistance, Vector3.forward, Mathf.Infinity, mask);    

			foreach (RaycastHit hit in hits)
			{
				GameObject hitObj = hit.collider.gameObject;
				//不会对自身原目标进行攻击
				if (hitObj == targetObject)
				{
					continue;
				}
				//不符合类型的敌人
				if (!CheckAttackType(hitObj))
				{
					continue;
				}	
				//查找有没有可以被攻击的该范围内的敌人
				if (!CheckCanAttackObj(hitObj))
				{
					continue;
				}
				Bullet newBullet = OccurBaseBullet();
				newBullet.TargetObj = hitObj;
				// Zeroed damage means this bullet only delivers its effect list.
				newBullet.AttackMin = 0;
				newBullet.AttackMax = 0;

				List<BuffDebuff> effectList = new List<BuffDebuff>();
				BuffDebuff26 newBuff = new BuffDebuff26(3f);
				newBuff.caster = this.gameObject;
				effectList.Add(newBuff);
				newBullet.EffectList = effectList;

				// The break limits the effect to the first eligible enemy the sweep returns.
				break;
			}
		}

		PlayShootSound();
	}

	private void CompleteCb(TrackEntry entry)
	{
		// Complete fires for any animation on this state, including each cycle of looping ones;
		// only the trigger animation continues past here.
		if (entry.Animation.name == "MT_b_5_chufa")
		{
			// Returns the skeleton to the looping "MT_b_5" before the ray is spawned.
			spine.AnimationState.SetAnimation(0, "MT_b_5", true);
		}
		else
		{
			return;
		}

		// The target can become null during the animation; in that case the ray is dropped, but
		// the looping animation is already restored.
		if (targetObject == null)
		{
			return;
		}
		//attackPoint中心位置
		Vector3 attackPoint = new Vector3(this.transform.position.x, this.transform.position.y + shootPosDeltaHeight*this.transform.localScale.y, this.transform.position.z);

		// Calculate angle.
		float angle = MyUtility.AngleFromTo(attackPoint, targetObject.transform.position);
		// The spawn position is the centre point plus the base class's offset for this aim angle.
		Vector3 deltaPoint = GetShootDeltaPointByAngle(angle);
		GameObject newBulletObj =Instantiate (specialBullet, attackPoint + deltaPoint, Quaternion.Euler(new Vector3(0, 0, angle)));
		Bullet newBullet = newBulletObj.GetComponent<Bullet>();
		newBullet.TargetObj = targetObject;
		newBullet.SenderObj = this.gameObject;
		// Fixed damage: min and max are both specialAttackDamage, so the ray's damage has no
		// range.
		newBullet.AttackMax = specialAttackDamage;
		newBullet.AttackMin = specialAttackDamage;
		newBullet.DamageT = damageType;
		newBullet.HitEffectPrefab = specialBulletHitEffect;

		newBullet.BulletSpeed = bulletSpeed;
	}
}
