using UnityEngine;

/// <summary>
/// Flat attack boost that shows an effect prefab centered on the receiver's BoxCollider while it
/// lasts. Refresh restarts both the timer and the particle playback. End removes the effect before
/// the inherited undo messages are sent.
/// </summary>
class BuffDebuff36 : BuffAddAttack
{
    private GameObject effectObj;
    public BuffDebuff36(int damage, float time)
    {
        addedDamage = damage;
        lastedTime = time;
    }

    public override void Start()
    {
        base.Start();
        if(reciever != null)
        {
            GameObject effectPrefab = Resources.Load<GameObject>("Effects/Common/AT_a_5_kuangre");
            BoxCollider recieverCollider = reciever.GetComponent<BoxCollider>();
            // Parented to the receiver, so the visual follows it until End destroys it.
            effectObj = GameObject.Instantiate(effectPrefab, recieverCollider.bounds.center, Quaternion.identity, reciever.transform);
        }
    }

    public override void End()
    {
        if(effectObj != null)
        {
            GameObject.Destroy(effectObj);
        }
        base.End();
    }

    public override void Refresh()
    {
        base.Refresh();
        if(effectObj != null)
        {
            ParticleSystem effectParticle = effectObj.GetComponent<ParticleSystem>();
            // Rewinding playback to zero keeps the visual in step with the restarted timer.
            effectParticle.time = 0;
        }
    }
}
