using UnityEngine;

/// <summary>
/// Frozen effect with its duration supplied to the constructor.
/// </summary>
public class BuffDebuffItem1 : DebuffFrozen {
    public BuffDebuffItem1(float time)
    {
        lastedTime = time;
    }
}
