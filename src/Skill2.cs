/*
 * A skill on a cooldown that depends on its level. DirectlyUse plays attack_3 and an effect, then
 * starts the cooldown. About a second later ProcessUpdate calls AfterUse, which damages and stuns
 * everything on layer 9 within range of the player. Level must be 1 to 3, since it indexes the
 * stats arrays.
 */
using System.Collections.Generic;
using UnityEngine;
using Spine.Unity;
using Spine;

public class Skill2 : Skill
{
    private float cooldownCouter;
    private bool justUse;
    private float justUseCouter;
    float[] stunTime = { 2, 3, 4 };
    int[] damages = { 100, 200, 300 };
    float[] CDTimes = { 25, 20, 15 };
    float chance = 0.15f;
    float range = 2f;
    bool isCooldownOk = true;
    float justUseTime = 1f;
    public Skill2()
    {
        keyName = "SkillLevel2";
    }
    public override void Start(PlayerControl con)
    {
        base.Start(con);
        this.cooldownCouter = 0f;
        this.isCooldownOk = true;
        con.Skeleton.AnimationState.Complete += SpineAniCompleteCallBack;
    }
    /// <summary>
    /// Returns true only on the frame the cooldown ends. The delayed AfterUse runs only while
    /// cooling down; the shortest cooldown, 15 s, is longer than justUseTime.
    /// </summary>
    public override bool ProcessUpdate()
    {
        if (isCooldownOk)
        {
            return false;
        }
        cooldownCouter += Time.deltaTime;
        if (cooldownCouter >= CDTimes[Level-1])
        {
            isCooldownOk = true;
            cooldownCouter = 0f;
            return true;
        }
        if (justUse)
        {
            justUseCouter += Time.deltaTime;
            if (justUseCouter > justUseTime)
            {
                justUseCouter = 0f;
                justUse = false;
                AfterUse();
            }
        }
        return false;
    }
    public override float GetCoolDownPercent()
    {
        if (isCooldownOk)
        {
            return 0f;
        }
        // Fraction of the cooldown left: at level 2, 5 seconds in gives 1 - 5/20 = 0.75.
        float percent = 1 - cooldownCouter / CDTimes[Level-1];
        return Mathf.Clamp(percent, 0f, 1f);
    }
    public override bool ProcessAttack()
    {
        return false;
    }
    public override bool DirectlyUse()
    {
        if (!isCooldownOk)
        {
            return false;
        }
        player.Skeleton.AnimationState.SetAnimation(2, "attack_3", false);
        PlayEffect();
        isCooldownOk = false;
        cooldownCouter = 0f;
        justUse = true;
        return true;
    }

    void AfterUse()
    {
        int mask = 1 << 9;
        // Sweeps a sphere of radius range from the player along +z, hitting colliders on layer 9
        // only; each one must carry a Combat component.
        RaycastHit[] hits = Physics.SphereCastAll(player.transform.position, range, Vector3.forward, Mathf.Infinity, mask);
        foreach(var hit in hits)
        {
            // Each target gets its own list and stun object, because EffectControl keeps the
            // instance and sets its reciever.
            List<BuffDebuff> effectList = new List<BuffDebuff>();
            BuffDebuffSkill2 stun = new BuffDebuffSkill2(stunTime[Level - 1]);
            effectList.Add(stun);
            stun.caster = player.gameObject;
            hit.collider.gameObject.GetComponent<Combat>().BeHitted(player.gameObject, damages[Level - 1], player.PlayerCombat.DamagesType, effectList);
        }
        player.AfterUseSkill();
    }
    /// <summary>
    /// Clears track 2 once attack_3 finishes, so the skill animation stops there.
    /// </summary>
    void SpineAniCompleteCallBack(TrackEntry entry)
    {
        if (Level <= 0)
        {
            return;
        }
        if (entry.Animation.Name == "attack_3")
        {
            player.Skeleton.AnimationState.ClearTrack(2);
        }
    }

    void PlayEffect()
    {
        var effect = Resources.Load<GameObject>("Effects/Common/guowang_attack_3");
        var ins = Object.Instantiate(effect, player.transform.position, Quaternion.identity, player.transform);
        player.PlaySkillSound(2);
        Object.Destroy(ins, 2f);
    }
}
