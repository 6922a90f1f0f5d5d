using UnityEngine;

/// <summary>
/// Boosts attack by a percent and also adds attack range. On Start, AddRange is sent after the
/// inherited attack message; on End, AddRangeDone goes out before them. The flat amount stays zero,
/// so only the percent message is sent.
/// </summary>
class BuffDebuff16 : BuffAddAttack {

    private float addedRange;
    public BuffDebuff16(float range, float attackPercent, float time)
    {
        lastedTime = time;
        addedPercent = attackPercent;
        addedRange = range;
    }
    
    public override void Start()
    {
        base.Start();
        if (reciever != null)
        {
            reciever.SendMessage("AddRange",addedRange);
        }
    }

    public override void End()
    {
        if (reciever != null)
        {
            reciever.SendMessage("AddRangeDone", addedRange);
        }
        base.End();
    }

}
