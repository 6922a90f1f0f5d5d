/*
 * Never stops to fight: both FightReady and Fighting keep walking the path, as Moving does.
 */
using UnityEngine;
using Spine.Unity;
using Spine;

[RequireComponent(typeof(Combat))]
public class EnemyControl2 : EnemyControl
{
    protected override void UpdateFightReady()
    {
        base.UpdateMoving();
    }

    protected override void UpdateFighting()
    {
        base.UpdateMoving();
    }
}
