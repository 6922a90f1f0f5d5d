using UnityEngine;

/// <summary>
/// Slow with a visual. Start sends the inherited SlowDown and spawns an effect prefab at the
/// receiver's collider center, scaled to its width. Refresh rewinds that effect's particles along
/// with the timer. End destroys the effect before SlowDownDone is sent.
/// </summary>
public class BuffDebuff37 : DebuffSlow
{
    private GameObject effectObj;
    public BuffDebuff37(float slow, float time)
    {
        slowPercent = slow;
        lastedTime = time;
    }

    public override void Start()
    {
        base.Start();
        if (reciever != null)
        {
            GameObject effectPrefab = Resources.Load<GameObject>("Effects/Common/AT_a_4_jiansu");
            BoxCollider recieverCollider = reciever.GetComponent<BoxCollider>();
            effectObj = GameObject.Instantiate(effectPrefab, recieverCollider.bounds.center, Quaternion.identity, reciever.transform);
            // Scale equals the collider width, so a width of 1.5 gives 1.5 on each axis.
            float effectSize = recieverCollider.bounds.size.x;
            effectObj.transform.localScale = new Vector3(effectSize, effectSize, effectSize);
        }
    }

    public override void End()
    {
        if (effectObj != null)
        {
            GameObject.Destroy(effectObj);
        }
        base.End();
    }

    public override void Refresh()
    {
        base.Refresh();
        if (effectObj != null)
        {
            ParticleSystem effectParticle = effectObj.GetComponent<ParticleSystem>();
            effectParticle.time = 0;
        }
    }
}
