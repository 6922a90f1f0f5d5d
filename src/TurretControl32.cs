/*
 * Each attack plays the shoot animation. With chance stunAttackRate, the bulletStun prefab fires
 * as a BulletCurveExplode with fixed stunDamage, stunEffectNum and stunEffectRange, and it stuns
 * through a BuffDebuff32 when stunTime is positive. Otherwise a normal base bullet fires.
 */
using UnityEngine;
using System.Collections.Generic;

public class TurretControl32 : TurretControl
{
	[Tooltip("眩晕弹预设")]
	public GameObject bulletStun;
	[Tooltip("眩晕炸弹伤害")]
	public int stunDamage;

	[Header("自有属性:")]
	[Tooltip("眩晕弹施放几率")]
	[Range(0,1)]
	public float stunAttackRate = 0.3f;
	[Tooltip("眩晕炸弹爆炸范围")]
	public float stunEffectRange = 0.75f;
	[Tooltip("眩晕炸弹爆炸影响的最大敌人数量")]
	public int stunEffectNum = 100;
	[Tooltip("眩晕炸弹眩晕敌人的时间")]
	public float stunTime = 3f;

	protected override void Attack()
	{
		PlayShootAni();

		if (Random.value <= stunAttackRate)
		{
			Bullet bullet = OccurBaseBullet(bulletStun);
			// bulletStun must carry a BulletCurveExplode component.
			BulletCurveExplode bulletCurveExplode = bullet as BulletCurveExplode;
			bulletCurveExplode.AttackMin = stunDamage;
			bulletCurveExplode.AttackMax = stunDamage;
			bulletCurveExplode.effectAroundNum = stunEffectNum;
			bulletCurveExplode.effectRange = stunEffectRange;

			// A stunTime of zero or less leaves EffectList unset, so the shell only deals area
			// damage.
			if (stunTime > 0)
			{
				List<BuffDebuff> effectList = new List<BuffDebuff>();
				BuffDebuff32 newBuff = new BuffDebuff32(stunTime);
				effectList.Add(newBuff);
				newBuff.caster = this.gameObject;
				bulletCurveExplode.EffectList = effectList;
			}
		}
		else
		{
			OccurBaseBullet();
		}

		PlayShootSound();
	}
}
