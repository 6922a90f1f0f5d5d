/*
 * A summoner. SelfUpdate runs a cooldown every frame and, when it expires, plays attack_2. When
 * that animation completes, ZhaoHuan spawns xiaoLangNum copies of xiaoLangPrefab in a ring around
 * the enemy, and the enemy goes back to its move animation. Each spawned unit copies this enemy's
 * remaining path and is registered in LevelManager.Enemies.
 */
using UnityEngine;
using Spine.Unity;
using Spine;

[RequireComponent(typeof(Combat))]
public class EnemyControl3 : EnemyControl
{
    [Tooltip("召唤生物")]
    public GameObject xiaoLangPrefab;
    [Tooltip("召唤单位数量")]
    public int xiaoLangNum = 5;
    [Tooltip("召唤冷却时间")]
    public float coolDownTime = 30f;
    private float summonTimer = 0f;
    public AudioClip soundZhaoHuan;

    protected override void SelfUpdate()
    {
        // This timer runs in every state because SelfUpdate is called before the state dispatch,
        // but a dead or uncontrolled enemy waits to summon until it can act again.
        summonTimer += Time.deltaTime;
        if (summonTimer >= coolDownTime && State != CharacterState.Dead && State != CharacterState.Uncontrol)
        {
            summonTimer = 0;
            // Plays attack_2 without changing State, so a Moving enemy keeps walking while the
            // summon animation plays.
            spine.AnimationState.SetAnimation(0, "attack_2", false);
            MusicAndSound.Instance().PlaySound(audioSource, soundZhaoHuan);
        }
    }

    protected override void SpineAniCompleteCallBack(TrackEntry entry)
    {
        if (entry.Animation.Name == attackAniName || entry.Animation.Name == "attack")
        {
            combat.Hit(combat.AttackMin, combat.AttackMax, combat.DamagesType);
        }
        else if (entry.Animation.Name == "attack_2")
        {
            ZhaoHuan();

            if (!string.IsNullOrEmpty(MoveAniName))
            {
                // Restores the move animation whatever the current State is.
                spine.AnimationState.SetAnimation(0, MoveAniName, true);
            }
            else
            {
                spine.AnimationState.SetAnimation(0, "move", true);
            }

        }
    }

    private void ZhaoHuan()
    {
        for (int i = 0; i < xiaoLangNum; ++i)
        {
            // Spaces the units evenly on a circle of radius 1.5. With 5 units the angles are 0,
            // 72, 144, 216 and 288 degrees, and z is forced to 0. A count of 0 spawns nothing.
            float angle = 360f / xiaoLangNum * i;
            float x = transform.position.x + 1.5f * Mathf.Cos(Mathf.Deg2Rad * angle);
            float y = transform.position.y + 1.5f * Mathf.Sin(Mathf.Deg2Rad * angle);
            GameObject go = Instantiate(xiaoLangPrefab, new Vector3(x, y, 0), Quaternion.identity);
            EnemyControl ec = go.GetComponent<EnemyControl>();
            // Hands over only the waypoints this enemy has not yet reached. SetPath copies them,
            // so each unit walks its own list.
            ec.SetPath(path);
            ec.escapeValue = 1;
            levelManager.Enemies.Add(go);
        }
    }
}
