/*
 * While moving, looks each frame for a player or soldier target within attack range, switching
 * straight to Fighting when it finds one and following the path otherwise. Each attack also spawns
 * a right- or left-side effect next to the enemy, chosen by its facing.
 */
using UnityEngine;

/// <summary>
/// 鬼魅飞龙
/// </summary>
[RequireComponent(typeof(Combat))]
public class EnemyControl6 : EnemyControl
{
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

    bool FindTargetObject()
    {
        // Only colliders on layer 10 are considered.
        int layerMask = 1 << 10;
        // Sweeps a sphere of radius AlertDistance along +z from the enemy's position.
        RaycastHit[] hits = Physics.SphereCastAll(transform.position, combat.AlertDistance, Vector3.forward, Mathf.Infinity, layerMask);
        if (hits.Length == 0)
            return false;
        foreach(var hit in hits)
        {
            GameObject hitGo = hit.collider.gameObject;

            PlayerControl playerControl = hitGo.GetComponent<PlayerControl>();
            if (playerControl != null)
            {
                // The target qualifies when its characterType shares at least one bit with
                // attackType and its Combat health is above 0.
                if (((int)playerControl.characterType & (int)attackType) > 0 && hitGo.GetComponent<Combat>().Health > 0)
                {
                    // TargetObject is set before the range check because IsInAttackRange tests it.
                    // A failed check leaves it null, so a search that finds nothing clears any
                    // earlier target.
                    combat.TargetObject = hitGo;
                    if (!combat.IsInAttackRange())
                    {
                        combat.TargetObject = null;
                        continue;
                    }
                    // The first qualifying hit, in the order SphereCastAll returns them, becomes
                    // the target.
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
    protected override void Attack()
    {
        // The base attack animation starts before the effect spawns.
        base.Attack();
        //播放踩踏攻击特效 
        if (!spine.Skeleton.FlipX)
        { 
            Vector3 effOffset = new Vector3(2.3f, 2f, 0);
            GameObject eff = Resources.Load<GameObject>("Effects/Common/js/feilong_attack_R");
            Instantiate(eff, transform.position + effOffset, eff.transform.rotation);
        }
        else
        {
            Vector3 effOffset = new Vector3(-2.3f, 2f, 0);
            GameObject eff = Resources.Load<GameObject>("Effects/Common/js/feilong_attack_L");
            Instantiate(eff, transform.position + effOffset, eff.transform.rotation);
        }
    }
}
