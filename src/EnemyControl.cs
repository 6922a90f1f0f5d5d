/*
 * Drives one enemy through a per-frame state machine: Update calls SelfUpdate, then dispatches on
 * State to handlers that walk a waypoint path, close in on a target held by the Combat component,
 * wait for it, or attack it. The object is destroyed when the path runs out or after death. The
 * State setter records the previous state and starts the matching Spine animation, which lets
 * freeze and stun later restore lastState. Attacking only starts an animation, and damage is dealt
 * from the Spine Complete handler subscribed in Start. Combat's death callback pays out gold,
 * experience and sometimes gems, and subclasses override the virtual hooks to change behaviour.
 */
using System.Collections.Generic;
using UnityEngine;
using Spine.Unity;
using Spine;
using UnityEngine.EventSystems;
using DG.Tweening;
using UnityEngine.UI;

/// <summary>
/// Status effects arrive as start/done pairs. Freeze and stun share controlCounter, so control
/// comes back only when the last of them has ended.
/// </summary>
[RequireComponent(typeof(Combat))]
public class EnemyControl : MonoBehaviour, ISlowDown, IFrozen, IDotDamage, IChange, IMoreDamage, IStun, IPointerClickHandler
{
    /// <summary>
    /// Found in Awake by type name. State animations use track 0, and the stun loop uses track 1.
    /// </summary>
    protected SkeletonAnimation spine;
    [SerializeField]
    private CharacterState state = CharacterState.Moving;
    /// <summary>
    /// Holds the state before the most recent real change. FrozenDone and StunDone return to it.
    /// </summary>
    protected CharacterState lastState;
    protected Combat combat;
    protected LevelManager levelManager;
    protected PlayerControl player;
    /// <summary>
    /// Counts the seconds spent in FightReady. Every exit from FightReady in UpdateFightReady sets
    /// it back to 0.
    /// </summary>
    protected float fightReadyTime;
    protected AudioSource audioSource;
    private FightScene fightScene;
    private Canvas canvas;
    /// <summary>
    /// Counts the freezes and stuns that are active now. For example, Stun and then Frozen raise it
    /// to 2, StunDone lowers it to 1 with no visible change, and FrozenDone lowers it to 0 and
    /// restores lastState.
    /// </summary>
    private int controlCounter;

    [Tooltip("怪物名称")]
    public string enemyName;
    [Tooltip("怪物描述")]
    public string enemyDescription;
    [Tooltip("移动速度")]
    public float moveSpeed;
    [Tooltip("是否是boss怪")]
    public bool isBoss;
    [Tooltip("待机动画名称（空置则使用默认名称）")]
    public string idleAniName;
    [Tooltip("移动动画名称（空置则使用默认名称）")]
    public string MoveAniName;
    [Tooltip("攻击动画名称（空置则使用默认名称）")]
    public string attackAniName;
    [Tooltip("死亡动画名称（空置则使用默认名称）")]
    public string DieAniName;
    [Tooltip("眩晕动画名称（空置则使用默认名称）")]
    public string StunAniName;
    [Tooltip("攻击是对地还是对空")]
    public AttackType attackType = AttackType.Ground;

    /// <summary>
    /// Waypoints in world space. UpdateMoving consumes them from the front, and SetPath appends to
    /// the end.
    /// </summary>
    protected List<Vector3> path = new List<Vector3>();
    [Tooltip("角色类型")]
    public CharacterType characterType = CharacterType.Ground;
    [Tooltip("逃脱后玩家损失的生命值")]
    public int escapeValue = 1;
    [Tooltip("死亡后给予玩家的战场资金")]
    public int battleGold = 5;
    [Tooltip("死亡后掉落钻石的概率")]
    public float diamondChance = 0.05f;
    [Tooltip("死亡后掉落钻石数")]
    public int diamond = 1;
    [Tooltip("死亡后给予的经验值")]
    public int exp = 1;

