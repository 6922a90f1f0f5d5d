/*
 * Gives a unit its health, attack stats, armor and dodge chance, and shows a health bar above it.
 * An attacker calls CheckCanAttack, which needs range and cooldown. It then calls Hit, which rolls
 * a damage value and passes it to the target's BeHitted. BeHitted handles dodging, damage bonuses
 * and armor reduction, then fires the callbacks and lowers Health. It hands any effect list to
 * ProcessNewEffect through SendMessage. IfWillDie runs the same damage math without changing
 * anything. Update advances the attack timer, drops a dead target and keeps the health bar over
 * the collider.
 */
using System.Collections.Generic;
using UnityEngine;
using Spine.Unity;
using UnityEngine.UI;

public class Combat : MonoBehaviour
{
    [SerializeField, Tooltip("伤害类型")]
    DamageType damageType = DamageType.Physics;
    [SerializeField, Tooltip("当前生命值")]
    int health = 100;
    [SerializeField, Tooltip("最大生命值")]
    int origiHealth = 100;
    [SerializeField, Tooltip("警戒范围")]
    float alertDistance = 2f;
    [SerializeField, Tooltip("攻击范围")]
    float attackDistance = 0.2f;
    [SerializeField, Tooltip("攻击间隔时间")]
    float attackSpeed = 1f;
    [SerializeField, Tooltip("最小攻击力")]
    int attackMin = 10;
    [SerializeField, Tooltip("最大攻击力")]
    int attackMax = 14;
    [SerializeField, Tooltip("物理护甲")]
    ArmorValueType physicalArmor;
    [SerializeField, Tooltip("魔法护甲")]
    ArmorValueType magicArmor;
    /// <summary>
    /// Compared against Random.value in BeHitted, so 0 never dodges and 0.25 dodges about one hit
    /// in four.
    /// </summary>
    [SerializeField, Tooltip("闪避几率")]
    float dodgeRate;

    /// <summary>
    /// Incoming damage is multiplied by moreDamagePercent and then has moreDamage added, before
    /// armor, in both BeHitted and IfWillDie; the defaults 1 and 0 leave it unchanged.
    /// </summary>
    protected float moreDamagePercent = 1f;
    protected int moreDamage = 0;

    [Tooltip("是否可以被攻击")]
    public bool canBeAttacked = true;
    private GameObject targetObject;
    /// <summary>
    /// Seconds added each frame by Update; CheckCanAttack allows an attack once this reaches
    /// attackSpeed.
    /// </summary>
    private float currAttackDeltaTime;

    public ArmorValueType PhysicalArmor
    {
        get
        {
            return physicalArmor;
        }

        set
        {
            physicalArmor = value;
        }
    }

    public ArmorValueType MagicArmor
    {
        get
        {
            return magicArmor;
        }

        set
        {
            magicArmor = value;
        }
    }

    public float MoreDamagePercent
    {
        get
        {
            return moreDamagePercent;
        }

        set
        {
            moreDamagePercent = value;
        }
    }

    public int MoreDamage
    {
        get
        {
            return moreDamage;
        }

        set
        {
            moreDamage = value;
        }
    }

    /// <summary>
    /// beHitCallBack fires before health drops, deadCallBack fires from BeHitted and Die,
    /// hitCallBack fires from Hit even when no target was struck, and dodgeCallBack fires in place
    /// of any damage.
    /// </summary>
    public delegate void BeHitCallBack(GameObject sender, GameObject attacker);
    public event BeHitCallBack beHitCallBack;

    public delegate void DeadCallBack(GameObject sender, GameObject attacker);
    public event DeadCallBack deadCallBack;

    public delegate void HitCallBack(GameObject sender);
    public event HitCallBack hitCallBack;

    public delegate void DodgeAttackCallBack(GameObject sender, GameObject attacker);
    public event DodgeAttackCallBack dodgeCallBack;
    public GameObject TargetObject
    {
        get
        {
            return targetObject;
        }

        set
        {
            targetObject = value;
        }
    }

    public int Health
    {
        get
        {
            return health;
        }

        // Keeps health within 0..origiHealth: with origiHealth 100, setting 130 stores 100 and
        // setting -5 stores 0.
        set
        {
            health = value;
            if (health < 0)
            {
                health = 0;
            }
            if (health > origiHealth)
            {
                health = origiHealth;
            }
        }
    }

