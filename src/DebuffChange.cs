using UnityEngine;

/// <summary>
/// Sends Change on Start and ChangeDone on End, before the base finishes the effect; no messages go
/// out without a receiver.
/// </summary>
public class DebuffChange : BuffDebuff
{

    // Use this for initialization
    public override void Start()
    {
        base.Start();
        if (reciever != null)
        {
            reciever.SendMessage("Change");
        }
    }

    public override void End()
    {
        if (reciever != null)
        {
            reciever.SendMessage("ChangeDone");
        }
        base.End();
    }
}
