using UnityEngine;

/// <summary>
/// Damage-over-time effect that also slows the receiver and shows an effect prefab on it. Start
/// sends SlowDown and spawns the effect at the height of the receiver's collider center. End sends
/// SlowDownDone with the same amount and removes the effect before the base finishes. CloneNew
/// builds a fresh copy with the same settings and caster.
/// </summary>
public class BuffDebuff27 : DebuffDot
{
    private float slow;
    private GameObject effect;

    public BuffDebuff27(float each, int dam, float slowp, float time)
    {
        eachTime = each;
        damage = dam;
        slow = slowp;
        lastedTime = time;
    }

    public override void Start()
    {
        base.Start();
        if (reciever != null)
        {
            reciever.SendMessage("SlowDown", slow);
            GameObject effectPrefab = Resources.Load<GameObject>("Effects/Common/MT_a_4_fire");
            float heightOffset = 0;
            BoxCollider recieverCollider = reciever.GetComponent<BoxCollider>();
            if(recieverCollider != null)
            {
                // The offset lifts the effect from the pivot to the collider center: pivot y 1 and
                // center y 2.5 give 1.5. With no collider, the effect stays at the pivot.
                heightOffset = recieverCollider.bounds.center.y - reciever.transform.position.y;
            }
            Vector3 effectPos = new Vector3(reciever.transform.position.x, reciever.transform.position.y + heightOffset, reciever.transform.position.z);
            // Parented to the receiver so it follows it and End can remove it.
            effect = GameObject.Instantiate(effectPrefab, effectPos, effectPrefab.transform.rotation,reciever.transform);
        }
    }
    public override void End()
    {
        if (reciever != null)
        {
            reciever.SendMessage("SlowDownDone", slow);
            if (effect != null)
                GameObject.Destroy(effect);
        }
        base.End();
    }

    public override BuffDebuff CloneNew()
    {
        BuffDebuff27 newbuff = new BuffDebuff27(this.eachTime, this.damage, this.slow, this.lastedTime);
        newbuff.caster = this.caster;
        return newbuff;
    }
}
