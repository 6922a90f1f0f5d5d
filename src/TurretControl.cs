/*
 * Base tower behaviour. Each frame FindTarget picks a live enemy on layer 9 within attackDistance
 * and keeps it while it stays attackable and in range, calling Attack whenever the accumulated
 * deltaTime reaches attackSpeed. Attack plays a direction-specific Spine animation and shoot
 * effect, spawns a Bullet carrying the tower's damage settings, and plays the shot sound. The
 * aiming angle is turned into one of eight 45° sectors that index shootDeltaPoints and
 * shootAniNames. The interface methods let other code scale range and attack or pause targeting,
 * with each Add call undone by its Done partner given the same argument. Clicking the tower opens
 * a TowerOperation panel and reports the prefab name to FightScene.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.EventSystems;
using Spine;
using Spine.Unity;
/// <summary>
/// 炮塔控制类基类
/// </summary>
public class TurretControl : MonoBehaviour, IAddRange, IAddAttack, ITrap, IPointerClickHandler
{
    /// <summary>
    /// 炮塔名称
    /// </summary>
    [Header("通用属性:")]
    [Tooltip("炮塔名称")]
    public string turretName;
    /// <summary>
    /// 炮塔点击后文字介绍
    /// </summary>
    [Tooltip("炮塔描述")]
    public string turretDescription;
    /// <summary>
    /// 炮塔品质
    /// </summary>
    [Tooltip("炮塔品质")]
    public TowerQuality quality;
    /// <summary>
    /// 炮塔类型
    /// </summary>
    [Tooltip("炮塔类型")]
    public TowerType towerType;
    /// <summary>
    /// 携带此炮塔所需的cost数值
    /// </summary>
    [Tooltip("携带此炮塔要消耗的cost值")]
    public int selectCostValue = 5;
    /// <summary>
    /// 合成此炮塔需要消耗的粉尘数量
    /// </summary>
    [Tooltip("合成此炮塔需要的粉尘")]
    public int CreateDustValue = 20;
    /// <summary>
    /// 分解此炮塔需要消耗的粉尘数量
    /// </summary>
    [Tooltip("分解此炮塔需要的粉尘")]
    public int DisenchantDustValue = 10;
    /// <summary>
    /// 建造造价
    /// </summary>
    [Tooltip("建造费用")]
    public int buildCost = 5;

    /// <summary>
    /// 普通伤害最小攻击力
    /// </summary>
    [Tooltip("最小攻击力")]
    public int attackMin = 10;
    /// <summary>
    /// 普通伤害最大攻击力
    /// </summary>
    [Tooltip("最大攻击力")]
    public int attackMax = 14;
    /// <summary>
    /// 伤害类型（魔法伤害，物理伤害）
    /// </summary>
    [Tooltip("攻击伤害类型")]
    public DamageType damageType = DamageType.Physics;
    /// <summary>
    /// 攻击类型（对地攻击，对空攻击）
    /// </summary>
    [Tooltip("对地还是对空攻击")]
    public AttackType attackType = AttackType.All;
    /// <summary>
    /// 攻击范围（默认都是6*1.2？）
    /// </summary>
    [Tooltip("攻击范围")]
    public float attackDistance = 6f;
    /// <summary>
    /// 攻击间隔时间
    /// </summary>
    [Tooltip("攻击间隔时间")]
    public float attackSpeed = 1f;
    /// <summary>
    /// 建造冷却时间
    /// </summary>
    [Tooltip("建造冷却时间")]
    public float buildCoolDown = 10f;
    /// <summary>
    /// 子弹飞行速度
    /// </summary>
    [Tooltip("子弹速度")]
    public float bulletSpeed = 10f;
    /// <summary>
    /// 炮塔8个方向上的发射点偏移值
    /// </summary>
    [Tooltip("8个方向上距离发射点的偏移位置")]
    public Vector3[] shootDeltaPoints = new Vector3[directionNum];
    /// <summary>
    /// 八个方向上的动画名称
    /// </summary>
    [Tooltip("8个方向上的发射动画名称")]
    public string[] shootAniNames = new string[directionNum];

    /// <summary>
    /// 默认方向上发射点相对中心点的高度
    /// </summary>
    [Tooltip("发射点距离塔基的高度")]
    public float shootPosDeltaHeight = 1.5f;
    /// <summary>
    /// 建造时塔预设和目标位置的偏移
    /// </summary>
    [Tooltip("造塔时的位置偏移")]
    public Vector3 placeDelta = Vector3.zero;
    /// <summary>
    /// 子弹预设
    /// </summary>
    [Tooltip("子弹预设")]
    public GameObject bulletPrefab;
    /// <summary>
    /// 子弹击中目标之后的爆炸或其他效果
    /// </summary>
    [Tooltip("子弹命中后的效果预设")]
    public GameObject hitEffectPrefab;
    /// <summary>
    /// 子弹发出时的发射效果
    /// </summary>
    [Tooltip("发射时的效果预设")]
    public GameObject shootEffectPrefab;
    /// <summary>
    /// Current target; null makes FindTarget search again on the next frame.
    /// </summary>
    protected GameObject targetObject;
    /// <summary>
    /// Seconds since the last shot. It starts at attackSpeed, so a newly found target is shot on
    /// the following frame.
    /// </summary>
    protected float deltaTime;
    protected SkeletonAnimation spine;
    protected GameObject canvas;
    protected AudioSource audioSource;
    /// <summary>
    /// Cleared by Trap. While false, Update skips FindTarget, so the shot timer stops advancing
    /// too.
    /// </summary>
    protected bool isAttackAble = true;
    private FightScene fightScene;
    /// <summary>
    /// Sets the default length of shootDeltaPoints and shootAniNames and the sector width used by
    /// the angle lookups. The serialized arrays must hold at least this many entries or the lookups
    /// throw.
    /// </summary>
    private const int directionNum=8;
    /// <summary>
    /// Awake this instance.
    /// </summary>
    private void Awake()
    {
        
    }
    // Use this for initialization
    void Start()
    {
        // Subclasses that declare their own Start call InitSpine themselves.
        InitSpine();
    }

    protected void InitSpine()
    {
        spine = GetComponent<SkeletonAnimation>();
        canvas = GameObject.Find("Canvas");
        audioSource = GetComponent<AudioSource>();
        deltaTime = attackSpeed;
        // fightScene must be present on the main camera before a click reaches OnPointerClick.
        fightScene = Camera.main.GetComponent<FightScene>();
    }

    // Update is called once per frame
    void Update()
    {
        if (isAttackAble)
        {
            FindTarget();
        }
    }

    /// <summary>
    /// 点击选中
    /// </summary>
    /// <param name="eventData"></param>
    public void OnPointerClick(PointerEventData eventData)
    {
        TurretSelect();
        // Unity names instantiated copies with a "(Clone)" suffix; stripping it hands FightScene
        // the prefab name.
        fightScene.FightClickTower(name.Replace("(Clone)",string.Empty));
    }

    /// <summary>
    /// 搜索目标
    /// </summary>
    protected void FindTarget()
    {
        // The timer advances on every frame that targeting is enabled, even with no target. A
        // tower that has waited longer than attackSpeed therefore fires as soon as it holds a
        // target.
        deltaTime += Time.deltaTime;
        if (targetObject == null)
        {
            // Only layer 9 (mask 512) is searched.
            int layermask = (1 << 9);
            BoxCollider collider = GetComponent<BoxCollider>();
            Vector3 attackCenter = collider.bounds.center;//这样计算攻击范围更准，因为旋转缩放后，形状会变，这样就获得了实时的中心位置
            //以塔的中心为球心，以攻击范围为半径，寻找合适的攻击目标
            RaycastHit[] hits = Physics.SphereCastAll(attackCenter, attackDistance, Vector3.forward,
                Mathf.Infinity, layermask);
            // The sphere is swept along +z with no length limit, so only a collider's x-y offset
            // limits the range. The first hit that passes both checks is taken in the order the
            // query returns hits, which is not necessarily the nearest.
            foreach (RaycastHit hit in hits)
            {
                GameObject candidate = hit.collider.gameObject;
                //判断是否可被攻击类型
                if (!CheckCanAttackObj(candidate))
                {
                    continue;
                }
                //优先判断塔的类型，是攻击对地单位，空地单位，还是两者都可以，
                if (!CheckAttackType(candidate))
                {
                    continue;
                }
                targetObject = candidate;
                break;
            }
        }
        else
        {
            //检测是否可以继续攻击
            if (!CheckCanAttackObj(targetObject))
            {
                // A dead, untargetable or state-changing target is dropped at once, and the return
                // skips the range check for this frame.
                targetObject = null;
                return;
            }
            //判断此目标是否还在攻击范围
            if (IsTargetInAttackRange())
            {
                // Fires at most once per frame and resets the timer to zero, so surplus time is
                // not carried into the next interval.
                if (deltaTime >= attackSpeed)
                {
                    deltaTime = 0;
                    Attack();
                }
            }
            else
            {
                // Out of range, so the next frame searches afresh.
                targetObject = null;
            }
        }
    }

    /// <summary>
    /// 操作面板
    /// </summary>
    public virtual void TurretSelect()
    {
        GameObject pre = Resources.Load<GameObject>("Prefabs/TowerOperation");
        GameObject go = Instantiate(pre, canvas.transform);
        // childCount already includes the new panel, so with 10 children it goes to index 4, six
        // places below the top; with fewer than 6 children it goes to index 0.
        go.transform.SetSiblingIndex(canvas.transform.childCount - 6 >=0 ? canvas.transform.childCount - 6:0);//经过了HideAndDestory模块
        go.transform.localScale = this.transform.localScale;
        BoxCollider collider = GetComponent<BoxCollider>();
        // Places the panel at the screen position of the tower's collider centre, scaled like the
        // tower.
        go.transform.position = Camera.main.WorldToScreenPoint(collider.bounds.center);
        TowerOperation operation = go.GetComponent<TowerOperation>();
        // The panel must know its tower before UpdateRange runs.
        operation.Tower = gameObject;
        operation.UpdateRange();
    }

    /// <summary>
    /// 判断此塔的目标是否还在塔的攻击范围内
    /// </summary>
    /// <returns></returns>
    private bool IsTargetInAttackRange()
    {
        if (targetObject == null)
        {
            return false;
        }
        // Repeats the FindTarget sweep and looks for the current target among the hits, so keeping
        // a target uses the same geometry as acquiring it.
        int layermask = (1 << 9);
        BoxCollider collider = GetComponent<BoxCollider>();
                Vector3 attackCenter = collider.bounds.center;//这样计算攻击范围更准，因为旋转缩放后，形状会变，这样就获得了实时的中心位置
        //以塔的中心为球心，以攻击范围为半径，寻找合适的攻击目标
        RaycastHit[] hits = Physics.SphereCastAll(attackCenter, attackDistance, Vector3.forward,
            Mathf.Infinity, layermask);
        foreach (RaycastHit hit in hits)
        {
            if (hit.collider.gameObject == targetObject)
            {
                return true;
            }
        }
        return false; 
    }

    /// <summary>
    /// 检测obj对象是否可以被此塔攻击，比如攻击对空
    /// </summary>
    /// <param name="obj"></param>
    /// <returns></returns>
    protected bool CheckAttackType(GameObject obj)
    {
        EnemyControl enemyControl = obj.GetComponent<EnemyControl>();
        if (enemyControl != null)
        {
            // Both enums are used as bit flags: the tower can hit the enemy only if they share a
            // bit. Objects without EnemyControl pass.
            if (((int)attackType & (int)enemyControl.characterType) == 0)
            {
                return false;
            }
        }
        return true;

    }

    /// <summary>
    /// 检测一个物体是否可以被攻击（如果是敌人的话）
    /// </summary>
    /// <param name="obj"></param>
    /// <returns></returns>
    protected bool CheckCanAttackObj(GameObject obj)
    {

        // Objects with neither Combat nor EnemyControl pass every check here.
        Combat combat = obj.GetComponent<Combat>();
        if (combat != null)
        {
            if (combat.Health <= 0)
            {
                return false;
            }
            else if (!combat.canBeAttacked)
            { 
                return false;
            }
        }
        EnemyControl enemyControl = obj.GetComponent<EnemyControl>();
        if (enemyControl != null)
        {
            if (enemyControl.State == CharacterState.Change)
            {
                return false;
            }
            else if (enemyControl.State == CharacterState.Dead)
            {
                return false;
            }
        }
        return true;

    }

    /// <summary>
    /// 攻击，子类再次实现
    /// </summary>
    protected virtual void Attack()
    {
        // PlayShootAni and OccurBaseBullet both read targetObject, which FindTarget has confirmed
        // is valid before calling Attack.
        PlayShootAni();
        OccurBaseBullet();
        PlayShootSound();
    }

    /// <summary>
    /// 播放发射音效
    /// </summary>
    protected void PlayShootSound()
    {
        MusicAndSound.Instance().PlaySound(audioSource, audioSource.clip);
    }
    /// <summary>
    /// 计算此塔发射点和目标点的角度
    /// </summary>
    /// <returns></returns>
    protected float GetShootPointToTargetAngle()
    {
        // The shoot point is the tower position raised by shootPosDeltaHeight times the vertical
        // scale; for example, 1.5 at scale 2 gives 3 units up.
        Vector3 shootPoint = new Vector3(transform.position.x,
            transform.position.y + shootPosDeltaHeight * transform.localScale.y, transform.position.z);
        float angle;
        // Aims at the target's collider centre when it has a BoxCollider, otherwise at its pivot.
        // OccurBaseBullet always uses the pivot, so the animation angle and the bullet angle can
        // differ.
        BoxCollider collider = targetObject.GetComponent<BoxCollider>();
        if (collider != null)
        {
            angle = MyUtility.AngleFromTo(shootPoint, collider.bounds.center);
        }
        else
        {
            angle = MyUtility.AngleFromTo(shootPoint, targetObject.transform.position);    
        }       
        return angle;
    }

    /// <summary>
    /// 播放攻击动画
    /// </summary>
	protected virtual void PlayShootAni()
    {
        float angle = GetShootPointToTargetAngle();
        string aniName = GetShootAniNameByAngle(angle);
        if (spine != null && !string.IsNullOrEmpty(aniName))
        {
            // Plays once on track 0, replacing whatever that track was showing.
            spine.AnimationState.SetAnimation(0, aniName, false);//播放攻击动画
        }
        if (shootEffectPrefab != null)
        {
            // The effect spawns at the muzzle offset for this sector, with the prefab's own
            // rotation.
            Vector3 worldPointWithDelta = GetShootStartWorldPos(angle);
            Instantiate(shootEffectPrefab, worldPointWithDelta, shootEffectPrefab.transform.rotation);
        }
    }

    /// <summary>
    /// 发出基础子弹
    /// </summary>
    /// <param name="bulletPre">Bullet.</param>
    protected Bullet OccurBaseBullet(GameObject bulletPre = null)
    {
        // Returns null without spawning when there is no target. Subclasses can pass bulletPre to
        // fire a different prefab with the same settings.
        if (targetObject == null)
        {
            return null;
        }
        Vector3 shootPoint = new Vector3(transform.position.x,
            transform.position.y + shootPosDeltaHeight * transform.localScale.y, transform.position.z);
        float angle = MyUtility.AngleFromTo(shootPoint, targetObject.transform.position);
        Vector3 shootPointWithDelta = GetShootDeltaPointByAngle(angle);
        // The bullet starts at the muzzle for the angle's sector and is rotated about z to face
        // the target.
        GameObject go = Instantiate((bulletPre == null ? bulletPrefab : bulletPre), 
            shootPoint + shootPointWithDelta,
            Quaternion.Euler(0, 0, angle));
        // The prefab must carry a Bullet component, or the assignments below throw.
        Bullet bulletBase = go.GetComponent<Bullet>();
        bulletBase.TargetObj = targetObject;
        bulletBase.SenderObj = gameObject;
        bulletBase.AttackMax = attackMax;
        bulletBase.AttackMin = attackMin;
        bulletBase.DamageT = damageType;
        bulletBase.HitEffectPrefab = hitEffectPrefab;
        bulletBase.BulletSpeed = bulletSpeed;
        bulletBase.AttackT = attackType;
        return bulletBase;
    }

    /// <summary>
    /// 获取爆炸的位置
    /// </summary>
    /// <returns></returns>
    protected Vector3 GetBombPosition()
    {
        // Searches layer 12 (mask 4096) around the tower pivot rather than the collider centre
        // used for targeting, and returns the nearest hit's position, or Vector3.zero when nothing
        // is found.
        int layermask = (1 << 12);
        RaycastHit[] hits = Physics.SphereCastAll(transform.position, attackDistance, Vector3.forward,
            Mathf.Infinity, layermask);
        Vector3 ret = Vector3.zero;
        float minDistance = float.MaxValue;
        foreach (RaycastHit hit in hits)
        {
            float distance = Vector3.Distance(transform.position, hit.collider.gameObject.transform.position);
            if (distance < minDistance)
            {
                minDistance = distance;
                ret = hit.collider.gameObject.transform.position;
            }
        }
        return ret;
    }

    /// <summary>
    /// 获取发射点的世界坐标
    /// </summary>
    protected Vector3 GetShootStartWorldPos(float angle)
    {
        // The same muzzle point OccurBaseBullet uses, for callers that supply their own angle.
        Vector3 shootPoint = new Vector3(transform.position.x,
            transform.position.y + shootPosDeltaHeight * transform.localScale.y, transform.position.z);
        Vector3 shootPointWithDelta = GetShootDeltaPointByAngle(angle);
        return shootPoint + shootPointWithDelta;
    }

    /// <summary>
    /// 根据角度获取炮塔8个方形上的发射点
    /// </summary>
    /// <returns>The shoot point by angle.</returns>
    /// <param name="angle">Angle.</param>
    protected Vector3 GetShootDeltaPointByAngle(float angle)
    {
        int directionIndex;
        // With 8 directions each sector is 45° wide and centred on a multiple of 45°, and angles
        // within 22.5° of 0 map to index 0. For 90, (90 - 22.5) / 45 = 1.5 truncates to 1, and
        // adding 1 gives index 2.
        if (angle > (360f-180f/directionNum) || angle < (0f+180f/directionNum))
        {
            directionIndex = 0;
        }
        else
        {
            directionIndex = (int)((angle - 180f / directionNum) / (360f / directionNum)) + 1;
        }
        // Only an angle of exactly 337.5 reaches index 8, since (337.5 - 22.5) / 45 + 1 = 8, and
        // it falls back to no offset.
        if (directionIndex < 0 || directionIndex >= directionNum)
        {
            return Vector3.zero;
        }
        // The offset grows with the tower's horizontal scale.
        return shootDeltaPoints[directionIndex] * transform.localScale.x;
    }

    /// <summary>
    /// 根据角度获取方向上对应的动画是啥
    /// </summary>
    /// <returns>The shoot ani name by angle.</returns>
    /// <param name="angle">Angle.</param>
    protected string GetShootAniNameByAngle(float angle)
    {
        int directionIndex;
        // Same sector mapping as GetShootDeltaPointByAngle; the two must be changed together.
        if (angle > (360f-180f / directionNum) || angle < (0f+180f / directionNum))
        {
            directionIndex = 0;
        }
        else
        {
            directionIndex = (int)((angle - 180f / directionNum) / (360f / directionNum)) + 1;
        }
        if (directionIndex < 0 || directionIndex >= directionNum)
        {
            // An empty name makes PlayShootAni skip the animation.
            return string.Empty;
        }
        return shootAniNames[directionIndex];
    }

    /// <summary>
    /// 以百分比提高攻击范围
    /// </summary>
    /// <param name="percent">Percent.</param>
    public void AddRange(float percent)
    {
        // Multiplicative, so stacked range buffs can be removed in any order. For example, 6 with
        // 0.2 becomes 7.2, and AddRangeDone(0.2) returns it to 6 up to float rounding.
        attackDistance *= (1f + percent);
    }

    /// <summary>
    /// Adds the range done.
    /// </summary>
    /// <param name="percent">Percent.</param>
    public void AddRangeDone(float percent)
    {
        attackDistance /= (1f + percent);
    }

    /// <summary>
    /// Adds the attack.增加攻击力
    /// </summary>
    /// <param name="damage">Damage.</param>
    public void AddAttack(int damage)
    {
        // Flat bonus; AddAttackDone with the same value reverses it exactly.
        attackMin += damage;
        attackMax += damage;
    }

    /// <summary>
    /// Adds the attack done.
    /// </summary>
    /// <param name="damage">Damage.</param>
    public void AddAttackDone(int damage)
    {
        attackMin -= damage;
        attackMax -= damage;
    }

    /// <summary>
    /// Adds the attack percent.按比例提升攻击力
    /// </summary>
    /// <param name="percent">Percent.</param>
    public void AddAttackPercent(float percent)
    {
        // The bonus is computed from the current values, so it also scales any flat or percentage
        // bonus already applied.
        attackMin += (int)(attackMin * percent);
        attackMax += (int)(attackMax * percent);
    }

    /// <summary>
    /// Adds the attack percent done.
    /// </summary>
    /// <param name="percent">Percent.</param>
    public void AddAttackPercentDone(float percent)
    {
        attackMin = AttackBeforePercent(attackMin, percent);
        attackMax = AttackBeforePercent(attackMax, percent);
    }

    /// <summary>
    /// The attack that AddAttackPercent turned into attack. Rounded up, since AddAttackPercent
    /// truncated the bonus: 10 + 25% is 12, and 12 / 1.25 is 9.6, which gives back 10. Float
    /// rounding can leave the quotient a hair above the old attack (30 + 30% is 39, and 39 / 1.3
    /// comes out just over 30), so the forward step decides between the two.
    /// </summary>
    private static int AttackBeforePercent(int attack, float percent)
    {
        // A percent of 0 returns attack unchanged. A negative percent reverses too: -0.5 turned 10
        // into 5, and 5 / 0.5 = 10 passes the check because 10 + (int)(-5) = 5.
        int before = Mathf.CeilToInt(attack / (1 + percent));
        if (before + (int)(before * percent) > attack)
        {
            before--;
        }
        return before;
    }

    public void Trap()
    {
        // Not counted: one TrapDone re-enables targeting however many Trap calls came before.
        isAttackAble = false;
    }
    public void TrapDone()
    {
        isAttackAble = true;
    }
    private void OnDrawGizmos()
    {
        Vector3 shootPoint = new Vector3(transform.position.x,
            transform.position.y + shootPosDeltaHeight * transform.localScale.y, transform.position.z);
        Gizmos.color = Color.black;
        Gizmos.DrawSphere(shootPoint,0.1f);
        // Draws the muzzle for each sector centre (0, 45, … 315), which map to indices 0 to 7.
        for (float angle = 0; angle < 360; angle = angle + 45)
        {
            Vector3 tempPos = GetShootStartWorldPos(angle);
            Gizmos.color = Color.red;
            Gizmos.DrawSphere(tempPos, 0.1f);
        }
    }
}
