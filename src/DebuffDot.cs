using UnityEngine;

/// <summary>
/// Deals damage in ticks: every eachTime seconds (one by default), it sends DotDamage with itself
/// so the receiver can read damage.
/// </summary>
public class DebuffDot : BuffDebuff
{
    public int damage;

    private float dotTimeCounter;

    protected float eachTime = 1;

    public override void Update()
    {
        base.Update();
        dotTimeCounter += Time.deltaTime;
        if(dotTimeCounter >= eachTime)
        {
            // Resetting to zero drops the overflow: with eachTime 1 and 0.3-second frames, ticks
            // land at 1.2 and 2.4.
            dotTimeCounter = 0;
            // Apply damage
            if(reciever != null)
            {
                reciever.SendMessage("DotDamage", this);
            }
        }

    }
}
