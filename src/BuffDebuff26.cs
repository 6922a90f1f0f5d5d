using UnityEngine;

/// <summary>
/// DebuffChange effect whose only setting is the duration passed in.
/// </summary>
public class BuffDebuff26 : DebuffChange
{
    public BuffDebuff26(float time)
    {
        lastedTime = time;
    }
}
