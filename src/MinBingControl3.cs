/*
 * Soldier variant whose finished attack can stun the target, attaching a 1.5 s stun buff to the
 * hit on a 20% roll.
 */
using System.Collections.Generic;
using UnityEngine;
using Spine;

public class MinBingControl3:MinBingControl
{
	protected override void Start()
	{
		// Start is overridden without base.Start, so this handler replaces the base one and the
		// hit is dealt only once.
		spine.AnimationState.Complete += new Spine.AnimationState.TrackEntryDelegate(SpineAniCompleteCallBack);
	}

	private void SpineAniCompleteCallBack(TrackEntry entry)
    {
        if (entry.Animation.Name == attackAniName || entry.Animation.Name == "attack")
        {
            // 20%眩晕
            if (Random.value <= 0.2)
            {
                List<BuffDebuff> buffs = new List<BuffDebuff>();
                BuffDebuff stunBuff = new BuffDebuff3(1.5f);
                stunBuff.caster = gameObject;
                buffs.Add(stunBuff);
                combat.Hit(combat.AttackMin, combat.AttackMax, combat.DamagesType, buffs);
            }
            else
            {
                // Without the stun, a null buff list is passed, as in the base handler.
                combat.Hit(combat.AttackMin, combat.AttackMax, combat.DamagesType, null);
            }
            //攻击声音
            PlayNormalAttackSound();
        }
    }
}
