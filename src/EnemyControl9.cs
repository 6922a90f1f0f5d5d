/*
 * A ranged enemy. Like EnemyControl6, it searches for an in-range target while moving and switches
 * to Fighting when it finds one. When its attack animation completes, it fires a Bullet rather
 * than calling Combat.Hit, so Bullet deals the damage. The bullet receives the target, the sender,
 * the damage range and type, the hit effect, its speed and attackType.
 */
using UnityEngine;

/// <summary>
/// 霸王龙
/// </summary>
[RequireComponent(typeof(Combat))]
public class EnemyControl9 : EnemyControl
{
    public GameObject bulletPref;
    public GameObject hitEffectPrefab;
    public float bulletSpeed;

    /// <summary>
    /// Finding a target skips path movement for that frame.
    /// </summary>
    protected override void UpdateMoving()
    {
        if (FindTargetObject())
        {
            State = CharacterState.Fighting;
        }
        else
        {
            base.UpdateMoving();
        }
    }

    /// <summary>
    /// Same search as EnemyControl6: layer 10 only, a matching type flag, health above
    /// 0, and within attack range.
    /// </summary>
    bool FindTargetObject()
    {
        int layerMask = 1 << 10;
        RaycastHit[] hits = Physics.SphereCastAll(transform.position, combat.AlertDistance, Vector3.forward, Mathf.Infinity, layerMask);
        if (hits.Length == 0)
            return false;
        foreach (var hit in hits)
        {
            GameObject hitGo = hit.collider.gameObject;

            PlayerControl playerControl = hitGo.GetComponent<PlayerControl>();
            if (playerControl != null)
            {
                if (((int)playerControl.characterType & (int)attackType) > 0 && hitGo.GetComponent<Combat>().Health > 0)
                {
                    // Assigned before IsInAttackRange because that check reads TargetObject. It is
                    // cleared again when the target is out of range.
                    combat.TargetObject = hitGo;
                    if (!combat.IsInAttackRange())
                    {
                        combat.TargetObject = null;
                        continue;
                    }
                    return true;
                }
            }
            else
            {
                MinBingControl minbingControl = hitGo.GetComponent<MinBingControl>();
                if (minbingControl != null)
                {
                    if (((int)minbingControl.characterType & (int)attackType) > 0 && hitGo.GetComponent<Combat>().Health > 0)
                    {
                        combat.TargetObject = hitGo;
                        if (!combat.IsInAttackRange())
                        {
                            combat.TargetObject = null;
                            continue;
                        }
                        return true;
                    }
                }
            }
        }

        return false;
    }


    protected override void SpineAniCompleteCallBack(Spine.TrackEntry entry)
    {
        if (entry.Animation.Name == attackAniName || entry.Animation.Name == "attack")
        {
            // The bullet starts 1.5 units above the enemy's position.
            Vector3 shootPos = new Vector3(transform.position.x, transform.position.y + 1.5f, transform.position.z);

            // The angle from the muzzle to the target's current position sets the bullet's
            // starting rotation about the z axis.
            float angle = MyUtility.AngleFromTo(shootPos, combat.TargetObject.transform.position);
            GameObject go = Instantiate(bulletPref, shootPos, Quaternion.Euler(0, 0, angle));

            Bullet bullet = go.GetComponent<Bullet>();
            // TargetObject is read without a null check, so a target must still be assigned when
            // the attack animation finishes.
            bullet.TargetObj = combat.TargetObject;
            bullet.SenderObj = gameObject;
            bullet.AttackMax = combat.AttackMax;
            bullet.AttackMin = combat.AttackMin;
            bullet.DamageT = combat.DamagesType;
            bullet.HitEffectPrefab = hitEffectPrefab;
            bullet.BulletSpeed = bulletSpeed;
            // attackType goes to the bullet as well, so it can apply the same ground/air rule used
            // when picking targets.
            bullet.AttackT = attackType;//攻击对象
        }
    }
}
