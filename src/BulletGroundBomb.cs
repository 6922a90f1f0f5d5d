/*
 * Bomb that travels from StartPoint to EndPoint along a circular arc, then waits at EndPoint until
 * an eligible layer 9 collider is near, and explodes. Movement is timed from Start. Once landed,
 * CheckBomb probes every frame with a sphere as wide as the bomb's box collider. The first passing
 * hit triggers Explode, which plays a loaded effect and damages up to EffectNum hits within
 * EffectRange.
 */
using UnityEngine;
using System.Collections.Generic;

public class BulletGroundBomb : Bullet
{
    private float startTime;
    private bool isMoving = true;
    private float journeyTime = 1.0f;

    #region properties

    public float EffectRange { get; set; }
    public int EffectNum { get; set; }
    public Vector3 StartPoint { get; set; }
    public Vector3 EndPoint { get; set; }

    #endregion properties

    // Use this for initialization
    void Start ()
    {
        startTime = Time.time;
	}
	
	// Update is called once per frame
	void Update ()
    {
        if (isMoving)
        {
            UpdateMove();
        }
        else // check collision
        {
            if (CheckBomb())
            {
                Explode();
                Destroy(gameObject);
            }
        }
	}

    void UpdateMove()
    {
        Vector3 bodyCenter = (StartPoint + EndPoint) * 0.5F;
        // Pivoting the Slerp around a point 4 units below the midpoint makes the path bulge upward
        // between the two ends.
        bodyCenter -= new Vector3(0, 4, 0);
        Vector3 startRelCenter = StartPoint - bodyCenter;
        Vector3 endRelCenter = EndPoint - bodyCenter;

        // Slerp clamps t to the range 0 to 1, so the bomb stops at EndPoint; with journeyTime 1
        // and BulletSpeed 2 it lands after 0.5 s.
        float fracComplete = (Time.time - startTime) / journeyTime * BulletSpeed;
        transform.position = Vector3.Slerp(startRelCenter, endRelCenter, fracComplete);
        transform.position += bodyCenter;
        // Unity's Vector3 equality is approximate, so the clamped end position matches and
        // movement stops.
        if (transform.position == EndPoint)
        {
            isMoving = false;
        }
    }

    bool CheckBomb()
    {
        int BombLayer = 1 << 9;
        RaycastHit[] results;
        BoxCollider collider = GetComponent<BoxCollider>();
        // Uses the width of the box bounds as the radius; the sweep runs along +z with no distance
        // limit.
        results = Physics.SphereCastAll(transform.position, collider.bounds.size.x, Vector3.forward, float.PositiveInfinity, BombLayer);
        foreach (RaycastHit hit in results)
        {
            //check type
            if (CheckAttackType(hit.collider.gameObject))
            {
                return true;
            }
        }
        return false;
    }

    void Explode()
    {
        //play the explode effect
        PlayExplodeEffect();

        int BombLayer = 1 << 9;
        RaycastHit[] results = Physics.SphereCastAll(transform.position, EffectRange, Vector3.forward, float.PositiveInfinity, BombLayer);
        int targetCnt = 0;
        foreach (RaycastHit hit in results)
        {
            if (targetCnt++ >= EffectNum)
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

    void PlayExplodeEffect()
    {
        GameObject go = Resources.Load<GameObject>("Effects/Common/ST_a_5_exp");
        Instantiate(go, transform.position, go.transform.rotation);
    }
}
