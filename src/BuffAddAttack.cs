/*
 * Boosts attack by sending the receiver a flat and a percent increase on Start. On End it sends
 * matching "Done" messages with the same amounts. An amount left at zero is never sent, and
 * subclasses set the amounts in their constructors.
 */
using UnityEngine;

class BuffAddAttack : BuffDebuff {
    protected int addedDamage;
    protected float addedPercent;

    // Use this for initialization
    public override void Start()
    {
        base.Start();
        if (reciever != null)
        {
            if (addedDamage != 0)
            {
                reciever.SendMessage("AddAttack", addedDamage);
            }
            if (addedPercent != 0)
            {
                reciever.SendMessage("AddAttackPercent", addedPercent);
            }
        }
    }


    /// <summary>
    /// The undo messages go out before base.End marks the effect finished and destroys it.
    /// </summary>
    public override void End()
    {
        if (reciever != null)
        {
            if (addedDamage != 0)
            {
                reciever.SendMessage("AddAttackDone", addedDamage);
            }
            if (addedPercent != 0)
            {
                reciever.SendMessage("AddAttackPercentDone", addedPercent);
            }
        }
        base.End();
    }
}
