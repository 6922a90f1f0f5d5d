/*
 * Adds one ground bomb to the base targeting. The bomb is launched from the sector muzzle at the
 * nearest layer-12 object once the cooldown has elapsed and the previous bomb no longer exists,
 * and its hit effect comes from bombPrefabEffect.
 */
using System.Collections.Generic;
using UnityEngine;

public class TurretControl12 : TurretControl
{
    [Tooltip("眩晕炸弹预设")]
    public GameObject bombPrefab;

    [Tooltip("眩晕炸弹爆炸效果预设")]
    public GameObject bombPrefabEffect;

    [Header("自有属性:")]
    [Tooltip("眩晕炸弹间隔CD")]
    public float stunBombCD = 15;
    private float stunBombTimer;

    [Tooltip("眩晕炸弹爆炸范围")]
    public float bombEffectRange = 0.75f;

    [Tooltip("眩晕炸弹爆炸影响的最大敌人数量")]
    public int bombEffectNum = 3;

    [Tooltip("眩晕炸弹伤害")]
    public int bombDamage = 150;

    [Tooltip("眩晕炸弹眩晕敌人的时间")]
    public float bombStunTime;

    private GameObject bomb;

    // Use this for initialization
    void Start()
    {
        InitSpine();
        // The full cooldown at start makes the first bomb launch on the first Update.
        stunBombTimer = stunBombCD;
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
        // Counting pauses while a bomb exists, so the interval is the cooldown plus the time the
        // bomb stays in the scene.
        if (bomb == null && stunBombTimer < stunBombCD)
        {
            stunBombTimer += Time.deltaTime;
        }
        if (bomb == null && stunBombTimer >= stunBombCD)
        {
            stunBombTimer = 0;
            Vector3 bombPos = GetBombPosition();
            Vector3 startPosWithDelta = GetShootStartWorldPos(MyUtility.AngleFromTo(transform.position, bombPos));
            bomb = Instantiate(bombPrefab, startPosWithDelta, Quaternion.identity);
            BulletGroundBomb bulletBomb = bomb.GetComponent<BulletGroundBomb>();
            bulletBomb.SenderObj = gameObject;
            bulletBomb.AttackMin = bombDamage;
            bulletBomb.AttackMax = bombDamage;
            bulletBomb.EffectNum = bombEffectNum;
            bulletBomb.EffectRange = bombEffectRange;
            // Uses the dedicated explosion prefab rather than the tower's own hitEffectPrefab.
            bulletBomb.HitEffectPrefab = bombPrefabEffect;
            bulletBomb.StartPoint = startPosWithDelta;
            bulletBomb.EndPoint = bombPos;
            bulletBomb.BulletSpeed = bulletSpeed;
            bulletBomb.AttackT = attackType;
            if (bombStunTime > 0)
            {
                List<BuffDebuff> effectList = new List<BuffDebuff>();
                BuffDebuff12 buff1 = new BuffDebuff12(bombStunTime);
                effectList.Add(buff1);
                buff1.caster = gameObject;
                bulletBomb.EffectList = effectList;
            }
        }
    }
}
