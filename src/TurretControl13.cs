/*
 * Launches a ground bomb on its own timer, separate from normal targeting. Update runs the base
 * target search when attacks are allowed, then calls CheckBomb every frame. The timer only
 * advances while no bomb object exists, so the cooldown starts counting after the previous bomb is
 * gone. When the timer reaches stunBombCD, a BulletGroundBomb is spawned at the muzzle, aimed at
 * the landing point. It gets fixed damage and area settings, plus one BuffDebuff13 when
 * bombStunTime is positive.
 */
using UnityEngine;
using System.Collections.Generic;

public class TurretControl13 : TurretControl
{
	[Tooltip("眩晕炸弹预设")]
	public GameObject bombPrefab;
	[Tooltip("眩晕炸弹伤害")]
	public int bombDamage;

	private GameObject bomb;
	private float stunBombTimer;

	[Header("自有属性:")]
	[Tooltip("眩晕炸弹间隔CD")]
	public float stunBombCD = 15;
	[Tooltip("眩晕炸弹爆炸范围")]
	public float bombEffectRange = 0.75f;
	[Tooltip("眩晕炸弹爆炸影响的最大敌人数量")]
	public int bombEffectNum = 1;
	[Tooltip("眩晕炸弹眩晕敌人的时间")]
	public float bombStunTime = 1.5f;

	void Start()
	{
		InitSpine();
		// Starting at the full cooldown makes CheckBomb launch the first bomb on the first frame.
		stunBombTimer = stunBombCD;
	}

	void Update()
	{
		if (isAttackAble)
		{
			FindTarget();
		}

		CheckBomb();


	}

	private void CheckBomb()
	{
		// Unity's overloaded == makes a destroyed bomb compare equal to null, which is what lets
		// the timer resume.
		if (bomb == null && stunBombTimer < stunBombCD)
		{
			stunBombTimer += Time.deltaTime;
		}
		if (bomb == null && stunBombTimer >= stunBombCD)
		{
			// The timer is reset before spawning, so the next cooldown counts from zero once this
			// bomb is destroyed.
			stunBombTimer = 0;
			Vector3 endPoint = GetBombPosition();

			Vector3 startPoint = GetShootStartWorldPos(MyUtility.AngleFromTo(this.transform.position, endPoint));

			// Keeping the instance in bomb blocks further launches until it is destroyed.
			bomb =Instantiate (bombPrefab, startPoint, Quaternion.identity);
			BulletGroundBomb bulletBomb = bomb.GetComponent<BulletGroundBomb>();
			bulletBomb.SenderObj = this.gameObject;
			bulletBomb.AttackMin = bombDamage;
			bulletBomb.AttackMax = bombDamage;
			bulletBomb.EffectNum = bombEffectNum;
			bulletBomb.EffectRange = bombEffectRange;
			bulletBomb.HitEffectPrefab = hitEffectPrefab;

			bulletBomb.StartPoint = startPoint;
			bulletBomb.EndPoint = endPoint;
			bulletBomb.BulletSpeed = bulletSpeed;
			bulletBomb.AttackT = attackType;

			// A zero or negative stun time leaves EffectList unassigned, so the bomb only deals
			// damage.
			if (bombStunTime > 0)
			{
				List<BuffDebuff> effectList = new List<BuffDebuff>();
				BuffDebuff13 newBuff = new BuffDebuff13(bombStunTime);
				effectList.Add(newBuff);
				newBuff.caster = this.gameObject;
				bulletBomb.EffectList = effectList;
			}
		}
	}

}
