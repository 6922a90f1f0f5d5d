/*
 * Stun debuff that messages Stun to the receiver and hangs an effect above it, then on End
 * messages StunDone and removes the effect before the base End.
 */
using UnityEngine;

public class DebuffStun : BuffDebuff
{
    GameObject yun;
    public DebuffStun()
    {
    }

    public override void Start()
    {
        base.Start();
        if (reciever != null)
        {
            reciever.SendMessage("Stun");
            BoxCollider collider = reciever.GetComponent<BoxCollider>();
            GameObject prefab = Resources.Load<GameObject>("Effects/Common/ST_b_3_xuanyun");
            // The receiver needs a BoxCollider and a Renderer here; the effect sits 0.3 above the
            // collider height, follows the receiver as its child, and scales to half its width,
            // e.g. 1 for a width of 2.
            yun = Object.Instantiate(prefab, reciever.transform.position + new Vector3(0, collider.bounds.size.y + 0.3f, -1.0f), prefab.transform.rotation, reciever.transform);
            float scale = collider.bounds.size.x / 2;
            yun.transform.localScale = new Vector3(scale, scale, scale);
            yun.GetComponent<Renderer>().sortingOrder = reciever.GetComponent<Renderer>().sortingOrder;
        }
    }

    public override void End()
    {
        if (reciever != null)
        {
            reciever.SendMessage("StunDone");
            if (yun != null)
            {
                Object.Destroy(yun);
            }
        }
        base.End();
    }
}
