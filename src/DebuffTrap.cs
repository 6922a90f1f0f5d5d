/*
 * Trap debuff that messages its receiver with Trap after the base Start, and with TrapDone before
 * the base End.
 */
using UnityEngine;

public class DebuffTrap : BuffDebuff
{
    public DebuffTrap()
    {

    }

    public override void Start()
    {
        base.Start();
        if (reciever != null)
        {
            reciever.SendMessage("Trap");
        }
    }

    public override void End()
    {
        if (reciever != null)
        {
            reciever.SendMessage("TrapDone");
        }
        base.End();
    }
}
