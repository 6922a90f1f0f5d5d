using UnityEngine;

/// <summary>
/// Sends WuDi to the receiver on Start and WuDiDone on End, before the base finishes; a null
/// receiver gets no messages.
/// </summary>
public class BuffWuDi : BuffDebuff
{

    // Use this for initialization
    public override void Start()
    {
        base.Start();
        if (reciever != null)
        {
            reciever.SendMessage("WuDi");
        }
    }

    public override void End()
    {
        if (reciever != null)
        {
            reciever.SendMessage("WuDiDone");
        }
        base.End();
    }
}
