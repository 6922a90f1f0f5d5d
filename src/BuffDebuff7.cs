using UnityEngine;

/// <summary>
/// Increases the damage the receiver takes by a percent, shown by two effect prefabs centered on
/// its BoxCollider and parented to it. Update runs the base timer, then layers both visuals around
/// the receiver's renderer each frame. End destroys both visuals before the inherited undo
/// messages.
/// </summary>
public class BuffDebuff7 : DebuffMoreDamage {
    GameObject effect;
    GameObject glow;
    public BuffDebuff7(float damagepercent, float time)
    {
        percent = damagepercent;
        lastedTime = time;
    }

    public override void Start()
    {
        base.Start();
        if(reciever != null)
        {
            
            GameObject effectPrefab = Resources.Load<GameObject>("Effects/Common/MT_b_4_zuzhou");
            BoxCollider recieverCollider = reciever.GetComponent<BoxCollider>();
            effect = GameObject.Instantiate(effectPrefab, recieverCollider.bounds.center, effectPrefab.transform.rotation, reciever.transform);
            // Sizes scale with the collider width: a width of 2 gives the effect 1 and, further
            // below, the glow 1.25.
            float size = recieverCollider.bounds.size.x / 2;
            effect.transform.localScale = new Vector3(size, size, size);
            GameObject glowPrefab = Resources.Load<GameObject>("Effects/Common/play_effect_MT_b_4_glow");
            glow = GameObject.Instantiate(glowPrefab, recieverCollider.bounds.center, glowPrefab.transform.rotation, reciever.transform);
            float glowSize = recieverCollider.bounds.size.x / 1.6f;
            glow.transform.localScale = new Vector3(glowSize, glowSize, glowSize);
        }
    }
    public override void Update()
    {
        base.Update();
        ParticleSystem particle = effect.GetComponent<ParticleSystem>();
        // Sorting is recomputed every frame so it follows the receiver: order 10 puts the effect
        // at 11, in front, and the glow at 9, behind.
        particle.GetComponent<Renderer>().sortingOrder =  reciever.GetComponent<Renderer>().sortingOrder + 1;
        glow.GetComponent<Renderer>().sortingOrder = reciever.GetComponent<Renderer>().sortingOrder - 1;
    }

    public override void End()
    {
        if (reciever != null)
        {
            if (effect != null)
                GameObject.Destroy(effect);
            if (glow != null)
                GameObject.Destroy(glow);
        }
        base.End();
    }
}
