/*
 * Adds a chance-based second attack, attack_2, whose hit also applies a BuffDebuffZhuWang debuff
 * built from the trap settings. Attack picks which animation to play, and the Complete handler
 * checks which one finished to deal damage with or without the debuff.
 */
using System.Collections.Generic;
using UnityEngine;
using Spine.Unity;
using Spine;


[RequireComponent(typeof(Combat))]
public class EnemyControl20 : EnemyControl
{
    public GameObject trapEffectPrefab;

    [Tooltip("施放蜘蛛网的几率")]
    [Range(0f, 1f)]
    public float chance = 0.3f;
    [Tooltip("困住单位的时间")]
    public float trapTime = 5f;
    [Tooltip("被蛛网困住每秒损失的血量")]
    public int damagePerSecond = 50;

    protected override void Attack()
    {
        // Random.value lies between 0 and 1, so a chance of 0.3 picks attack_2 on about 30% of
        // attacks.
        if (Random.value <= chance)
        {
            spine.AnimationState.SetAnimation(0, "attack_2", false);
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
            combat.Hit(combat.AttackMin, combat.AttackMax, combat.DamagesType);
        }
        else if (entry.Animation.Name == "attack_2")
        {
            List<BuffDebuff> buffDebuffs = new List<BuffDebuff>();
            // A fresh debuff is built for each hit from the current inspector values, with caster
            // set to this enemy.
            BuffDebuffZhuWang zhuwangDebuff = new BuffDebuffZhuWang(1, damagePerSecond, trapTime, trapEffectPrefab);
            zhuwangDebuff.caster = gameObject;
            buffDebuffs.Add(zhuwangDebuff);

            combat.Hit(combat.AttackMin, combat.AttackMax, combat.DamagesType, buffDebuffs);
        }
    }
}
