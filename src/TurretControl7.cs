/*
 * Every attack fires a base bullet that always carries a new BuffDebuff7 built from damagePercent
 * and lastedTime, with this turret as caster. The shoot sound plays afterwards.
 */
using UnityEngine;
using System.Collections.Generic;

public class TurretControl7 : TurretControl
{
	[Header("自有属性:")]
	[Tooltip("受到诅咒后承受的伤害百分比")]
	public float damagePercent = 1.5f;
	[Tooltip("诅咒持续时间")]
	public float lastedTime = 12;

	protected override void Attack()
	{
		Bullet bullet = OccurBaseBullet();

		List<BuffDebuff> effectList = new List<BuffDebuff>();
		BuffDebuff7 newBuff = new BuffDebuff7(damagePercent, lastedTime);
		newBuff.caster = this.gameObject;
		effectList.Add(newBuff);
		bullet.EffectList = effectList;

		PlayShootSound();
	}
}
