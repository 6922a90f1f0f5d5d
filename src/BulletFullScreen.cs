using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Straight-line piercing bullet that hits every Enemy-tagged trigger it passes and removes itself
/// after 10 s.
/// </summary>
public class BulletFullScreen : Bullet
{
    public Vector3 moveDir;
    private List<GameObject> ingoreList = new List<GameObject>();

    public BulletFullScreen()
    {
    }

    // Use this for initialization
    void Start()
    {
        Invoke("DestroyBulletSelf", 10);
    }

    // Update is called once per frame
    void Update()
    {
        // World space, so the bullet's rotation does not change its heading.
        transform.Translate(moveDir.normalized * Time.deltaTime * BulletSpeed, Space.World);
    }
    
    void DestroyBulletSelf()
    {
        Destroy(gameObject);
    }

    void OnTriggerEnter(Collider col)
    {
        // The ingore list is never filled, so this check never returns early.
        if (ingoreList.Contains(col.gameObject))
        {
            return;
        }
        if (!col.gameObject.CompareTag("Enemy"))
        {
            return;
        }
        Combat combat = col.gameObject.GetComponent<Combat>();

        if (combat == null)
        {
            return;
        }
        // The same EffectList instance goes to every enemy hit, unlike the explode bullets, which
        // clone it.
        combat.BeHitted(SenderObj, Random.Range(AttackMin, AttackMax), DamageT, EffectList);
    }
}
