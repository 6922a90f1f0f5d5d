/*
 * A stationary enemy that surfaces and dives on fixed timers. Its own Start and Update take the
 * place of the base ones, so the base state dispatch with its path following, fighting and
 * destroy-on-death does not run. Surfacing plays the up animation and makes the enemy attackable.
 * When up completes, it attacks if any Turret-tagged object exists. When the attack completes, it
 * goes idle and traps up to effectTowerNum random turrets with a BuffDebuffLiWeiTan. Diving hides
 * the blood bar and blocks attacks on it.
 */
using System.Collections.Generic;
using UnityEngine;
using Spine.Unity;
using Spine;

/// <summary>
/// 海龙王
/// </summary>
[RequireComponent(typeof(Combat))]
public class EnemyControl8 : EnemyControl
{
    [Tooltip("水下的时间")]
    public float underWaterTime = 10f;
    [Tooltip("水上的时间")]
    public float uponWaterTime = 10f;
    [Tooltip("困住炮塔的时间")]
    public float trapTime = 15f;
    [Tooltip("攻击影响的炮塔数量")]
    public int effectTowerNum = 4;
    [Tooltip("上浮动画名称（空置则使用默认名称）")]
    public string UpAniName;
    [Tooltip("下潜动画名称（空置则使用默认名称）")]
    public string DownAniName;

    public GameObject effectBowen;
    public GameObject effectShandian;
    public GameObject effectJinGu;
    public GameObject effectDie;
    public GameObject effectDown;
    public GameObject effectUp;
    public GameObject effectIdle;
    /// <summary>
    /// Keeps at most one idle effect alive. StartIdleAni creates one only when none exists, and
    /// EndIdleEffect destroys it.
    /// </summary>
    private GameObject effectIdleInstance;


    /// <summary>
    /// Only the timer for the current phase advances, and each is reset to 0 when its phase ends.
    /// </summary>
    private float underDeltaTime = 0;
    private float uponDeltaTime = 0;


    /// <summary>
    /// Starts surfaced, so the first transition is a dive after uponWaterTime.
    /// </summary>
    private bool isUnderWater = false;

    //攻击时找到的炮塔
    private GameObject[] turrets;

    void Start()
    {
        Init();

        spine.AnimationState.Complete += SpineAniCompleteCallBack;

        // Moves the enemy to a fixed position, wherever it was instantiated.
        transform.position = new Vector3(0.45f, -0.14f, 0);
    }

    void Update()
    { 
        // The timer is checked before it is increased, so a phase switches on the first frame
        // after its timer reaches the limit. With both limits at 10, a full dive-and-surface cycle
        // takes about 20 seconds.
        if(isUnderWater)
        {
            if (underDeltaTime >= underWaterTime)
            {
                StartUpAni();
                underDeltaTime = 0;
            }
            else
            {
                underDeltaTime += Time.deltaTime;
            }
        }
        else
        {
            if(uponDeltaTime >= uponWaterTime)
            {
                StartDownAni();
                uponDeltaTime = 0;
            }
            else
            {
                uponDeltaTime += Time.deltaTime;
            }
        }

    }

    void StartUpAni()
    {
        //上浮
        isUnderWater = false;
        try
        {
            if (!string.IsNullOrEmpty(UpAniName))
            {
                spine.AnimationState.SetAnimation(0, UpAniName, false);
            }
            else
            {
                spine.AnimationState.SetAnimation(0, "up", false);
            }
        }
        catch (System.Exception e)
        {
            Debug.Log(e.Message);
        }

        // The effect is parented to this enemy and removed after 1.5 seconds.
        GameObject effUp = Instantiate(effectUp, transform);
        Destroy(effUp, 1.5f);


        //开启血条，可被攻击
        combat.SetBloodBarVisible(true);
        // Together with the blood bar, this flag marks the surfaced phase as the only time the
        // enemy can be attacked.
        combat.canBeAttacked = true;

        EndIdleEffect();
    }

    void StartDownAni()
    {
        //下沉
        isUnderWater = true;

        try
        {
            if (!string.IsNullOrEmpty(DownAniName))
            {
                spine.AnimationState.SetAnimation(0, DownAniName, false);
            }
            else
            {
                spine.AnimationState.SetAnimation(0, "down", false);
            }
        }
        catch (System.Exception e)
        {
            Debug.Log(e.Message);
        }

        GameObject effDown = Instantiate(effectDown, transform);
        Destroy(effDown, 1.5f);


        //隐藏血条，不可被攻击
        combat.SetBloodBarVisible(false);
        combat.canBeAttacked = false;

        EndIdleEffect();
    }

