/*
 * Projectile that hops in one or more parabolic arcs from its spawn point to a point fixed at
 * Start just above the target. After duration seconds it explodes there. The explosion hits a
 * capped number of layer 9 colliders that pass CheckAttackType, each with its own damage roll and
 * freshly cloned effects. Later target movement does not change the landing point, but losing the
 * target still destroys the bullet without an explosion.
 */
using UnityEngine;
using System.Collections.Generic;

public class BulletCurveExplode : Bullet
{
    public int effectAroundNum = 100;
    public float effectRange = 0.7f;
    public float heitht = 1.5f;
    public int jumps = 1;
    public float duration = 1f;

    private Vector3 startPoint;
    private Vector3 previousPoint;
    private Vector3 deltaPoint;
    private Vector3 explodePoint;

    private float passedTime;

    // Use this for initialization
    void Start()
    {
        // A target gone before the first frame leaves Update to destroy the bullet.
        if (TargetObj == null)
        {
            return;
        }
        previousPoint = startPoint = transform.position;
        explodePoint = TargetObj.transform.position + new Vector3(0, 0.3f, 0);
        deltaPoint = explodePoint - startPoint;
    }

    // Update is called once per frame
    void Update()
    {
        if (TargetObj != null)
        {
            if (passedTime > duration) // Hit on target
            {
                PlayHitEffect(explodePoint, null);
                Explode();
                Destroy(gameObject);
            }
            else
            {
                UpdatePosition();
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
        // SphereCastAll sweeps the sphere from explodePoint along +z with no distance limit, so it
        // reports layer 9 colliders anywhere along that path.
        RaycastHit[] results = Physics.SphereCastAll(explodePoint, effectRange, Vector3.forward, float.PositiveInfinity, BombLayer);
        int targetCnt = 0;
        foreach (RaycastHit hit in results)
        {
            // The counter rises for every hit, including those skipped by the type check, so
            // effectAroundNum caps the hits examined: with 2, the third hit ends the loop.
            if (targetCnt++ >= effectAroundNum)
            {
                break;
            }
            //check type
            if (!CheckAttackType(hit.collider.gameObject))
            {
                continue;
            }
            Combat c = hit.collider.gameObject.GetComponent<Combat>();
            List<BuffDebuff> effects = new List<BuffDebuff>();
            if (EffectList != null)
            {
                foreach (BuffDebuff e in EffectList)
                {
                    // Each target gets its own copies, so effect instances are not shared between
                    // receivers.
                    effects.Add(e.CloneNew());
                }
            }
            c.BeHitted(SenderObj, Random.Range(AttackMin, AttackMax), DamageT, effects);
        }
    }

    protected void UpdatePosition()
    {
        passedTime += Time.deltaTime;
        float per = passedTime / duration;

        //jumps 跳动次数
        float originalJumps = per * jumps;
        float jumpFrac = fmodf(originalJumps, 1f);
        //function：一元二次方程 H * 4x(1-x)
        float height = heitht * 4 * jumpFrac * (1 - jumpFrac);

        height += deltaPoint.y * per;
        float x = deltaPoint.x * per;

        //update start point
        Vector3 d = transform.position - previousPoint;
        startPoint += d;
        Vector3 pos = startPoint + new Vector3(x, height, 0);
        transform.position = pos;

        previousPoint = pos;
    }

    private float fmodf(float a, float b)
    {
        return (a % b);
    }
}
