using UnityEngine;

/// <summary>
/// Homing bullet that keeps following its target for 0.5 s after hitting, e.g. so a hit animation can play.
/// </summary>
[RequireComponent(typeof(BoxCollider))]
[RequireComponent(typeof(Rigidbody))]
public class BulletDelayDestroy : Bullet
{

    /// <summary>
    /// Stops the bullet from hitting again during the delay before it is destroyed.
    /// </summary>
    private bool hasHit = false;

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

            if (!hasHit && CheckCollision()) // Hit on target
            {
                hasHit = true;
                //play effect
                PlayHitEffect(targetPosition, TargetObj.transform);

                //apply damage and buff/debuff
                Combat c = TargetObj.GetComponent<Combat>();
                c.BeHitted(SenderObj, Random.Range(AttackMin, AttackMax), DamageT, EffectList);

                //delay, then destory itself
                Destroy(gameObject, 0.5f);
            }
            else
            {
                float angle = MyUtility.AngleFromTo(transform.position, targetPosition);
                transform.rotation = Quaternion.Euler(0, 0, angle);
                // After the hit, the else branch still runs, so the bullet keeps following the
                // target until destroyed.
                transform.position = Vector3.MoveTowards(transform.position, targetPosition, Time.deltaTime * BulletSpeed);
            }
        }
        else //taget missing, turned to inactive or destroyed
        {
            Destroy(gameObject);
        }
    }
}
