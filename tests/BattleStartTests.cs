/*
 * Runs the level-1 battle through two whole games and checks the bookkeeping that follows. One
 * test lets the first enemy walk its route with no tower in the way, then checks lives and the
 * lives label. The other drags a tower onto the base and steps the game until it is won or lost,
 * keeping its own count of gold and gems. It then checks the delayed first-clear panel, the stars,
 * the saved gems, the music and the next unlocked level. Each test starts from TestWorld.Fresh()
 * and ends by asserting that Host.Errors is empty.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The battle of the start (example/BattleHost): level 1 with its route, rounds, base and tower.
/// </summary>
public class BattleStartTests
{
    [Fact]
    public void AnEnemyWalkingItsRouteToTheEndCostsLives()
    {
        TestWorld.Fresh();
        BattleHost.Battle b = BattleHost.Build();
        int lives = b.Level.AllowedEscape;
        // Steps up to 300 frames until the first enemy appears; Enemies[0] below assumes one did.
        for (int i = 0; i < 300 && b.Level.Enemies.Count == 0; i++) Host.Step(BattleHost.Dt);
        GameObject enemy = b.Level.Enemies[0];
        int cost = enemy.GetComponent<EnemyControl>().escapeValue;
        Vector3 last = enemy.transform.position;
        // The loop stops once the enemy is destroyed, so last holds its position from the frame
        // before, which the end-of-route check uses. The 900-frame cap stops a stuck enemy from
        // looping forever.
        for (int i = 0; i < 900 && enemy != null; i++)
        {
            last = enemy.transform.position;
            Host.Step(BattleHost.Dt);
        }
        // One more step before the assertions, so the level's enemy list has a frame to catch up
        // with the destroyed enemy.
        Host.Step(BattleHost.Dt);

        // Unity's overloaded == reports a destroyed object as null, so this checks that the enemy
        // was destroyed, not that the reference was cleared.
        Assert.True(enemy == null);
        Assert.DoesNotContain(enemy, b.Level.Enemies);
        Assert.True(MyUtility.Distance2D(last, b.Level.routes[0].points.Last()) < 0.1f);
        Assert.Equal(lives - cost, b.Level.AllowedEscape);
        Assert.Equal((lives - cost).ToString(), b.Fight.textEscapeHealth.text);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void ATowerDraggedOntoTheBaseEarnsGoldAndGemsAndWins()
    {
        TestWorld.Fresh();
        // Every enemy drops a gem.
        BattleHost.Prefabs().spawns[0].enemyPrefab.GetComponent<EnemyControl>().diamondChance = 1f;
        BattleHost.Battle b = BattleHost.Scene();
        int lives = b.Level.AllowedEscape;
        int gems = Global.Instance().Gems;
        // Expected gold after paying tower 1's build cost; the loop below adds each kill's
        // battleGold to it.
        int gold = b.Level.BattleGold - MyUtility.GetTowerByID(1).GetComponent<TurretControl>().buildCost;
        b.DragTower(b.TowerSlots[0], b.TurretBase);
        Assert.Equal(gold, b.Level.BattleGold);
        Assert.Equal(1, b.TowersBuilt);

        // Every kill pays the enemy's battleGold, in the frame it dies.
        HashSet<GameObject> killed = new HashSet<GameObject>();
        for (int i = 0; i < 1800 && !b.Fight.IsWin && !b.Fight.IsFail; i++)
        {
            Host.Step(BattleHost.Dt);
            foreach (GameObject e in b.Level.Enemies)
                if (e.GetComponent<Combat>().Health <= 0 && killed.Add(e)) gold += e.GetComponent<EnemyControl>().battleGold;
            Assert.Equal(gold, b.Level.BattleGold);
        }
        Assert.True(b.Fight.IsWin);
        Assert.Equal(b.Level.spawns.Sum(s => s.count), killed.Count);
        Assert.Equal(lives, b.Level.AllowedEscape);
        Assert.Equal(killed.Count, b.Level.collectedGems);

        // The win panel of a first clear comes 3 s later, with the stars of a battle that lost no life
        // and the gems picked up.
        Host.Run(2.9f, BattleHost.Dt);
        // The checks at 2.9 s and 3.1 s bracket the 3 s delay: the panel is hidden just before it
        // and shown just after.
        Assert.False(b.Fight.canvasWinFirstTime.activeSelf);
        Host.Run(0.2f, BattleHost.Dt);
        Assert.True(b.Fight.canvasWinFirstTime.activeSelf);
        Assert.Equal(0f, Time.timeScale);
        Assert.Contains("star3", b.Fight.canvasWinFirstTime.GetComponent<Animator>().triggers);
        Assert.Equal(3, Global.Instance().GetLevelStar(1));
        Assert.Equal(gems + b.Level.collectedGems, Global.Instance().Gems);
        Assert.Equal("win", TestWorld.Music());
        Assert.Equal(2, Global.Instance().UnlockLevelNum);
        Assert.Empty(Host.Errors);
    }
}
