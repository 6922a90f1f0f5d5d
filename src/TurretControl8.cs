/*
 * With chance specialAttackRate, fires the bulletExplode prefab instead of the normal bullet. It
 * is configured with fixed explodeDamage, an affected-enemy count, a range and its own hit effect;
 * otherwise a normal base bullet fires.
 */
using UnityEngine;

public class TurretControl8 : TurretControl
{
	[Tooltip("爆炸飞弹预设")]
	public GameObject bulletExplode;
	[Tooltip("爆炸飞弹命中效果")]
	public GameObject bulletExplodeHitEffect;

	[Header("自有属性:")]
	[Tooltip("施放爆炸飞弹的几率")]
	[Range(0, 1)]
	public float specialAttackRate = 0.3f;
	[Tooltip("爆炸飞弹影响的敌人数量")]
	public int effectNum = 3;
	[Tooltip("爆炸飞弹影响的范围")]
	public float effectRange = 1f;
	[Tooltip("爆炸飞弹伤害")]
	public int explodeDamage = 100;



	protected override void Attack()
	{
		if (Random.value <= specialAttackRate)
		{
			Bullet bullet = OccurBaseBullet(bulletExplode);
			// The bulletExplode prefab must carry a BulletExplode component, or this cast yields
			// null.
			BulletExplode bulletSelf = bullet as BulletExplode;
			bulletSelf.effectRange = effectRange;
			bulletSelf.effectAroundNum = effectNum;
			// Min and max are set equal, so the missile's damage does not vary.
			bulletSelf.AttackMin = explodeDamage;
			bulletSelf.AttackMax = explodeDamage;
			bulletSelf.HitEffectPrefab = bulletExplodeHitEffect;
		}
		else
		{
			OccurBaseBullet();
		}

		PlayShootSound();
	}
}
