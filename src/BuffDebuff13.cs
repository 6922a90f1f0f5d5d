using UnityEngine;

/// <summary>
/// Stun with a constructor-set duration. CloneNew copies only the duration and caster into a new
/// instance.
/// </summary>
public class BuffDebuff13 : DebuffStun
{
    public BuffDebuff13(float time)
    {
        lastedTime = time;
    }

    public override BuffDebuff CloneNew()
    {
        BuffDebuff13 newbuff = new BuffDebuff13(this.lastedTime);
        newbuff.caster = this.caster;
        return newbuff;
    }
}