    /// <summary>
    /// Set for one second after FightReady times out. While it is set, the State setter refuses to
    /// go back into FightReady.
    /// </summary>
    private bool lockFightReady;

    public CharacterState State
    {
        get
        {
            return state;
        }

        // Setting the same state again skips the lastState update but still restarts the
        // animation. FightReady is refused while lockFightReady is set. Uncontrol, Change,
        // Fighting, FightMoving and Reached leave the animation untouched.
        protected set
        {
            if (value != state)
            {
                if (value == CharacterState.FightReady && lockFightReady) { return; }
                lastState = state;
                state = value;
            }

            // An exception from Spine, such as one for an animation name the skeleton lacks, is
            // only logged. The state field has already changed by this point.
            try
            {
                // Moving, FightReady and Idle loop their animations, while Dead plays its
                // animation once.
                if (state == CharacterState.Moving)
                {
                    if (!string.IsNullOrEmpty(MoveAniName))
                    {
                        spine.AnimationState.SetAnimation(0, MoveAniName, true);
                    }
                    else
                    {
                        spine.AnimationState.SetAnimation(0, "move", true);
                    }
                }
                else if (state == CharacterState.Dead)
                {
                    if (!string.IsNullOrEmpty(DieAniName))
                    {
                        spine.AnimationState.SetAnimation(0, DieAniName, false);
                    }
                    else
                    {
                        spine.AnimationState.SetAnimation(0, "die", false);
                    }
                }
                else if (state == CharacterState.FightReady)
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
                else if (state == CharacterState.Idle)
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
            }
            catch (System.Exception e)
            {
                Debug.Log(e.Message);
            }

        }
    }

    void Awake()
    {
        spine = GetComponent("SkeletonAnimation") as SkeletonAnimation;
        combat = GetComponent("Combat") as Combat;
        // The death and hit callbacks are registered with Combat in Awake, before Start runs Init.
        combat.AddDeadCallBack(DeadCb);
        combat.AddBeHittedCallBack(BeHittedCb);
    }

	// Use this for initialization
	void Start()
    {
        Init();
        // Complete fires each time an animation finishes. Damage timing depends on it, and
        // subclasses change what happens by overriding the handler.
        spine.AnimationState.Complete += SpineAniCompleteCallBack;
    }

    protected void Init()
    {
        // Looks up scene objects by tag or name. EnemyControl8 calls this from its own Start, so
        // the setup must stay in Init rather than in Start.
        levelManager = GameObject.FindWithTag("LevelManager").GetComponent<LevelManager>();

        player = GameObject.FindWithTag("Player").GetComponent<PlayerControl>();
        audioSource = GetComponent<AudioSource>();

        fightScene = Camera.main.GetComponent<FightScene>();
        canvas = GameObject.Find("Canvas").GetComponent<Canvas>();

        if (isBoss)
        { 
            //播放boss背景音乐
            BGMControl bgmControl = GameObject.Find("BgmControl").GetComponent<BGMControl>();
            bgmControl.PlayBossBgm();
        }
    }
	
	// Update is called once per frame
	void Update ()
    {
        // Runs every frame before the dispatch, whatever the state, including Dead and Uncontrol.
        SelfUpdate();

        switch (State)
        {
            case CharacterState.Idle:
                UpdateIdle();
                break;
            case CharacterState.Moving:
                UpdateMoving();
                break;
            case CharacterState.Fighting:
                UpdateFighting();
                break;
            case CharacterState.FightReady:
                UpdateFightReady();
                break;
            case CharacterState.FightMoving:
                UpdateFightMoving();
                break;
            // Entered from UpdateMoving once the path is empty, after the escape cost has been
            // taken.
            case CharacterState.Reached:
                //给玩家造成一定伤害之后，消失
                Destroy(gameObject);
                //震动手机
                Handheld.Vibrate();
                break;
            case CharacterState.Dead:
                // Runs on every frame the enemy stays Dead and gives the die animation 1.5 seconds
                // before the object goes.
                Destroy(gameObject, 1.5f);
                break;
            // Uncontrol and Change fall through to here, so the enemy stands still until the
            // effect that set them ends.
            default:
                break;
        } 
	}

