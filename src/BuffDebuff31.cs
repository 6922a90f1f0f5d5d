using UnityEngine;

/// <summary>
/// Damage-over-time effect set only by tick interval, damage and duration.
/// </summary>
public class BuffDebuff31 : DebuffDot
{
    
    public BuffDebuff31(float each, int dam, float time)
    {
        eachTime = each;
        damage = dam;
        lastedTime = time;
    }
	
}
