using UnityEngine;

/// <summary>
/// Stun effect that takes only its duration from the constructor.
/// </summary>
public class BuffDebuffDaXueGuai : DebuffStun
{
    public BuffDebuffDaXueGuai(float time)
    {
        lastedTime = time;
    }
}
