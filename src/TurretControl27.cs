/*
 * With chance specialAttackRate, the bulletBurn prefab is fired through OccurBaseBullet and
 * configured as a BulletExplode. It gets the affected-enemy count, range, hit effect and one
 * BuffDebuff27. Otherwise a normal base bullet fires; the shoot sound plays in both cases.
 */
using UnityEngine;
using System.Collections.Generic;

public class TurretControl27 : TurretControl 
{
	[Header("自有属性:")]
	[Tooltip("燃烧弹预设")]
	public GameObject bulletBurn;
	[Tooltip("燃烧弹命中效果")]
	public GameObject bulletBurnHitEffect;
	[Tooltip("施放燃烧弹的几率")]
	[Range(0, 1)]
	public float specialAttackRate = 0.3f;
	[Tooltip("燃烧弹每秒伤害")]
	public int bulletBurnDamage = 30;
	[Tooltip("燃烧弹减速百分比")]
	[Range(0, 1)]
	public float bulletBurnSlow = 0.5f;
	[Tooltip("燃烧弹持续时间")]
	public float bulletBurnTime = 5;
	[Tooltip("燃烧弹影响的敌人数量")]
	public int effectAroundNum = 3;
	[Tooltip("燃烧弹影响范围")]
	public float effectRange = 1f;

	protected override void Attack ()
	{
		if (Random.value <= specialAttackRate)
		{
			Bullet bullet = OccurBaseBullet(this.bulletBurn);
			// The bulletBurn prefab's Bullet must be a BulletExplode. The as-cast yields null
			// otherwise, and the next line would fail.
			BulletExplode bulletExplode = bullet as BulletExplode;
			bulletExplode.effectAroundNum = effectAroundNum;
			bulletExplode.effectRange = effectRange;
			bulletExplode.HitEffectPrefab = bulletBurnHitEffect;

			List<BuffDebuff> effectList = new List<BuffDebuff>();
			// Passes 1 together with bulletBurnDamage, bulletBurnSlow and bulletBurnTime; the
			// caster is set so the effect can refer back to this turret.
			BuffDebuff27 newBurn = new BuffDebuff27(1, bulletBurnDamage, bulletBurnSlow, bulletBurnTime);
			newBurn.caster = this.gameObject;
			effectList.Add(newBurn);
			bullet.EffectList = effectList;
		}
		else
		{
			OccurBaseBullet();
		}

		PlayShootSound();
	}
}
