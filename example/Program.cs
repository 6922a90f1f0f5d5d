// The start: one battle on level 1, run frame by frame through the game's own classes. After a second the
// tower icon is dragged onto the base, after two the ground is tapped so the hero walks; the HUD is printed
// each second and the result once the battle is decided and its panel is up.
using System;
using System.Linq;
using UnityEngine;

public static class Program
{
    public static void Main()
    {
        Host.Reset(); // a new world and save, with a fixed random seed, so every run plays the same battle
        BattleHost.Battle battle = BattleHost.Build();
        FightScene fight = battle.Fight;
        int second = (int)Math.Round(1 / BattleHost.Dt);
        int decidedAt = -1;
        for (int frame = 1; frame < 300 * second && (decidedAt < 0 || frame < decidedAt + 5 * second); frame++)
        {
            if (frame == second) battle.DragTower(battle.TowerSlots[0], battle.TurretBase);
            if (frame == 2 * second) battle.Tap(new Vector3(3, -1, 0));
            Host.Step(BattleHost.Dt);
            if (decidedAt < 0 && (fight.IsWin || fight.IsFail)) decidedAt = frame;
            if (frame % second == 0)
                Console.WriteLine("{0,4}s  wave {1}  gold {2}  lives {3}  enemies {4}  towers {5}", frame / second,
                    fight.textWave.text, fight.textBattleGold.text, fight.textEscapeHealth.text,
                    battle.Level.Enemies.Count(e => e.GetComponent<Combat>().Health > 0), battle.TowersBuilt);
        }
        GameObject panel = new[] { fight.canvasWinFirstTime, fight.canvasWin, fight.canvasFail }.FirstOrDefault(p => p.activeSelf);
        Console.WriteLine("result: {0}  lives {1}  panel {2}  stars {3}  unlocked levels {4}  gems {5}",
            fight.IsWin ? "win" : fight.IsFail ? "fail" : "undecided", battle.Level.AllowedEscape, panel?.name ?? "none",
            Global.Instance().GetLevelStar(1), Global.Instance().UnlockLevelNum, Global.Instance().Gems);
    }
}
