using UnityEngine;

/// <summary>
/// Stun lasting the given time. CloneNew returns a copy carrying the same duration and caster, with
/// no receiver.
/// </summary>
public class BuffDebuffSkill2 : DebuffStun
{
    public BuffDebuffSkill2(float time)
    {
        lastedTime = time;
    }

    public override BuffDebuff CloneNew()
    {
        BuffDebuffSkill2 newbuff = new BuffDebuffSkill2(this.lastedTime);
        newbuff.caster = this.caster;
        return newbuff;
    }
}
