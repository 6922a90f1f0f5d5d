/*
 * Raises both maximum and current health by 400 once, at start.
 */
using UnityEngine;
using Spine;

public class MinBingControl22:MinBingControl
{
	protected override void Start()
    {
        base.Start();
        combat.OrigiHealth += 400;
        combat.Health += 400;
    }
}
