using UnityEngine;
using Spine;

public class MinBingControl23:MinBingControl
{
	private float healthTimeCounter;
    public float healthSelfCD = 15f;
    public int healthSelfValue = 50;

    protected override void Start()
    {
        base.Start();
        // Starts ready so the first heal can happen immediately.
        healthTimeCounter = healthSelfCD;
    }


    // 回血
    protected override void UpdateSelf()
    {
        if (healthTimeCounter < healthSelfCD)
        {
            healthTimeCounter += Time.deltaTime;
        }

        // Heals 50 whenever health drops below 70, at most once every 15 s by default; the Health
        // setter caps it at the maximum.
        if (combat.Health < 70 && healthTimeCounter >= healthSelfCD)
        {
            combat.Health += healthSelfValue;
            healthTimeCounter = 0;
        }
    }
}