    public int OrigiHealth
    {
        get
        {
            return origiHealth;
        }

        set
        {
            // Lowering the maximum pulls health down to it, but raising the maximum does not raise
            // health.
            origiHealth = value;
            if (origiHealth < health)
            {
                health = origiHealth;
            }
        }
    }

    public int AttackMin
    {
        get
        {
            return attackMin;
        }

        set
        {
            // Negative values become 0; nothing keeps attackMin at or below attackMax.
            attackMin = value;
            if (attackMin < 0)
            {
                attackMin = 0;
            }
        }
    }

    public int AttackMax
    {
        get
        {
            return attackMax;
        }

        set
        {
            attackMax = value;
            if (attackMax < 0)
            {
                attackMax = 0;
            }
        }
    }

    public DamageType DamagesType
    {
        get
        {
            return damageType;
        }

        set
        {
            damageType = value;
        }
    }

    public float AlertDistance
    {
        get
        {
            return alertDistance;
        }

        set
        {
            alertDistance = value;
        }
    }

    public float CurrAttackDeltaTime
    {
        get
        {
            return currAttackDeltaTime;
        }

        set
        {
            currAttackDeltaTime = value;
            if (currAttackDeltaTime < 0)
            {
                currAttackDeltaTime = 0;
            }
        }
    }

