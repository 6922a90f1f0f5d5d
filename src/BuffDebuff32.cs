using UnityEngine;

/// <summary>
/// Stun with the given duration. CloneNew makes a new instance sharing the duration and caster.
/// </summary>
public class BuffDebuff32 : DebuffStun
{
    public BuffDebuff32(float time)
    {
        lastedTime = time;
    }

    public override BuffDebuff CloneNew()
    {
        BuffDebuff32 newbuff = new BuffDebuff32(this.lastedTime);
        newbuff.caster = this.caster;
        return newbuff;
    }
}
