/*
 * Each attack shoots once immediately and, with chance extraAttackRate, once more 0.1 s later.
 * Invoke finds the second shot by the method name "Shoot".
 */
using UnityEngine;

public class TurretControl33 : TurretControl {

	[Header("自有属性:")]
	[Tooltip("额外攻击的几率")]
	[Range(0, 1)]
	public float extraAttackRate = 0.3f;

	protected override void Attack()
	{
		Shoot();

		if (Random.value <= extraAttackRate)
		{
			base.Invoke("Shoot", 0.1f);
		}
	}

	private void Shoot()
	{
		OccurBaseBullet();
		PlayShootSound();
	}
}