    protected virtual void SelfUpdate()
    {

    }

    protected virtual void UpdateIdle()
    {

    }

    protected virtual void UpdateMoving()
    {
        if (path.Count != 0)
        {
            // The skeleton faces right, with FlipX false, only when the next waypoint lies further
            // to the right.
            if (transform.position.x < path[0].x)
                spine.skeleton.FlipX = false;
            else
                spine.skeleton.FlipX = true;

            // A waypoint within one frame's step is dropped. For example, with moveSpeed 2 and
            // deltaTime 0.02 the step is 0.04, so a waypoint 0.03 away is removed and the move
            // that same frame heads toward the following one.
            if (MyUtility.Distance2D(transform.position, path[0]) <= moveSpeed * Time.deltaTime)
            {
                path.RemoveAt(0);
            }
            if (path.Count != 0)
                transform.position = Vector3.MoveTowards(transform.position, path[0], moveSpeed * Time.deltaTime);
        }
        else
        {
            //没有路径，说明到达终点，作为逃脱
            State = CharacterState.Reached;

            // Runs only once, because the state is now Reached and UpdateMoving is not called
            // again before Update destroys the object.
            levelManager.AllowedEscape -= escapeValue;
        }
    }

    protected virtual void UpdateFighting()
    {
        //在攻击前目标死亡
        if (combat.TargetIsDead())
        {
            State = CharacterState.Moving;
        }
        else
        {
            // Faces the target: FlipX is true when the target is level with the enemy or to its
            // left.
            if (transform.position.x >= combat.TargetObject.transform.position.x)
                spine.skeleton.FlipX = true;
            else
                spine.skeleton.FlipX = false;

            if (combat.CheckCanAttack())
            {
                // Resets Combat's attack timer as the attack animation starts. The damage itself
                // lands later, in SpineAniCompleteCallBack.
                combat.CurrAttackDeltaTime = 0f;
                Attack();
            }

            // Leaving attack range sends the enemy back to Moving, and it resumes its path from
            // where it stopped.
            if (!combat.IsInAttackRange())
                State = CharacterState.Moving;
        }
    }

    protected virtual void UpdateFightReady()
    {
        //在战斗准备状态下目标死亡
        if (combat.TargetIsDead())
        {
            State = CharacterState.Moving;
            fightReadyTime = 0;
            return;
        }

        fightReadyTime += Time.deltaTime;
        if (fightReadyTime >= 2f)//超过攻击目标（对向移动）
        {
            State = CharacterState.Moving;
            fightReadyTime = 0;

            // The lock plus the one-second Invoke keep the enemy from being pulled back into
            // FightReady right after it gives up.
            lockFightReady = true;
            // Invoke finds the method by its string name, so renaming ResetLockFightReady silently
            // stops the lock from clearing.
            Invoke("ResetLockFightReady", 1);
        }
        else if (combat.IsInAttackRange())//进入攻击范围，进行攻击
        {
            State = CharacterState.Fighting;
            fightReadyTime = 0;
        }
    }

    private void ResetLockFightReady()
    {
        lockFightReady = false;
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        // Strips "(Clone)" so FightScene receives the prefab's name rather than the instance name.
        fightScene.FightClickEnemy(gameObject, name.Replace("(Clone)", string.Empty));
    }

    protected virtual void UpdateFightMoving()
    {
        if (combat == null)
            return;

        //在战斗移动状态下目标死亡
        if (combat.TargetIsDead())
        {
            State = CharacterState.Moving;
        }
        else
        {
            // Heads straight for the target and ignores the path. The path resumes only when the
            // state returns to Moving.
            transform.position = Vector3.MoveTowards(transform.position, combat.TargetObject.transform.position, moveSpeed * Time.deltaTime);

            if (combat.IsInAttackRange())//进入攻击范围，准备进行攻击
            {
                State = CharacterState.Fighting;
            }
        }
    }

