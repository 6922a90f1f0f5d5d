/*
 * A cooldown skill like Skill2, but frontal. DirectlyUse plays attack_4 and a facing-dependent
 * effect, then starts the cooldown. About a second later, AfterUse box-casts in front of the
 * player and deals level-based damage to each layer-9 collider hit. It applies no effects. Level
 * must be 1 to 3.
 */
using UnityEngine;
using Spine.Unity;
using Spine;

public class Skill3 : Skill
{
    private float cooldownCouter;
    private bool justUse;
    private float justUseCouter;
    int[] damages = { 200, 400, 600 };
    float[] CDTimes = { 18, 14, 10 };
    float chance = 0.15f;
    float range = 3f;
    bool isCooldownOk = true;
    float justUseTime = 1f;
    public Skill3()
    {
        keyName = "SkillLevel3";
    }
    public override void Start(PlayerControl con)
    {
        base.Start(con);
        this.cooldownCouter = 0f;
        this.isCooldownOk = true;
        con.Skeleton.AnimationState.Complete += SpineAniCompleteCallBack;
    }
    public override bool ProcessUpdate()
    {
        if (isCooldownOk)
        {
            return false;
        }
        cooldownCouter += Time.deltaTime;
        // Returns true only on the frame the cooldown ends, when the caller learns the skill is
        // ready again.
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
        // Fraction of the cooldown left: at level 3, 4 seconds in gives 1 - 4/10 = 0.6.
        float percent = 1 - cooldownCouter / CDTimes[Level-1];
        return Mathf.Clamp(percent, 0f, 1f);
    }
    public override bool DirectlyUse()
    {
        if (!isCooldownOk)
        {
            return false;
        }
        player.Skeleton.AnimationState.SetAnimation(2, "attack_4", false);
        PlayEffect();
        isCooldownOk = false;
        cooldownCouter = 0f;
        justUse = true;
        return true;
    }

    public override bool ProcessAttack()
    {
        return false;
    }

    void AfterUse()
    {
        // distance becomes half the player's collider height, falling back to 0.5 when no
        // BoxCollider exists.
        float distance = 0.5f;
        BoxCollider bc = player.GetComponent<BoxCollider>();
        if (bc != null)
        {
            distance = bc.bounds.size.y / 2;
        }
        int mask = 1 << 9;
        RaycastHit[] hits;
        if (player.Skeleton.Skeleton.FlipX)
        {
            // Centers the box range units toward the facing side and distance units up, with half
            // extents range and distance/2. With range 3 and collider height 2, it covers x from 0
            // to 6 away from the player and y from 0.5 to 1.5 above.
            hits = Physics.BoxCastAll(player.transform.position + new Vector3(-range, distance, 0), new Vector3(range, distance / 2, 0), Vector3.forward, Quaternion.identity, Mathf.Infinity, mask);
        }
        else
        {
            hits = Physics.BoxCastAll(player.transform.position + new Vector3(range, distance, 0), new Vector3(range, distance / 2, 0), Vector3.forward, Quaternion.identity, Mathf.Infinity, mask);
        }
        foreach (var hit in hits)
        {
            // No effect list is passed, so targets take damage without any buff or debuff.
            hit.collider.gameObject.GetComponent<Combat>().BeHitted(player.gameObject, damages[Level - 1], player.PlayerCombat.DamagesType);
        }
        player.AfterUseSkill();
    }

    void SpineAniCompleteCallBack(TrackEntry entry)
    {
        if (Level <= 0)
        {
            return;
        }
        // Clears track 2 once attack_4 finishes.
        if (entry.Animation.Name == "attack_4")
        {
            player.Skeleton.AnimationState.ClearTrack(2);
        }
    }
    void PlayEffect()
    {
        // FlipX selects the left-facing effect prefab.
        if (player.Skeleton.Skeleton.FlipX)
        {
            var effect = Resources.Load<GameObject>("Effects/Common/js/guowang_attack_4_L");
            var ins = Object.Instantiate(effect, player.transform.position, Quaternion.identity, player.transform);
            Object.Destroy(ins, 2f);
        }
        else
        {
            var effect = Resources.Load<GameObject>("Effects/Common/guowang_attack_4");
            var ins = Object.Instantiate(effect, player.transform.position, Quaternion.identity, player.transform);
            Object.Destroy(ins, 2f);
        }
        player.PlaySkillSound(3);
    }
}
