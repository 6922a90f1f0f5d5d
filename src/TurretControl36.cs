/*
 * Counts attacks: each time the counter exceeds attackTimesToSpecialShoot, it resets and a
 * coroutine fires sequenceBulletNumber extra base bullets 0.05 s apart, on top of the normal
 * bullet. Every attack also registers DeadCallBack with the target's Combat component. When that
 * callback reports this turret as the attacker, a BuffDebuff36 is sent to the turret itself.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TurretControl36 : TurretControl
{
	private int attackTimes = 0;
	[Header("自有属性:")]
	[Tooltip("进行连弩攻击前普通攻击的次数")]
	public int attackTimesToSpecialShoot = 10;
	[Tooltip("连弩攻击攻击次数")]
	public int sequenceBulletNumber = 7;
	[Tooltip("狂热状态持续时间")]
	public float crazyTime = 15f;
	[Tooltip("狂热状态增加的攻击力")]
	public int crazyExtraDamage = 100;

	protected override void Attack()
	{
		PlayShootAni();
		// Pre-increment: with the default 10, the 11th attack triggers the burst and the count
		// restarts from zero.
		if ((++attackTimes) > attackTimesToSpecialShoot)
		{
			attackTimes = 0;
			StartCoroutine(SequenceShoot());
		}

		OccurBaseBullet();
		// The target must have a Combat component; registration happens on every attack, not once
		// per target.
		targetObject.GetComponent<Combat>().AddDeadCallBack(DeadCallBack);
		PlayShootSound();
	}

	private IEnumerator SequenceShoot()
	{
		// Counts down a local copy, so changing sequenceBulletNumber mid-burst does not alter a
		// running burst.
		int times = sequenceBulletNumber;
		while(times > 0)
		{
			times--;
			OccurBaseBullet();
			yield return new WaitForSeconds(0.05f);
		}
	}

	private void DeadCallBack(GameObject sender, GameObject attacker)
	{
		//原炮塔攻击者提升攻击力
		if (attacker == this.gameObject)
		{
			List<BuffDebuff> effectList = new List<BuffDebuff>();
			BuffDebuff36 newBuff = new BuffDebuff36(crazyExtraDamage, crazyTime);
			newBuff.caster = this.gameObject;
			newBuff.reciever = this.gameObject;

			effectList.Add(newBuff);
			this.SendMessage("ProcessNewEffect", effectList);
		}
	}
}
