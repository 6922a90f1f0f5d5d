using UnityEngine;

/// <summary>
/// Slows the receiver by slowPercent on Start. On End it sends SlowDownDone with the same value, so
/// the receiver can remove exactly that slow.
/// </summary>
public class DebuffSlow : BuffDebuff
{
    protected float slowPercent;
    // Use this for initialization
    public override void Start()
    {
        base.Start();
        if (reciever != null)
        {
            reciever.SendMessage("SlowDown", slowPercent);
        }
    }

    public override void End()
    {
        if (reciever != null)
        {
            reciever.SendMessage("SlowDownDone", slowPercent);
        }
        base.End();
    }
}
