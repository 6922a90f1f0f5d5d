/*
 * Base projectile that homes on TargetObj each frame until its box bounds overlap the target's. On
 * a hit it spawns the hit effect on the target and deals one random damage roll with the effect
 * list through the target's Combat. It then destroys itself. Subclasses set the public properties
 * after spawning and reuse CheckCollision, PlayHitEffect and CheckAttackType. A missing target
 * destroys the bullet on the next Update.
 */
using UnityEngine;
using System.Collections.Generic;

[RequireComponent(typeof(BoxCollider))]
[RequireComponent(typeof(Rigidbody))]
public class Bullet : MonoBehaviour
{
    public GameObject SenderObj { get; set; }
    public GameObject TargetObj { get; set; }
    public int AttackMin { get; set; }
    public int AttackMax { get; set; }
    public DamageType DamageT { get; set; }
    public AttackType AttackT { get; set; }
    public float BulletSpeed { get; set; }
    public GameObject HitEffectPrefab { get; set; }
    public List<BuffDebuff> EffectList { get; set; }

    void Start()
    {
    }

    void Update()
    {
        if(TargetObj != null)
        {
            float yOffset = 0.0f;
            BoxCollider targetCollider = TargetObj.GetComponent<BoxCollider>();
            if(targetCollider != null)
            {
                // Aims at the collider's centre height instead of the pivot: a pivot at y 0 with a
                // bounds centre at y 0.8 gives an offset of 0.8.
                yOffset = targetCollider.bounds.center.y - TargetObj.transform.position.y;
            }

            Vector3 targetPosition = new Vector3(TargetObj.transform.position.x, TargetObj.transform.position.y + yOffset, TargetObj.transform.position.z);

            if(CheckCollision()) // Hit on target
            {
                //play effect
                PlayHitEffect(targetPosition, TargetObj.transform);

                //apply damage and buff/debuff
                Combat c = TargetObj.GetComponent<Combat>();
                // Random.Range with int arguments excludes the upper bound, so AttackMin 5 and
                // AttackMax 10 yields 5 to 9.
                c.BeHitted(SenderObj, Random.Range(AttackMin, AttackMax), DamageT, EffectList);
                Destroy(gameObject);
            }
            else
            {
                // Only the z rotation is set, so the bullet turns in the XY plane to face the aim
                // point.
                float angle = MyUtility.AngleFromTo(transform.position, targetPosition);
                transform.rotation = Quaternion.Euler(0, 0, angle);
                // Speed scales by frame time, so the distance covered per second does not depend on frame rate.
                transform.position = Vector3.MoveTowards(transform.position, targetPosition, Time.deltaTime * BulletSpeed);
            }
        }
        else //taget missing, turned to inactive or destroyed
        {
            Destroy(gameObject);
        }
    }

    /// <summary>
    /// Overlap is tested on axis-aligned bounds every frame rather than through physics callbacks;
    /// if either object has no BoxCollider, it never counts as a hit.
    /// </summary>
    protected bool CheckCollision()
    {
        if (TargetObj != null)
        {
            BoxCollider targetCollider = TargetObj.GetComponent<BoxCollider>();
            BoxCollider selfCollider = GetComponent<BoxCollider>();
            if (targetCollider == null || selfCollider == null)
            {
                return false;
            }
            return targetCollider.bounds.Intersects(selfCollider.bounds);
        }
        return false;
    }

    protected void PlayHitEffect(Vector3 pos, Transform parent = null)
    {
        if (HitEffectPrefab != null)
        {
            if (parent == null)
            {
                Instantiate(HitEffectPrefab, pos, HitEffectPrefab.transform.rotation);
            }
            else
            {
                Instantiate(HitEffectPrefab, pos, HitEffectPrefab.transform.rotation, parent);
            }
        }
    }

    protected bool CheckAttackType(GameObject obj)
    {
        EnemyControl control = obj.GetComponent<EnemyControl>();
        // Fails only when the object has EnemyControl and shares no bits with AttackT: AttackT 3
        // against characterType 4 gives 0 and fails, while objects without EnemyControl always
        // pass.
        if (control != null && ((int)AttackT & (int)control.characterType) == 0)
        {
            return false;
        }
        return true;
    }
}
