using UnityEngine;

/// <summary>
/// Stun effect whose duration is the constructor's single argument.
/// </summary>
public class BuffDebuff3 : DebuffStun
{
    public BuffDebuff3(float time)
    {
        lastedTime = time;
    }
}
