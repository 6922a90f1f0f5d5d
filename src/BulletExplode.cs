/*
 * Homing projectile that, on touching its target's bounds, plays the hit effect on the target. It
 * then damages every eligible layer 9 collider found in a sphere at the target's pivot, not only
 * the target. Hits failing CheckAttackType are skipped. Each receiver gets its own random roll and
 * cloned effect list, and the bullet destroys itself after exploding.
 */
using UnityEngine;
using System.Collections.Generic;

public class BulletExplode : Bullet
{
    /// <summary>
    /// Both properties stay 0 until set; with effectAroundNum 0, the first hit ends the loop and no
    /// one is damaged.
    /// </summary>
    public int effectAroundNum { get; set; }
    public float effectRange { get; set; }

    // Use this for initialization
    void Start()
    {
       
    }

    // Update is called once per frame
    void Update()
    {
        if (TargetObj != null)
        {
            float yOffset = 0.0f;
            BoxCollider targetCollider = TargetObj.GetComponent<BoxCollider>();
            if (targetCollider != null)
            {
                yOffset = targetCollider.bounds.center.y - TargetObj.transform.position.y;
            }

            Vector3 targetPosition = new Vector3(TargetObj.transform.position.x, TargetObj.transform.position.y + yOffset, TargetObj.transform.position.z);

            if (CheckCollision()) // Hit on target
            {
                //play effect
                PlayHitEffect(targetPosition, TargetObj.transform);

                //apply damage and buff/debuff
                Explode();
                Destroy(gameObject);
            }
            else
            {
                float angle = MyUtility.AngleFromTo(transform.position, targetPosition);
                transform.rotation = Quaternion.Euler(0, 0, angle);
                transform.position = Vector3.MoveTowards(transform.position, targetPosition, Time.deltaTime * BulletSpeed);
            }
        }
        else //taget missing, turned to inactive or destroyed
        {
            Destroy(gameObject);
        }
    }

    void Explode()
    {
        int BombLayer = 1 << 9;
        // The sphere is centred on the target's pivot, not on the raised aim point used for
        // movement.
        RaycastHit[] results = Physics.SphereCastAll(TargetObj.transform.position, effectRange, Vector3.forward, float.PositiveInfinity, BombLayer);
        int targetCnt = 0;
        foreach (RaycastHit hit in results)
        {
            // Skipped hits still count toward the cap, so it limits the hits examined rather than
            // the receivers damaged.
            if (targetCnt++ >= effectAroundNum)
            {
                break;
            }
            //check type
            if(!CheckAttackType(hit.collider.gameObject))
            {
                continue;
            }

            Combat c = hit.collider.gameObject.GetComponent<Combat>();
            List<BuffDebuff> effects = new List<BuffDebuff>();
            if (EffectList != null)
            {
                foreach (BuffDebuff e in EffectList)
                {
                    effects.Add(e.CloneNew());
                }
            }
            c.BeHitted(SenderObj, Random.Range(AttackMin, AttackMax), DamageT, effects);
        }
    }
}
