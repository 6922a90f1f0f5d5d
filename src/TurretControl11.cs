/*
 * Adds two independent ground bombs to the base targeting and shooting, each on its own cooldown
 * and aimed at the nearest layer-12 object found by GetBombPosition. Each bomb is a
 * BulletGroundBomb set up with fixed damage, area and hit limit, plus an optional BuffDebuff11
 * built from its stun time. A bomb's cooldown counts only while its previous bomb object no longer
 * exists, so each slot has at most one bomb out at a time.
 */
using System.Collections.Generic;
using UnityEngine;

public class TurretControl11 : TurretControl
{
    [Tooltip("眩晕炸弹1预设")]
    public GameObject bombPrefab;

    [Tooltip("眩晕炸弹2预设")]
    public GameObject bombPrefab1;

    [Header("自有属性:")]
    [Tooltip("眩晕炸弹1间隔CD")]
    public float stunBombCD=15;
    /// <summary>
    /// Starts at the full cooldown, so the first bomb launches on the first Update.
    /// </summary>
    private float stunBombTimer;

    [Tooltip("眩晕炸弹爆炸范围")]
    public float bombEffectRange=0.75f;

    [Tooltip("眩晕炸弹爆炸影响的最大敌人数量")]
    public int bombEffectNum=5;

    [Tooltip("眩晕炸弹伤害")]
    public int bombDamage=100;

    [Tooltip("眩晕炸弹眩晕敌人的时间")]
    public float bombStunTime=3f;

    [Tooltip("眩晕炸弹2间隔CD")]
    public float stunBombCD1 = 40;
    private float stunBombTimer1;

    [Tooltip("眩晕炸弹2爆炸范围")]
    public float bombEffectRange1 = 0.75f;

    [Tooltip("眩晕炸弹2爆炸影响的最大敌人数量")]
    public int bombEffectNum1 = 100;

    [Tooltip("眩晕炸弹2伤害")]
    public int bombDamage1 = 300;

    /// <summary>
    /// Defaults to 0, which leaves the second bomb without an effect list unless it is set in the
    /// inspector.
    /// </summary>
    [Tooltip("眩晕炸弹2眩晕敌人的时间")]
    public float bombStunTime1;

    private GameObject bomb;
    private GameObject bomb1;

    // Use this for initialization
    void Start()
    {
        // These Start and Update methods take the place of the base class's, so they repeat its
        // InitSpine call and FindTarget step.
        InitSpine();
        stunBombTimer = stunBombCD;
        stunBombTimer1 = stunBombCD1;
    }

    // Update is called once per frame
    void Update()
    {
        if (isAttackAble)
        {
            FindTarget();
        }
        CheckBomb();
    }

    /// <summary>
    /// 检查眩晕炸弹
    /// </summary>
    private void CheckBomb()
    {
        // The timer runs only while no bomb exists. With a 15 s cooldown and a bomb that stays 2
        // s, launches come about 17 s apart.
        if (bomb == null && stunBombTimer < stunBombCD)
        {
            stunBombTimer += Time.deltaTime;
        }
        if (bomb == null && stunBombTimer >= stunBombCD)
        {
            stunBombTimer = 0;
            Vector3 bombPos = GetBombPosition();
            // The angle from the tower pivot to the bomb point picks the muzzle offset for that
            // sector.
            Vector3 startPosWithDelta = GetShootStartWorldPos(MyUtility.AngleFromTo(transform.position, bombPos));
            bomb = Instantiate(bombPrefab, startPosWithDelta, Quaternion.identity);
            BulletGroundBomb bulletBomb = bomb.GetComponent<BulletGroundBomb>();
            bulletBomb.SenderObj = gameObject;
            // Min and max are equal, so every hit deals exactly bombDamage.
            bulletBomb.AttackMin = bombDamage;
            bulletBomb.AttackMax = bombDamage;
            bulletBomb.EffectNum = bombEffectNum;
            bulletBomb.EffectRange = bombEffectRange;
            bulletBomb.HitEffectPrefab = hitEffectPrefab;
            bulletBomb.StartPoint = startPosWithDelta;
            bulletBomb.EndPoint = bombPos;
            bulletBomb.BulletSpeed = bulletSpeed;
            bulletBomb.AttackT = attackType;

            if (bombStunTime > 0)
            {
                List<BuffDebuff> effectList = new List<BuffDebuff>();
                BuffDebuff11 buff1 = new BuffDebuff11(bombStunTime);
                effectList.Add(buff1);
                buff1.caster = gameObject;
                bulletBomb.EffectList = effectList;
            }
        }


        if (bomb1 == null && stunBombTimer1 < stunBombCD1)
        {
            stunBombTimer1 += Time.deltaTime;
        }
        if (bomb1 == null && stunBombTimer1 >= stunBombCD1)
        {
            stunBombTimer1 = 0;
            // The second bomb lands half a unit off in x and y from the nearest object.
            Vector3 bombPos = GetBombPosition() + new Vector3(0.5f,0.5f,0);
            Vector3 startPosWithDelta = GetShootStartWorldPos(MyUtility.AngleFromTo(transform.position, bombPos));
            bomb1 = Instantiate(bombPrefab1, startPosWithDelta, Quaternion.identity);

            BulletGroundBomb bulletBomb = bomb1.GetComponent<BulletGroundBomb>();
            bulletBomb.SenderObj = gameObject;
            bulletBomb.AttackMin = bombDamage1;
            bulletBomb.AttackMax = bombDamage1;
            bulletBomb.EffectNum = bombEffectNum1;
            bulletBomb.EffectRange = bombEffectRange1;
            bulletBomb.HitEffectPrefab = hitEffectPrefab;
            bulletBomb.StartPoint = startPosWithDelta;
            bulletBomb.EndPoint = bombPos;
            bulletBomb.BulletSpeed = bulletSpeed;
            bulletBomb.AttackT = attackType;
            if (bombStunTime1 > 0)
            {
                
                List<BuffDebuff> effectList = new List<BuffDebuff>();
                BuffDebuff11 buff1 = new BuffDebuff11(bombStunTime1);
                effectList.Add(buff1);
                buff1.caster = gameObject;
                bulletBomb.EffectList = effectList;

            }
        }

    }
}
