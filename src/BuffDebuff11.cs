using UnityEngine;

/// <summary>
/// Stun with the constructor's duration. CloneNew copies the duration and caster into a fresh
/// instance and leaves the receiver unset.
/// </summary>
public class BuffDebuff11 : DebuffStun
{
    public BuffDebuff11(float time)
    {
        lastedTime = time;
    }

    public override BuffDebuff CloneNew()
    {
        BuffDebuff11 newbuff = new BuffDebuff11(this.lastedTime);
        newbuff.caster = this.caster;
        return newbuff;
    }
}
