using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Sits on the level prefab (tag "LevelManager"). Holds the level's gold, lives, routes and
/// spawn list, starts the rounds on its own on scaled time and keeps the list of live enemies.
/// </summary>
public class LevelManager : MonoBehaviour
{
    [Tooltip("开局时的战场资金")]
    public int BattleGold = 100;
    [Tooltip("玩家生命值（可承受的逃脱数）")]
    public int AllowedEscape = 20;
    [Tooltip("路线终点，英雄从第一个出发")]
    public Vector3[] endPoints;
    [Tooltip("怪物行走的路线")]
    public List<LevelRoute> routes = new List<LevelRoute>();
    [Tooltip("所有波次的出怪配置")]
    public List<SpawnConfig> spawns = new List<SpawnConfig>();
    [Tooltip("第一波开始前的秒数")]
    public float firstRoundDelay = 3f;
    [Tooltip("一波最后出怪到下一波开始的秒数")]
    public float roundInterval = 5f;

    // Diamonds picked up in this battle.
    public int collectedGems;

    private List<GameObject> enemies = new List<GameObject>();
    private List<SpawnConfig> configs = new List<SpawnConfig>();
    private int currRoundNumber;
    private int totalRoundsNumber;
    private float roundTime;
    private float waitTime;

    /// <summary>
    /// Live enemies; summoners add their minions here too.
    /// </summary>
    public List<GameObject> Enemies
    {
        get { return enemies; }
    }

    /// <summary>
    /// Spawns not made yet, one entry per enemy.
    /// </summary>
    public List<SpawnConfig> Configs
    {
        get { return configs; }
    }

    /// <summary>
    /// 0 before the first round; equals TotalRoundsNumber once the last round has started.
    /// </summary>
    public int CurrRoundNumber
    {
        get { return currRoundNumber; }
    }

    public int TotalRoundsNumber
    {
        get { return totalRoundsNumber; }
    }

    void Awake()
    {
        gameObject.tag = "LevelManager";
        foreach (SpawnConfig c in spawns)
        {
            int round = Mathf.Max(1, c.round);
            totalRoundsNumber = Mathf.Max(totalRoundsNumber, round);
            // An entry of several enemies becomes one pending spawn per enemy.
            for (int i = 0; i < c.count; i++)
            {
                SpawnConfig one = new SpawnConfig();
                one.round = round;
                one.enemyPrefab = c.enemyPrefab;
                one.route = c.route;
                one.delay = c.delay + i * c.interval;
                one.count = 1;
                configs.Add(one);
            }
        }
    }

    void Update()
    {
        // While the current round still has spawns, its clock runs and due enemies appear.
        if (currRoundNumber > 0 && HasSpawnsInRound(currRoundNumber))
        {
            roundTime += Time.deltaTime;
            SpawnDue();
            return;
        }
        if (currRoundNumber >= totalRoundsNumber)
        {
            return;
        }
        // Otherwise wait before the next round: firstRoundDelay before round 1, roundInterval
        // after the last spawn of the previous round.
        waitTime += Time.deltaTime;
        if (waitTime >= (currRoundNumber == 0 ? firstRoundDelay : roundInterval))
        {
            currRoundNumber++;
            roundTime = 0;
            waitTime = 0;
            SpawnDue();
        }
    }

    private bool HasSpawnsInRound(int round)
    {
        foreach (SpawnConfig c in configs)
        {
            if (c.round == round)
            {
                return true;
            }
        }
        return false;
    }

    private void SpawnDue()
    {
        for (int i = 0; i < configs.Count;)
        {
            SpawnConfig c = configs[i];
            if (c.round == currRoundNumber && c.delay <= roundTime)
            {
                configs.RemoveAt(i);
                Spawn(c);
            }
            else
            {
                i++;
            }
        }
    }

    /// <summary>
    /// Places the enemy at the first point of its route and sends it along the route.
    /// </summary>
    private void Spawn(SpawnConfig c)
    {
        if (c.enemyPrefab == null || c.route < 0 || c.route >= routes.Count || routes[c.route].points.Count == 0)
        {
            Debug.Log("LevelManager: bad spawn config skipped");
            return;
        }
        List<Vector3> points = routes[c.route].points;
        GameObject go = Instantiate(c.enemyPrefab, points[0], c.enemyPrefab.transform.rotation);
        enemies.Add(go);
        EnemyControl control = go.GetComponent<EnemyControl>();
        if (control != null)
        {
            control.SetPath(points);
        }
    }

    /// <summary>
    /// Called by each enemy when it is destroyed.
    /// </summary>
    public void EnemyRemove(GameObject enemy)
    {
        enemies.Remove(enemy);
    }
}

/// <summary>
/// A route the enemies walk, as world waypoints from start to end.
/// </summary>
[System.Serializable]
public class LevelRoute
{
    public List<Vector3> points = new List<Vector3>();
}

/// <summary>
/// One spawn entry of a round: count enemies of a prefab on a route, the first delay seconds
/// after the round starts and the rest interval seconds apart.
/// </summary>
[System.Serializable]
public class SpawnConfig
{
    [Tooltip("波次（从1开始）")]
    public int round = 1;
    public GameObject enemyPrefab;
    [Tooltip("LevelManager.routes中的路线序号")]
    public int route;
    [Tooltip("本波开始后的秒数")]
    public float delay;
    public int count = 1;
    public float interval = 1f;
}
