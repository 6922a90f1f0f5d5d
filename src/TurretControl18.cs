/*
 * Runs the normal base attack, then fires extra base bullets retargeted at other valid layer-9
 * enemies in range. At most totalAttackNum enemies are hit per attack.
 */
using UnityEngine;

public class TurretControl18 : TurretControl
{
	[Header("自有属性:")]
	[Tooltip("分裂箭攻击的敌人数量")]
	public int totalAttackNum = 4;

	protected override void Attack ()
	{
		base.Attack ();

		int mask = 1 << 9;
		RaycastHit[] hits = Physics.SphereCastAll(this.transform.position, attackDistance, Vector3.forward, Mathf.Infinity, mask);

		if (hits.Length != 0)
		{
			int attackedNum = 0;
			for (int i = 0; i < hits.Length; i++)
			{
				GameObject hitTarget = hits[i].collider.gameObject;
				if (hitTarget == targetObject)
				{
					continue;
				}

				if (!CheckAttackType(hitTarget))
				{
					continue;
				}
				
				// The cap is totalAttackNum-1 because the primary target already took the base
				// shot; with 4, up to 3 extra bullets fire. Enemies are taken in the order the
				// sweep returns them.
				if (MyUtility.Distance2D(hitTarget.transform.position, this.transform.position) <= attackDistance && attackedNum < totalAttackNum-1)
				{	
					Bullet newBullet = OccurBaseBullet();
					newBullet.TargetObj = hitTarget;
					attackedNum++;
				}
			}
		}
	}
}
