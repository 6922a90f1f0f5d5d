/*
 * Projectile that follows a cubic Bezier curve from its spawn point to the target over a fixed
 * duration, then applies its hit without any collision test. The curve is built as offsets from
 * startPoint. The first control point is fixed at Start. The end and the second control point are
 * recomputed every frame from the target's current position, so the arc bends to follow a moving
 * target.
 */
using UnityEngine;

public class BulletBezier : Bullet
{

    public Vector3 controlPoint1 = new Vector3(0, 2, 0);
    public Vector3 controlPoint2 = new Vector3(-1, 2.5f, 0);
    public float duration = 1f;

    private Vector3 startPoint;
    private Vector3 previousPoint;
    private Vector3 controlPoint_1;
    private Vector3 controlPoint_2;
    private Vector3 endPosition;

    private float passedTime;

    // Use this for initialization
    void Start()
    {
        previousPoint = startPoint = transform.position;
        controlPoint_1 = controlPoint1;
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

                // The hit lands on the frame after passedTime exceeds duration, so the last
                // UpdatePosition can run with per slightly above 1, e.g. 1.02.
                if (passedTime > duration) // Hit on target
                {
                    //play effect
                    PlayHitEffect(targetPosition, TargetObj.transform);

                    //apply damage and buff/debuff
                    Combat c = TargetObj.GetComponent<Combat>();
                    c.BeHitted(SenderObj, Random.Range(AttackMin, AttackMax), DamageT, EffectList);
                    Destroy(gameObject);
                }
                else
                {
                    //calculate control point
                    endPosition = targetPosition - startPoint;
                    controlPoint_2 = endPosition + controlPoint2;
                  
                    //update position
                    UpdatePosition();
                }
        }
        else //taget missing, turned to inactive or destroyed
        {
            Destroy(gameObject);
        }
    }

    void UpdatePosition()
    {
        passedTime += Time.deltaTime;
        float per = passedTime / duration;

        float x0 = 0;
        float x1 = controlPoint_1.x;
        float x2 = controlPoint_2.x;
        float x3 = endPosition.x;

        float y0 = 0;
        float y1 = controlPoint_1.y;
        float y2 = controlPoint_2.y;
        float y3 = endPosition.y;

        float x = Bezierat(x0, x1, x2, x3, per);
        float y = Bezierat(y0, y1, y2, y3, per);
        // d is any movement of the bullet since it was last placed, and shifting startPoint by it
        // keeps the curve anchored to the moved object; when nothing else moves the bullet, d is
        // zero.
        Vector3 d = transform.position - previousPoint;
        startPoint += d;
        Vector3 pos = startPoint + new Vector3(x, y, 0);
        transform.position = pos;

        previousPoint = pos;
    }

    /// <summary>
    /// Evaluates one coordinate of the curve: t 0 returns a, t 1 returns d, and t 0.5 returns (a +
    /// 3b + 3c + d) / 8.
    /// </summary>
    float Bezierat(float a, float b, float c, float d, float t)
    {
        //function：贝塞尔曲线 B(t) = P0 * (1 - t)^3 + 3 * P1 * t * (1 - t)^2 +3 * P2 * t2* (1 - t) + P3 * t3
        return (Mathf.Pow(1 - t, 3) * a + 3 * t * Mathf.Pow(1-t, 2) * b +
            3 * Mathf.Pow(t, 2) * (1 - t) * c + Mathf.Pow(t, 3) * d);
    }
}