    /// <summary>
    /// Starts the attack timer full, so the first attack needs no wait. The camera is found by the
    /// MainCamera tag and the canvas by the name Canvas. The bar is parented to the canvas, not to
    /// this object. selfCollider must exist, because the bar width is read from it.
    /// </summary>
    void Start()
    {
        CurrAttackDeltaTime = attackSpeed;
        cam = GameObject.FindGameObjectWithTag("MainCamera").GetComponent<Camera>();
        selfCollider = this.gameObject.GetComponent("BoxCollider") as BoxCollider;

        canvas = GameObject.Find("Canvas").GetComponent<Canvas>();
        var bloodBarPerfab = Resources.Load<GameObject>("Prefabs/BloodBar");
        bloodBar = Instantiate(bloodBarPerfab, transform.position, bloodBarPerfab.transform.rotation, canvas.transform);
        // Canvas children are drawn in sibling order, so the first sibling draws behind the other
        // UI.
        bloodBar.transform.SetAsFirstSibling();
        bloodBar.transform.localScale = transform.localScale;
        // Width is the collider's world width in canvas pixels, scaled by 0.666: a collider 1.5
        // units wide with 100 pixels per unit gives 99.9 pixels.
        BloodBarSlider = bloodBar.GetComponent<Slider>();
        ((RectTransform)BloodBarSlider.transform).SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, selfCollider.bounds.size.x * canvas.referencePixelsPerUnit *0.666f);
    }

    private Canvas canvas;
    private GameObject bloodBar;
    private Slider BloodBarSlider;
    protected BoxCollider selfCollider;
    protected Camera cam;
    void Update()
    {
        // The setter clamps at 0; the timer keeps growing past attackSpeed until a caller resets
        // it through CurrAttackDeltaTime.
        CurrAttackDeltaTime += Time.deltaTime;
        // Also clears the target when it was already null, and Unity's == treats a destroyed
        // target as null.
        if (TargetIsDead())
        {
            TargetObject = null;
        }
        if (bloodBar != null)
        {
            // Places the bar 0.18 world units above the top of the collider, converted to screen
            // space for the canvas.
            Vector3 pos = cam.WorldToScreenPoint(new Vector3(transform.position.x, selfCollider.bounds.max.y + 0.18f, 0));
            bloodBar.transform.position = pos;
            UpdateBloodBar();
        }
    }
    private void UpdateBloodBar()
    {
        // The float cast keeps 30 / 100 at 0.3 instead of integer 0.
        BloodBarSlider.value = (float)Health / OrigiHealth;
    }

    //检查目标是否在可攻击距离内
    public bool IsInAttackRange()
    {
        // The range test depends on the direction to the target. When the horizontal offset is
        // larger, both colliders' half-widths are added to attackDistance. Otherwise, or when
        // either BoxCollider is missing, attackDistance alone is the limit.
        if (TargetObject == null)
        {
            return false;
        }
        BoxCollider targetCollider = TargetObject.GetComponent("BoxCollider") as BoxCollider;
        if (selfCollider != null && targetCollider != null)
        {
            // With attackDistance 0.2, own width 1 and target width 0.6, a mostly side-on target
            // is in range up to 0.2 + 0.5 + 0.3 = 1.0 by MyUtility.Distance2D; size is the
            // collider's local size, so object scale is ignored.
            if (Mathf.Abs(transform.position.x - targetObject.transform.position.x) >
                Mathf.Abs(transform.position.y - targetObject.transform.position.y))
            {
                if (MyUtility.Distance2D(TargetObject.transform.position, this.transform.position)
                    > attackDistance + (selfCollider.size.x / 2) + (targetCollider.size.x / 2))
                {
                    return false;
                }
                else
                {
                    return true;
                }
            }
            else
            {
                // A target mostly above or below must be within attackDistance alone, so vertical
                // reach is much shorter than horizontal reach.
                if (MyUtility.Distance2D(TargetObject.transform.position, this.transform.position) > attackDistance)
                {
                    return false;
                }
                else
                {
                    return true;
                }
            }
        }
        else
        {
            if (MyUtility.Distance2D(TargetObject.transform.position, this.transform.position) > attackDistance)
            {
                return false;
            }
            else
            {
                return true;
            }
        }
    }

    //检查是否可以攻击
    public bool CheckCanAttack()
    {
        // Hit itself leaves CurrAttackDeltaTime unchanged, so this stays true after an attack
        // until something lowers the timer.
        if (IsInAttackRange())
        {
            if (CurrAttackDeltaTime >= attackSpeed)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        else
        {
            return false;
        }
    }

    //获取战斗区域
    public Vector3 GetFightTowardsPosition(float delta)
    {
        // Returns a point delta beyond the collider edge on the side the Spine skeleton faces,
        // with FlipX meaning left: x 5, width 2, delta 0.3 and flipped gives 3.7. Without both
        // components it returns the unit's own position.
        SkeletonAnimation skeletonAnimation = this.gameObject.GetComponent("SkeletonAnimation") as SkeletonAnimation;
        BoxCollider boxCollider = this.gameObject.GetComponent("BoxCollider") as BoxCollider;
        if (skeletonAnimation != null && boxCollider != null)
        {
            if (skeletonAnimation.skeleton.FlipX)
            {
                return new Vector3(transform.position.x - (boxCollider.size.x / 2) - delta, transform.position.y, transform.position.z);
            }
            else
            {
                return new Vector3(transform.position.x + (boxCollider.size.x / 2) + delta, transform.position.y, transform.position.z);
            }
        }
        else
        {
            return this.transform.position;
        }
    }

    //攻击目标
    public virtual void Hit(int attackMin, int attackMax, DamageType type, List<BuffDebuff> effectList = null)
    {
        // The parameters hide the fields of the same names, so the caller picks the damage range
        // and type.
        if (TargetObject != null)
        {
            Combat targetCombat = TargetObject.GetComponent("Combat") as Combat;
            if (targetCombat != null)
            {
                // Unity's integer Random.Range excludes the maximum, so 10 and 14 yield 10 to 13.
                targetCombat.BeHitted(this.gameObject, Random.Range(attackMin, attackMax), type, effectList);
            }
        }
        if (hitCallBack != null)
        {
            hitCallBack(this.gameObject);
        }
    }

    public void Die(GameObject attacker)
    {
        // Fires deadCallBack even if health was already 0, unlike BeHitted.
        Health = 0;
        if (deadCallBack != null)
        {
            deadCallBack(this.gameObject, attacker);
        }
    }

    public bool IfWillDie(int damage, DamageType type)
    {
        // Predicts lethality with the same bonus and armor math as BeHitted, but skips dodge,
        // callbacks and any health change. A target already at 0 health always returns true.
        if (!canBeAttacked)
            return false;
        int _damage = (int)(damage * MoreDamagePercent);
        if (MoreDamage != 0)
            _damage += MoreDamage;
        // Armor keeps 60%, 40% or 20% of the damage, truncated: 35 against Medium becomes 14. Any
        // other armor value, or a damage type other than Physics or Magic, leaves the damage
        // unchanged.
        if (type == DamageType.Physics)
        {
            if (physicalArmor == ArmorValueType.Low)
            {
                _damage = (int)(0.6 * _damage);
            }
            else if (physicalArmor == ArmorValueType.Medium)
            {
                _damage = (int)(0.4 * _damage);
            }
            else if (physicalArmor == ArmorValueType.Hight)
            {
                _damage = (int)(0.2 * _damage);
            }
        }
        else if (type == DamageType.Magic)
        {
            if (magicArmor == ArmorValueType.Low)
            {
                _damage = (int)(0.6 * _damage);
            }
            else if (magicArmor == ArmorValueType.Medium)
            {
                _damage = (int)(0.4 * _damage);
            }
            else if (magicArmor == ArmorValueType.Hight)
            {
                _damage = (int)(0.2 * _damage);
            }
        }
        int tempHealth = Health;
        tempHealth -= _damage;
        // Uses <= so damage exactly equal to remaining health counts as lethal.
        if (tempHealth <= 0)
            return true;
        else
            return false;
    }
    //被攻击
    public virtual void BeHitted(GameObject attacker, int damage, DamageType type, List<BuffDebuff> effectList = null)
    {
        // Hits are dropped in this order: when attacks are disabled, when the unit is already
        // dead, and when the hit is dodged.
        if (!canBeAttacked)
            return;
        // The Health setter never stores below 0, so this catches only units already at 0.
        if (Health <= 0)
        {
            return;
        }
        if (Random.value < dodgeRate)
        {
            DodgeAttack(attacker);
            return;
        }
        // Example: 20 damage with percent 1.5 gives 30, plus MoreDamage 5 gives 35, then Medium
        // armor of the matching type gives 14.
        int _damage = (int)(damage * MoreDamagePercent);
        if (MoreDamage != 0)
            _damage += MoreDamage;
        if (type == DamageType.Physics)
        {
            if (physicalArmor == ArmorValueType.Low)
            {
                _damage = (int)(0.6 * _damage);
            }
            else if (physicalArmor == ArmorValueType.Medium)
            {
                _damage = (int)(0.4 * _damage);
            }
            else if (physicalArmor == ArmorValueType.Hight)
            {
                _damage = (int)(0.2 * _damage);
            }
        }
        else if (type == DamageType.Magic)
        {
            if (magicArmor == ArmorValueType.Low)
            {
                _damage = (int)(0.6 * _damage);
            }
            else if (magicArmor == ArmorValueType.Medium)
            {
                _damage = (int)(0.4 * _damage);
            }
            else if (magicArmor == ArmorValueType.Hight)
            {
                _damage = (int)(0.2 * _damage);
            }
        }

        // Listeners run while Health still holds the value from before the hit.
        if (beHitCallBack != null)
        {
            beHitCallBack(this.gameObject, attacker);
        }
        // The setter clamps at 0, so overkill damage still leaves Health at 0.
        Health -= _damage;
        if (Health <= 0)
        {
            if (deadCallBack != null)
            {
                deadCallBack(this.gameObject, attacker);
            }
        }
        else
        {
            // Only survivors receive effects; SendMessage calls ProcessNewEffect on this
            // GameObject's components, such as EffectControl.
            if (effectList != null)
                SendMessage("ProcessNewEffect", effectList);
        }
    }
    private void DodgeAttack(GameObject attacker)
    {
        if (dodgeCallBack != null)
        {
            dodgeCallBack(this.gameObject, attacker);
        }
    }
    //目标是否死亡
    public bool TargetIsDead()
    {
        // A null or destroyed target counts as dead, but a target with no Combat component counts
        // as alive.
        if (TargetObject == null)
        {
            return true;
        }
        Combat targetCombat = TargetObject.GetComponent("Combat") as Combat;
        if (targetCombat != null && targetCombat.Health <= 0)
        {
            return true;
        }
        return false;
    }

    public void AddBeHittedCallBack(BeHitCallBack cb)
    {
        // Removing first means registering the same delegate twice still results in one call per
        // event.
        beHitCallBack -= cb;
        beHitCallBack += cb;
    }

    public void AddDeadCallBack(DeadCallBack cb)
    {
        deadCallBack -= cb;
        deadCallBack += cb;
    }

    public void AddHitCallBack(HitCallBack cb)
    {
        hitCallBack -= cb;
        hitCallBack += cb;
    }

    public void AddDodgeCallBack(DodgeAttackCallBack cb)
    {
        dodgeCallBack -= cb;
        dodgeCallBack += cb;
    }

    void OnDestroy()
    {
        // The bar lives under the canvas, so destroying this object would not remove it.
        if (bloodBar != null)
        {
            Destroy(bloodBar);
        }
    }
    public void SetBloodBarVisible( bool v)
    {
        if (bloodBar != null)
        {
            bloodBar.SetActive(v);
        }
    }
    void OnGUI()
    {

    }
}
