/*
 * Each attack fires a base bullet and, with probability specialAttackRate, adds
 * specialAttackDamage to both its minimum and maximum damage. For example, 100–120 becomes 600–620
 * with the default 500.
 */
using UnityEngine;

public class TurretControl17 : TurretControl
{
	[Header("自有属性:")]
	[Tooltip("命中敌人要害的几率")]
	[Range(0, 1)]
	public float specialAttackRate = 0.3f;
	[Tooltip("命中敌人要害后额外造成的伤害")]
	public int specialAttackDamage = 500;

	protected override void Attack()
	{
		Bullet bullet = OccurBaseBullet();
		if (Random.value <= specialAttackRate)
		{
			bullet.AttackMin += specialAttackDamage;
			bullet.AttackMax += specialAttackDamage;
		}

		PlayShootSound();
	}
}
