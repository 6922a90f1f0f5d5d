/*
 * Gives normal attacks a chance to stun. Attack sets a flag for the coming hit, and when the
 * attack animation completes the handler clears the flag and sends a BuffDebuffDaXueGuai lasting
 * stunTime along with the damage.
 */
using System.Collections.Generic;
using UnityEngine;
using Spine.Unity;
using Spine;

[RequireComponent(typeof(Combat))]
public class EnemyControl4 : EnemyControl
{
    [Tooltip("眩晕的时间")]
    public float stunTime = 5f;
    [Tooltip("打晕的几率")]
    [Range(0f, 1f)]
    public float chance = 0.1f;
    /// <summary>
    /// Stays set from Attack until the matching attack animation completes.
    /// </summary>
    private bool stun;

    protected override void Attack()
    {
        if (Random.value <= chance)
        {
            // Both branches play the same animation, so only the flag differs.
            PlayAttackAni();
            stun = true;
        }
        else
        {
            PlayAttackAni();
        }
    }

    protected override void SpineAniCompleteCallBack(TrackEntry entry)
    {
        if (entry.Animation.Name == attackAniName || entry.Animation.Name == "attack")
        {
            if (stun)
            {
                stun = false;
                List<BuffDebuff> buffDebuffs = new List<BuffDebuff>();
                BuffDebuffDaXueGuai DaXueGuaiDebuff = new BuffDebuffDaXueGuai(stunTime);
                DaXueGuaiDebuff.caster = gameObject;
                buffDebuffs.Add(DaXueGuaiDebuff);

                combat.Hit(combat.AttackMin, combat.AttackMax, combat.DamagesType, buffDebuffs);
            }
            else
            {
                combat.Hit(combat.AttackMin, combat.AttackMax, combat.DamagesType);
            }
        }
    }
}
