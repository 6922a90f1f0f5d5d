/*
 * Every attack plays the shoot animation and fires a base bullet that always carries a new
 * BuffDebuff37. The buff is built from slowPercent and slowLastedTime, with this turret as caster.
 */
using UnityEngine;
using System.Collections.Generic;

public class TurretControl37 : TurretControl
{
	[Header("自有属性:")]
	[Tooltip("减速百分比")]
	[Range(0, 1)]
	public float slowPercent = 0.5f;
	[Tooltip("减速时间")]
	public float slowLastedTime = 3f;

	protected override void Attack()
	{
		PlayShootAni();

		Bullet bullet = OccurBaseBullet();

		List<BuffDebuff> effectList = new List<BuffDebuff>();
		BuffDebuff37 newBuff = new BuffDebuff37(slowPercent, slowLastedTime);
		newBuff.caster = this.gameObject;
		effectList.Add(newBuff);
		bullet.EffectList = effectList;

		PlayShootSound();
	}
}
