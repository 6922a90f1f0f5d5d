/*
 * Every attack fires a base bullet. With chance specialAttackRate (default 0.15) the bullet
 * carries a BuffDebuff28 built from frozenTime; otherwise no effect list is assigned.
 */
using UnityEngine;
using System.Collections.Generic;

public class TurretControl28 : TurretControl
{
	[Header("自有属性:")]
	[Tooltip("冰冻攻击的几率")]
	[Range(0, 1)]
	public float specialAttackRate = 0.15f;
	[Tooltip("冰冻敌人的时间")]
	public float frozenTime = 3f;

	protected override void Attack()
	{
		Bullet bullet = OccurBaseBullet();

		// The roll happens after the bullet exists, so the freeze only changes that bullet's
		// effects, never whether it fires.
		if (Random.value <= specialAttackRate)
		{
			List<BuffDebuff> effectList = new List<BuffDebuff>();
			BuffDebuff28 newBuff = new BuffDebuff28(frozenTime);
			newBuff.caster = this.gameObject;
			effectList.Add(newBuff);
			bullet.EffectList = effectList;
		}

		PlayShootSound();
	}
}
