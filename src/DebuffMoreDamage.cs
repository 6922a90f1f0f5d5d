using UnityEngine;

/// <summary>
/// Increases the damage the receiver takes. Start sends MoreDamagePercent and MoreDamage, and End
/// sends the matching Done messages with the same values, so the receiver can undo exactly what was
/// added. A zero value sends nothing for its kind.
/// </summary>
public class DebuffMoreDamage : BuffDebuff {
    protected float percent;
    protected int damage;
    // Use this for initialization
    public override void Start()
    {
        base.Start();
        if (reciever != null)
        {
            if (percent != 0) {
                reciever.SendMessage("MoreDamagePercent", percent);
            }
            if (damage != 0)
            {
                reciever.SendMessage("MoreDamage", damage);
            }
        }
    }

    public override void End()
    {
        if (reciever != null)
        {
            if (percent != 0)
            {
                reciever.SendMessage("MoreDamagePercentDone", percent);
            }
            if (damage != 0)
            {
                reciever.SendMessage("MoreDamageDone", damage);
            }
        }
        base.End();
    }

}
