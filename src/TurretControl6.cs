/*
 * Adds two mechanics to the base turret. Attack either fires explosive missiles, one at the target
 * plus up to bulletExplodeNum-1 at other valid enemies in range, or a single base bullet. It then
 * places a magic area at the target when none exists and the cooldown is ready. Update advances
 * that cooldown, runs the target search, and calls CheckMagicArea. CheckMagicArea sends a
 * BuffDebuff6 each frame to every layer-9 object inside the area's box, and destroys the area
 * after lastedTime seconds.
 */
using UnityEngine;
using System.Collections.Generic;

public class TurretControl6 : TurretControl
{
	[Header("自有属性:")]
	[Tooltip("魔法效果区域预设")]
	public GameObject magicAreaPrefab;
	[Tooltip("魔法区域的CD时间")]
	public float areaCDTime = 30;
	[Tooltip("魔法区域持续时间")]
	public float lastedTime = 10;
	[Tooltip("魔法区域内减速百分比")]
	[Range(0, 1)]
	public float magicAreaSlow = 0.3f;
	[Tooltip("魔法区域内承受伤害百分比")]
	public float magicDamagePercent = 2f;
	[Tooltip("爆炸飞弹预设")]
	public GameObject bulletExplode;
	[Tooltip("爆炸飞弹爆炸效果预设")]
	public GameObject bulletExplodeHitEffect;
	[Tooltip("爆炸飞弹爆炸范围最多影响的敌人数量")]
	public int effectNum = 3;
	[Tooltip("爆炸飞弹爆炸范围")]
	public float effectRange = 1f;
	[Tooltip("爆炸飞弹发射数量")]
	public int bulletExplodeNum = 3;
	[Tooltip("爆炸飞弹伤害")]
	public int bulletExplodeDamage = 100;
	[Tooltip("爆炸飞弹发射几率")]
	[Range(0, 1)]
	public float bulletExplodeRate = 0.3f;

	/// <summary>
	/// Starting at float.MaxValue makes the first attack place an area immediately.
	/// </summary>
	private float areaCDTimeCounter = float.MaxValue;

	private GameObject magicArea;
	private float lastedTimeCounter = 0f;

	void Update()
	{
		// The counter keeps running while an area exists, so the cooldown is measured from
		// placement. With 30 s cooldown and 10 s lifetime, there are 20 s without an area.
		if (areaCDTimeCounter < areaCDTime)
		{
			areaCDTimeCounter += Time.deltaTime;
		}
		if (isAttackAble)
		{
			FindTarget();
		}

		CheckMagicArea();

	}

	protected override void Attack()
	{
		if (Random.value <= bulletExplodeRate)
		{
			OccurBulletExplode(targetObject);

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

					// The cap leaves room for the missile already fired at the main target; with
					// 3, at most 2 extra missiles fire.
					if (MyUtility.Distance2D(hitTarget.transform.position, this.transform.position) <= attackDistance && attackedNum < bulletExplodeNum-1)
					{
						OccurBulletExplode(hitTarget);
						attackedNum++;
					}
				}
			}
		}
		else
		{
			OccurBaseBullet();
		}

		//生成魔法区域
		if (magicArea == null && areaCDTimeCounter >= areaCDTime)
		{
			// The area uses the target's x and y with z fixed at -5.
			magicArea = Instantiate(magicAreaPrefab, new Vector3(targetObject.transform.position.x, targetObject.transform.position.y, -5), Quaternion.identity);
			areaCDTimeCounter = 0f;
		}

		PlayShootSound();
	}

	private void CheckMagicArea()
	{
		if (magicArea != null)
		{
			// The lifetime counter only resets when the area is destroyed here, so each area lives
			// lastedTime seconds of frames.
			lastedTimeCounter += Time.deltaTime;
			if (lastedTimeCounter >= lastedTime)
			{
				Destroy(magicArea);
				magicArea = null;
				lastedTimeCounter = 0f;
				return;
			}

			BoxCollider box = magicArea.GetComponent<BoxCollider>();
			
			int mask = 1 << 9;
			
			// Half of the collider's local size is used as half extents, with identity rotation.
			// The object's scale and rotation do not affect the swept box.
			RaycastHit[] hits = Physics.BoxCastAll(magicArea.transform.position, box.size/2, Vector3.forward, Quaternion.identity, Mathf.Infinity, mask);
			
			foreach (RaycastHit hit in hits)
			{
				GameObject colliderObj = hit.collider.gameObject;
				
				List<BuffDebuff> effectList = new List<BuffDebuff>();
                // A fresh buff per object per frame, with a third argument of 0.5; reciever is
                // left unset here.
                BuffDebuff6 newBuffDebuff = new BuffDebuff6(magicAreaSlow, magicDamagePercent, 0.5f);
				newBuffDebuff.caster = this.gameObject;
				effectList.Add(newBuffDebuff);
				colliderObj.SendMessage("ProcessNewEffect", effectList);
			}
		}
	}
    /// <summary>
    /// Fires the bulletExplode prefab through the base spawner, then overrides its target and fixed
    /// damage. The prefab must carry BulletExplode.
    /// </summary>
    private void OccurBulletExplode(GameObject target)
    {
        Bullet bullet = OccurBaseBullet(bulletExplode);
        BulletExplode bulletSelf = bullet as BulletExplode;
        bulletSelf.effectRange = effectRange;
        bulletSelf.effectAroundNum = effectNum;
        bulletSelf.AttackMin = bulletExplodeDamage;
        bulletSelf.AttackMax = bulletExplodeDamage;
        bulletSelf.TargetObj = target;
        bulletSelf.HitEffectPrefab = bulletExplodeHitEffect;
    }
   
	
}