    /// <summary>
    /// Appends copies to the existing path instead of replacing it, so the caller's list stays
    /// separate from this one.
    /// </summary>
    public void SetPath(List<Vector3> p)
    {
        foreach (Vector3 v in p)
        {
            path.Add(new Vector3(v.x,v.y,v.z));
        }
        State = CharacterState.Moving;
    }

    private void DeadCb(GameObject sender, GameObject attacker)
    { 
        // This guard means the rewards and the win check run only once, even if Combat reports the
        // death again.
        if (State != CharacterState.Dead)
        {
            //dead state
            State = CharacterState.Dead;
            //play dead sound
            PlayDeadSound();
            levelManager.BattleGold += battleGold;
            // Experience goes to the player only when the enemy dies within player.expRange in 2D
            // distance.
            if (MyUtility.Distance2D(transform.position, player.transform.position) <= player.expRange)
            {
                //增加投石机所获的经验值
                player.AddExp(exp);
            }
            //一定概率爆钻石
            if (Random.value <= diamondChance)
            {
                // The gem count rises before the popup is created, so the reward does not depend
                // on the effect prefab.
                levelManager.collectedGems += diamond;

                // Converts the position to screen coordinates because the popup is created under
                // the UI canvas.
                Vector3 worldScreenPos = Camera.main.WorldToScreenPoint(transform.position);
                GameObject diamondPrefab = Resources.Load<GameObject>("Effects/Common/Diamond");
                GameObject diamondEffectIns = Instantiate(diamondPrefab, worldScreenPos, diamondPrefab.transform.rotation, canvas.transform);
                // Expects a Text component at child 0 of child 0 in the Diamond prefab.
                diamondEffectIns.transform.GetChild(0).GetChild(0).GetComponent<Text>().text = "+" + diamond;
            }

            //如果是boss怪物，显示结算界面
            if (isBoss && fightScene != null)
            {
                // A boss dying ends the battle as a win. The fightScene null check lets a boss die
                // without one.
                fightScene.SetWin();
            }
        }
    }

    private void PlayDeadSound()
    {
        MusicAndSound.Instance().PlaySound(audioSource, audioSource.clip);
    }

    public void MakeEnemyReadyFight(GameObject sender)
    {
        // A dead or uncontrolled enemy ignores the call. Any other state, Change included, is
        // switched to FightReady.
        if (State == CharacterState.Dead || State == CharacterState.Uncontrol)
        {
            return;
        }
        State = CharacterState.FightReady;
        // The target is still assigned when lockFightReady has made the setter refuse FightReady.
        combat.TargetObject = sender;
    }

    void OnDestroy()
    {
        // Runs both for enemies that escaped and for enemies that died, so LevelManager drops the
        // object in either case.
        levelManager.EnemyRemove(gameObject);
    }

    void BeHittedCb(GameObject sender, GameObject attacker)
    {

    }

    protected virtual void SpineAniCompleteCallBack(TrackEntry entry)
    {
        // Damage lands when the attack animation completes, whether it uses the custom name or the
        // default "attack".
        if (entry.Animation.Name == attackAniName || entry.Animation.Name == "attack")
        {
            combat.Hit(combat.AttackMin, combat.AttackMax, combat.DamagesType);
        }
    }

    protected virtual void Attack()
    {
        PlayAttackAni();
    }

