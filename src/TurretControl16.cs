/*
 * Combines an aura with a chance-based heavy shot. Every frame, BuffTurret finds layer-8 objects
 * around the turret and sends each one a fresh BuffDebuff16 through ProcessNewEffect. Each buff
 * carries the range and damage percentages and a third argument of 0.5. The base target search
 * then runs if attacking is allowed. Attack rolls specialAttackRate to fire a BulletFullScreen at
 * the target, otherwise fires a base bullet, and plays the shoot sound either way.
 */
using UnityEngine;
using System.Collections.Generic;

public class TurretControl16 : TurretControl
{
	public GameObject bulletFullScreen;

	[Header("自有属性:")]
	[Tooltip("施放巨箭攻击的几率")]
	[Range(0, 1)]
	public float specialAttackRate = 0.1f;
	[Tooltip("巨箭攻击造成的伤害")]
	public int specialAttackDamage = 300;
	[Tooltip("光环影响范围")]
	public float buffRange = 10;
	[Tooltip("光环增加周围炮塔攻击范围的百分比")]
	[Range(0, 1)]
	public float addedRangePercent = 0.3f;
	[Tooltip("光环增加周围炮塔攻击力的百分比")]
	[Range(0, 1)]
	public float addedDamagePercent = 0.2f;

	void Update()
	{
		BuffTurret();

		if (isAttackAble)
		{
			FindTarget();
		}
	}

	protected override void Attack()
	{
		// With the default rate of 0.1, roughly one attack in ten takes this branch; a rate of 1
		// always takes it.
		if (Random.value <= specialAttackRate)
		{
			// The aim height is 1.5 above the target's pivot when the target has no BoxCollider.
			// Otherwise it is half the box's local height, e.g. size.y 2 gives 1.
			float targetHeight = 1.5f;
			BoxCollider box = targetObject.GetComponent<BoxCollider>();
			if (box != null)
			{
				targetHeight = box.size.y / 2;
			}
			// Unlike the base shot, the start point uses shootPosDeltaHeight without the turret's
			// scale.
			Vector3 startPoint = new Vector3(this.transform.position.x, this.transform.position.y + shootPosDeltaHeight, this.transform.position.z);

			Vector3 endPoint = new Vector3(targetObject.transform.position.x, targetObject.transform.position.y + targetHeight, targetObject.transform.position.z);

			float angle = MyUtility.AngleFromTo(startPoint, endPoint);

			GameObject bullet =Instantiate (bulletFullScreen, startPoint, Quaternion.Euler(new Vector3(0, 0, angle)));
			BulletFullScreen bulletSelf = bullet.GetComponent<BulletFullScreen>();
			bulletSelf.TargetObj = targetObject;
			bulletSelf.SenderObj = this.gameObject;
			bulletSelf.DamageT = damageType;
			bulletSelf.AttackMin = specialAttackDamage;
			bulletSelf.AttackMax = specialAttackDamage;
			bulletSelf.BulletSpeed = bulletSpeed;

			// moveDir is left unnormalized: it is the full vector from start point to end point.
			bulletSelf.moveDir = endPoint - startPoint;
		}
		else
		{
			OccurBaseBullet();
		}

		PlayShootSound();
	}

	private void BuffTurret()
	{
		// Layer 8 only: 1 << 8 is 256.
		int mask = 1 << 8;
		// Sweeps a sphere of radius buffRange from the turret along +z with no distance limit.
		RaycastHit[] hits = Physics.SphereCastAll(this.transform.position, buffRange, Vector3.forward, Mathf.Infinity, mask);
		foreach (RaycastHit hit in hits)
		{
			// A new list and buff are built for every hit object on every frame, so each receiver
			// gets its own instance with reciever set to itself.
			List<BuffDebuff> effectList = new List<BuffDebuff>();
			BuffDebuff16 newBuffDebuff = new BuffDebuff16(addedRangePercent, addedDamagePercent, 0.5f);
			newBuffDebuff.caster = this.gameObject;
			newBuffDebuff.reciever = hit.collider.gameObject;
			effectList.Add(newBuffDebuff);
			hit.collider.gameObject.SendMessage("ProcessNewEffect", effectList);
		}
	}
}
