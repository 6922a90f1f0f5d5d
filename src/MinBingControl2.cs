using UnityEngine;
using Spine;

public class MinBingControl2:MinBingControl
{
	private bool justDodge;

	protected override void Start()
    {
        base.Start();
        combat.AddDodgeCallBack(dodgeCb);
        combat.AddHitCallBack(hitCb);
    }

    /// <summary>
    /// A dodge adds 40 to both attack bounds until the soldier's next attack.
    /// </summary>
    private void dodgeCb(GameObject sender, GameObject attacker)
    {
        // Further dodges before then add nothing more.
        if (!justDodge)
        {
            combat.AttackMax += 40;
            combat.AttackMin += 40;
        }
        justDodge = true;
    }

    private void hitCb(GameObject sender)
    {
        // The flag prevents subtracting the bonus twice.
        if (justDodge)
        {
            combat.AttackMax -= 40;
            combat.AttackMin -= 40;
            justDodge = false;
        }
    }
}
