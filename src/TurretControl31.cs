/*
 * Each attack plays the shoot animation, then chooses between a huge shell and a normal shot. With
 * chance bulletHugeRate, bulletHuge fires as a BulletCurveExplode with fixed damage, a maximum
 * affected count and a range. Otherwise a base bullet fires, and a second independent burnRate
 * roll attaches a BuffDebuff31.
 */
using UnityEngine;
using System.Collections.Generic;

public class TurretControl31 : TurretControl 
{
	[Header("自有属性:")]
	[Tooltip("巨型炮弹预设")]
	public GameObject bulletHuge;
	[Tooltip("巨型炮弹爆炸效果预设")]
	public GameObject bulletHugeEffect;
	[Tooltip("巨型炮弹发射几率")]
	[Range(0,1)]
	public float bulletHugeRate = 0.2f;
	[Tooltip("巨型炮弹伤害")]
	public int bulletHugeDamage = 300;
	[Tooltip("巨型炮弹爆炸范围")]
	public float bulletHugeEffectRange = 0.75f;
	[Tooltip("巨型炮弹爆炸影响的最大敌人数量")]
	public int bulletHugeEffectNum = 100;

	[Tooltip("攻击让敌人燃烧的几率")]
	[Range(0,1)]
	public float burnRate = 0.4f;
	[Tooltip("燃烧的每秒伤害")]
	public int burnDamage = 50;
	[Tooltip("燃烧的持续时间")]
	public float burnTime = 8f;

	protected override void Attack ()
	{
		PlayShootAni();

		// With the defaults, 0.2 of attacks fire the shell and 0.8 × 0.4 = 0.32 fire a burning
		// shot. The shell never carries the burn effect.
		if (Random.value <= bulletHugeRate)
		{
			Bullet bullet = OccurBaseBullet(bulletHuge);
			// bulletHuge must carry a BulletCurveExplode component, or this cast yields null.
			BulletCurveExplode bulletCurveExplode = bullet as BulletCurveExplode;
			bulletCurveExplode.AttackMin = bulletHugeDamage;
			bulletCurveExplode.AttackMax = bulletHugeDamage;
			bulletCurveExplode.effectAroundNum = bulletHugeEffectNum;
			bulletCurveExplode.effectRange = bulletHugeEffectRange;
			bulletCurveExplode.HitEffectPrefab = bulletHugeEffect;
		}
		else
		{
			Bullet bullet = OccurBaseBullet();
			if (Random.value <= burnRate)
			{
				List<BuffDebuff> effectList = new List<BuffDebuff>();
				BuffDebuff31 newBurn = new BuffDebuff31(1, burnDamage, burnTime);
				newBurn.caster = this.gameObject;
				effectList.Add(newBurn);
				bullet.EffectList = effectList;
			}
		}
		PlayShootSound();
	}
}
