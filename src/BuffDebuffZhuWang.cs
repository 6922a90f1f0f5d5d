using UnityEngine;

/// <summary>
/// Damage-over-time effect that sends Trap on Start and TrapDone on End. Meanwhile it shows a
/// caller-supplied effect prefab on the receiver. The effect is parented to the receiver and
/// destroyed on End before the base finishes.
/// </summary>
public class BuffDebuffZhuWang : DebuffDot {
    GameObject effect;
    GameObject effectPrefab;
    public BuffDebuffZhuWang(float each, int dam, float time, GameObject effectPre)
    {
        eachTime = each;
        damage = dam;
        lastedTime = time;
        effectPrefab = effectPre;
    }

    public override void Start()
    {
        base.Start();
        if(reciever != null)
        {
            reciever.SendMessage("Trap");
            BoxCollider recieverCollider = reciever.GetComponent<BoxCollider>();
            // Placed half the collider height above the pivot and one unit lower on z: a height of
            // 2 puts it at y+1 and z−1.
            effect = GameObject.Instantiate(effectPrefab, reciever.transform.position+new Vector3(0,recieverCollider.bounds.size.y/2,-1f), Quaternion.identity, reciever.transform);
        }
    }

    public override void End()
    {
        if(reciever != null)
        {
            reciever.SendMessage("TrapDone");
            if (effect != null)
                GameObject.Destroy(effect);
        }
        base.End();
    }
}
