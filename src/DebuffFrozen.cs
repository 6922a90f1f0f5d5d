using UnityEngine;

/// <summary>
/// Sends Frozen on Start and FrozenDone on End, before the base finishes; a null receiver gets
/// neither message.
/// </summary>
public class DebuffFrozen : BuffDebuff
{

    // Use this for initialization
    public override void Start()
    {
        base.Start();
        if (reciever != null)
        {
            reciever.SendMessage("Frozen");
        }
    }

    public override void End()
    {
        if (reciever != null)
        {
            reciever.SendMessage("FrozenDone");
        }
        base.End();
    }

}