    void StartIdleAni()
    {//播放idle动画
        try
        {
            if (!string.IsNullOrEmpty(idleAniName))
            {
                spine.AnimationState.SetAnimation(0, idleAniName, true);
            }
            else
            {
                spine.AnimationState.SetAnimation(0, "idle", true);
            }
        }
        catch (System.Exception e)
        {
            Debug.Log(e.Message);
        }

        //播放idle特效
        if (effectIdleInstance == null)
        {
            // The idle effect is created only if none exists yet, so repeated idle calls do not
            // stack effects.
            effectIdleInstance = Instantiate(effectIdle, transform);
        }
    }

    void StartAttackAni()
    {
        // Takes a snapshot of the turrets when the attack starts. EffectTower uses this array
        // after the attack animation finishes.
        turrets = GameObject.FindGameObjectsWithTag("Turret");
        if (turrets.Length <= 0)
        {
            // With no turrets it skips the attack and idles until the dive timer fires.
            StartIdleAni();
            return;
        }

        try
        {
            if (!string.IsNullOrEmpty(attackAniName))
            {
                spine.AnimationState.SetAnimation(0, attackAniName, false);
            }
            else
            {
                spine.AnimationState.SetAnimation(0, "attack", false);
            }
        }
        catch (System.Exception e)
        {
            Debug.Log(e.Message);
        }

        GameObject effBowen = Instantiate(effectBowen, transform);
        Destroy(effBowen, 1.5f);
        GameObject effShandian = Instantiate(effectShandian, transform);
        Destroy(effShandian, 1.5f);

        EndIdleEffect();
    }

    void EndIdleEffect()
    {
        if (effectIdleInstance != null)
        {
            Destroy(effectIdleInstance);
        }
    }

    void EffectTower()
    {
        // Works on a copy, so removing entries leaves the turrets snapshot unchanged.
        List<GameObject> remainingTurrets = new List<GameObject>(turrets);
        // Turrets sold or destroyed since the attack started are left out.
        remainingTurrets.RemoveAll(t => t == null);

        // Picks turrets without repeats. With 6 turrets and effectTowerNum 4, four different
        // turrets are trapped. With only 2, both are trapped and the loop stops.
        for (int i = 0; i < effectTowerNum; ++i)
        {
            //if there is no tower, stop casting.

            if (remainingTurrets.Count <= 0)
            {
                break;
            }

            int randomIndex = UnityEngine.Random.Range(0, remainingTurrets.Count);

            GameObject turretGo = remainingTurrets[randomIndex];


            //play trap animation
            GameObject trapEffectGo = Instantiate(effectJinGu, turretGo.transform.position, effectJinGu.transform.rotation);
            // The trap effect outlives the debuff by 1.5 seconds.
            Destroy(trapEffectGo, trapTime + 1.5f);

            //生成并施加mi网
            List<BuffDebuff> buffDebuffs = new List<BuffDebuff>();
            BuffDebuffLiWeiTan liweiTanDebuff = new BuffDebuffLiWeiTan(trapTime);

            liweiTanDebuff.caster = gameObject;
            liweiTanDebuff.reciever = turretGo;

            buffDebuffs.Add(liweiTanDebuff);
            // SendMessage looks the method up by name, so each turret needs a ProcessNewEffect
            // that accepts the list.
            turretGo.SendMessage("ProcessNewEffect", buffDebuffs);

            //remove
            remainingTurrets.RemoveAt(randomIndex);
        }
    }

    protected override void SpineAniCompleteCallBack(TrackEntry entry)
    {
        if (entry.Animation.Name == UpAniName || entry.Animation.Name == "up")
        {
            StartAttackAni();
        }
        else if (entry.Animation.Name == DownAniName || entry.Animation.Name == "down")
        {
            // After diving, every track is cleared, leaving no animation running while the enemy
            // is underwater.
            spine.AnimationState.ClearTracks();
        }
        else if (entry.Animation.Name == attackAniName || entry.Animation.Name == "attack")
        {
            // Goes idle first and then applies the traps, once the attack animation has finished.
            StartIdleAni();
            EffectTower();
        }
    }

}
