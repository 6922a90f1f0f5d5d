/*
 * Plays the shoot animation once and runs the base attack. With chance extraAttackRate, it
 * schedules the base attack again 0.1 s later through Invoke, which finds the method by the name
 * "Shoot".
 */
using UnityEngine;

public class TurretControl38 : TurretControl
{
	[Header("自有属性:")]
	[Tooltip("额外攻击一次的概率")]
	[Range(0, 1)]
	public float extraAttackRate = 0.3f;

	protected override void Attack()
	{
		PlayShootAni();

		Shoot();

		if (Random.value <= extraAttackRate)
		{
			base.Invoke("Shoot", 0.1f);
		}
	}


	private void Shoot()
	{
		base.Attack();
	}

}
