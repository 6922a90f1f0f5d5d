using UnityEngine;

/// <summary>
/// Raises the damage the receiver takes by a percent and also slows it. The slow is sent after the
/// inherited messages on Start and undone before them on End. The flat damage field stays zero, so
/// MoreDamage is never sent.
/// </summary>
public class BuffDebuff6 : DebuffMoreDamage
{
    private float slowPercent;
    public BuffDebuff6(float slow, float damagePercent, float time)
    {
        slowPercent = slow;
        percent = damagePercent;
        lastedTime = time;
    }

    public override void Start()
    {
        base.Start();
        if(reciever != null)
        {
            reciever.SendMessage("SlowDown", slowPercent);
        }
    }

    public override void End()
    {
        if(reciever != null)
        {
            reciever.SendMessage("SlowDownDone", slowPercent);
        }
        base.End();
    }
}