    protected void PlayAttackAni()
    {
        try
        {
            // The attack animation does not loop, so its Complete event marks the moment of the
            // hit.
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
    }

    public void SlowDown(float slowPercent)
    {
        // Values outside 0 to 1 are ignored here and in SlowDownDone, so a start and its done must
        // use the same value.
        if (slowPercent > 1f || slowPercent < 0f)
        {
            return;
        }

        // Slows multiply together. For example, speed 4 slowed by 0.5 twice gives 2 and then 1.
        // Undoing each by dividing by 0.5, in either order, gives 2 and then 4.
        moveSpeed -= moveSpeed * slowPercent;
    }

    public void SlowDownDone(float slowPercent)
    {
        if (slowPercent > 1f || slowPercent < 0f)
        {
            return;
        }
        // A slowPercent of exactly 1 has dropped the speed to 0 in SlowDown, and dividing 0 by
        // (1 - 1) here does not bring it back.
        moveSpeed /= (1f - slowPercent);
    }

    public void Frozen()
    {
        if (state == CharacterState.Dead)
        {
            return;
        }
        controlCounter++;
        // Sets the state before playing ice_1, because the setter does not touch the animation for
        // Uncontrol and would otherwise leave the wrong one running. If the enemy is already
        // Uncontrol, lastState keeps the state from before the first effect.
        State = CharacterState.Uncontrol;
        spine.AnimationState.SetAnimation(0, "ice_1", false);
    }

    public void FrozenDone()
    {
        if (state == CharacterState.Dead)
        {
            return;
        }
        // The state is restored only when this freeze was the last active freeze or stun.
        if (--controlCounter == 0)
        {
            spine.AnimationState.SetAnimation(0, "ice_2", false);
            // Going back through the setter replays the animation for the restored state.
            State = lastState;
        }

    }

    public void DotDamage(DebuffDot debuff)
    {
        // Damage over time always arrives as DamageType.Physics, whatever the debuff's source.
        combat.BeHitted(debuff.caster, debuff.damage, DamageType.Physics);
    }

    public void Change()
    {
        if (isBoss)
        {
            return;
        }
        if (state == CharacterState.Dead)
        {
            return;
        }
        combat.SetBloodBarVisible(false);
        State = CharacterState.Change;

        GameObject chickenPrefab = Resources.Load<GameObject>("Prefabs/ji");
        // Swaps in the skeleton data of the Prefabs/ji prefab. Initialize(true) then rebuilds the
        // skeleton from that data.
        spine.skeletonDataAsset = chickenPrefab.GetComponent<SkeletonAnimation>().SkeletonDataAsset;
        spine.Initialize(true);
        spine.AnimationState.SetAnimation(0, "idle", true);
    }

    public void ChangeDone()
    {
        if (isBoss)
        {
            return;
        }
        if (state == CharacterState.Dead)
        {
            return;
        }
        // Sets Dead directly, without going through Combat's death, so DeadCb does not run and no
        // gold, experience or gems are given. Update then destroys the object after 1.5 seconds.
        State = CharacterState.Dead;

    }

    public void MoreDamage(int damage)
    {
        // Flat bonuses add together, and each MoreDamageDone must subtract the same amount it
        // added.
        combat.MoreDamage += damage;
    }

    public void MoreDamageDone(int damage)
    {
        combat.MoreDamage -= damage;
    }

    public void MoreDamagePercent(float addedPercent)
    {
        // Percent bonuses multiply together. For example, 1.5 applied twice gives 2.25, and
        // dividing by 1.5 twice returns to 1.
        combat.MoreDamagePercent *= addedPercent;
    }

    public void MoreDamagePercentDone(float addedPercent)
    {
        combat.MoreDamagePercent /= addedPercent;
    }

    public void Stun()
    {
        if (state == CharacterState.Dead)
        {
            return;
        }
        State = CharacterState.Uncontrol;
        controlCounter++;
        if (!string.IsNullOrEmpty(StunAniName))
        {
            // The stun loop plays on track 1, above the track-0 animation. StunDone clears only
            // track 1.
            spine.AnimationState.SetAnimation(1, StunAniName, true);
        }
        else
        {
            spine.AnimationState.SetAnimation(1, "vertigo", true);
        }
    }

    public void StunDone()
    {
        if (state == CharacterState.Dead)
        {
            return;
        }
        if (--controlCounter == 0)
        {
            spine.AnimationState.ClearTrack(1);
            State = lastState;
        }
    }
}
