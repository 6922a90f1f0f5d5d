using UnityEngine;

/// <summary>
/// BuffWuDi effect whose only setting is the duration from the constructor.
/// </summary>
public class BuffDebuff21 : BuffWuDi
{
    
    public BuffDebuff21(float time)
    {
        lastedTime = time;
    }
	
}
