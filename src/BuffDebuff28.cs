using UnityEngine;

/// <summary>
/// DebuffFrozen effect whose duration comes from the constructor argument.
/// </summary>
public class BuffDebuff28 : DebuffFrozen
{
    public BuffDebuff28(float time)
    {
        lastedTime = time;
    }
}
