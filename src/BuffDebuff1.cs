/*
 * Damage-over-time effect that shows an effect prefab from Resources on the receiver while it
 * lasts. The prefab is centered on the receiver's BoxCollider and removed on End. Tick interval,
 * damage and duration come from the constructor.
 */
using UnityEngine;

public class BuffDebuff1 : DebuffDot
{
    private GameObject zhua;
    public BuffDebuff1(float each, int dam, float time)
    {
        eachTime = each;
        damage = dam;
        lastedTime = time;
    }

    public override void Start()
    {
        base.Start();
        if(reciever != null)
        {
            GameObject zhuaPrefab = Resources.Load<GameObject>("Effects/Common/GT_b_5_zhuahen");
            BoxCollider recieverCollider = reciever.GetComponent<BoxCollider>();
            Vector3 effectPos = recieverCollider.bounds.center;
            // Parented to the receiver so the effect follows it.
            zhua = GameObject.Instantiate(zhuaPrefab, effectPos, zhuaPrefab.transform.rotation, reciever.transform);
            // Scale is a quarter of the collider width, so a width of 2 gives 0.5 on every axis.
            float zhuaSize = recieverCollider.bounds.size.x / 4;
            zhua.transform.localScale = new Vector3(zhuaSize, zhuaSize, zhuaSize);
        }
    }

    public override void End()
    {
        if(reciever != null && zhua != null)
        {
            GameObject.Destroy(zhua);
        }
        base.End();
    }
}
