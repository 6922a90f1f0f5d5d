using UnityEngine;

/// <summary>
/// Stun lasting the given time. CloneNew returns a new instance with the same duration and caster
/// but no receiver.
/// </summary>
public class BuffDebuff12 : DebuffStun
{
    public BuffDebuff12(float time)
    {
        lastedTime = time;
    }
    

    public override BuffDebuff CloneNew()
    {
        BuffDebuff12 newbuff = new BuffDebuff12(this.lastedTime);
        newbuff.caster = this.caster;
        return newbuff;
    }
}
