/*
 * Soldier variant whose finished attack can add an extra effect and double its damage, each
 * decided by its own 30% roll.
 */
using System.Collections.Generic;
using UnityEngine;
using Spine;

public class MinBingControl1:MinBingControl
{
	/// <summary>
	/// Not calling base.Start leaves the base Complete handler unsubscribed, so only this handler
	/// deals damage.
	/// </summary>
	protected override void Start()
    {
        spine.AnimationState.Complete += new Spine.AnimationState.TrackEntryDelegate(SpineAniCompleteCallBack);
    }

    private void SpineAniCompleteCallBack(TrackEntry entry)
    {
        if (entry.Animation.Name == attackAniName || entry.Animation.Name == "attack")
        {
            // A list is always passed to Hit, and it stays empty when the effect roll fails.
            List<BuffDebuff> buffs = new List<BuffDebuff>();
            PlayNormalAttackSound();

            // 重击
            if (Random.value <= 0.3)
            {
                // The two rolls are independent, so the effect and double damage land together
                // about 9% of the time.
                BuffDebuff dotBuff = new BuffDebuff1(1f, 75, 5f);
                dotBuff.caster = gameObject;
                buffs.Add(dotBuff);
            }

            //双倍的伤害
            if (Random.value <= 0.3)
            {
                // Damage is doubled only for this Hit call and halved right after.
                combat.AttackMin = 2 * combat.AttackMin;
                combat.AttackMax = 2 * combat.AttackMax;

                combat.Hit(combat.AttackMin, combat.AttackMax, combat.DamagesType, buffs);
                combat.AttackMin = combat.AttackMin / 2;
                combat.AttackMax = combat.AttackMax / 2;
            }
            else
            {
                combat.Hit(combat.AttackMin, combat.AttackMax, combat.DamagesType, buffs);
            }
        }
    }
}
