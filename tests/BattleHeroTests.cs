/*
 * Drives whole battles frame by frame through BattleHost and Host, and checks the game's rules by
 * the state they leave behind: health, character states, HUD text, Time.timeScale, saved prefs and
 * the active scene. Each scenario starts with Battle, which calls TestWorld.Fresh, builds the
 * level-1 prefabs, lets a callback edit the LevelManager, and only then builds the scene. Until
 * steps the world one Dt at a time until a condition holds. Timings are therefore asserted as
 * windows: an effect still holds just before it should end and is gone just after. Reflection
 * helpers read and write non-public fields and build internal buff classes, and every test ends by
 * asserting that Host.Errors is empty.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Spine.Unity;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The battle of example/BattleHost beyond its start: level load, hero, enemy kinds, buffs and debuffs,
/// items, pause, tips, help and result; then the rules they rest on.
/// </summary>
public class BattleHeroTests
{
    /// <summary>
    /// Step length of every simulated frame here; a wait of s seconds in Until is about s / Dt
    /// steps.
    /// </summary>
    const float Dt = BattleHost.Dt;

    // A fresh save, the level-1 prefabs (changed by level), the "Fight" scene and its first frames.
    static BattleHost.Battle Battle(Action<LevelManager> level = null)
    {
        TestWorld.Fresh();
        LevelManager m = BattleHost.Prefabs();
        TestWorld.RegisterEffects();
        Icon("Enemy1");
        // The callback runs after the defaults are built and before BattleHost.Scene, so whatever
        // it changes on the LevelManager, its spawns or the save is what the scene starts from; a
        // null callback keeps the level-1 defaults.
        level?.Invoke(m);
        return BattleHost.Scene();
    }

    // The icon an enemy's tip shows.
    static void Icon(string enemy)
    {
        // The icon is a prefab whose SpriteRenderer's sprite is named after the enemy, registered
        // under Prefabs/EnemyIcon/ plus that name; the tip test reads the sprite name back.
        GameObject icon = Host.Prefab(enemy);
        icon.AddComponent<SpriteRenderer>().sprite = new Sprite { name = enemy };
        Host.Register("Prefabs/EnemyIcon/" + enemy, icon);
    }

    // The level's rounds replaced by one enemy of a new kind on route 0.
    static T Only<T>(LevelManager m, string name) where T : EnemyControl
    {
        // All existing spawn entries are dropped, so the level holds a single SpawnConfig with
        // only the new enemy set, and its icon is registered so a click can show its tip.
        T e = BattleHost.Enemy<T>(name);
        Icon(name);
        m.spawns.Clear();
        m.spawns.Add(new SpawnConfig { enemyPrefab = e.gameObject });
        return e;
    }

    static void Stats(EnemyControl e, int health, int attack = 10)
    {
        // Both OrigiHealth and Health are set so the unit starts full, and AttackMin equals
        // AttackMax so every hit from it has one fixed size.
        Combat c = C(e.gameObject);
        c.OrigiHealth = health;
        c.Health = health;
        c.AttackMin = c.AttackMax = attack;
    }

    // A wall across the hero's way north of its start, and a drawn path: pieces of the level prefab.
    static void Walls(LevelManager m)
    {
        Piece(m, "Path", new Vector3(0, 0, 1));
        // A 5 by 0.5 box at (8.5, 0.5); the tap test reads its bounds and checks the hero never
        // stands inside them.
        Piece(m, "Wall", new Vector3(8.5f, 0.5f, 0)).AddComponent<BoxCollider>().size = new Vector3(5, 0.5f, 1);
    }

    static GameObject Piece(LevelManager m, string tag, Vector3 at)
    {
        // Each piece is tagged with its own name so it can be found with FindWithTag; SetParent
        // with false keeps the given position local to the level prefab.
        GameObject go = new GameObject(tag) { tag = tag };
        go.transform.SetParent(m.transform, false);
        go.transform.localPosition = at;
        go.AddComponent<MeshRenderer>();
        return go;
    }

    static bool Until(Func<bool> done, float seconds = 30f)
    {
        // The condition is checked before each step, so one that already holds costs no frame; the
        // last check decides the result. A false result after a window is how a test shows an
        // effect still holds, e.g. a 2 s stun is still on after 1.9 s.
        for (float t = 0; t < seconds && !done(); t += Dt) Host.Step(Dt);
        return done();
    }

    static GameObject FirstEnemy(BattleHost.Battle b)
    {
        // Waits up to 30 s for the first spawn, then steps once more so the enemy has had a frame
        // since it joined the list.
        Assert.True(Until(() => b.Level.Enemies.Count > 0));
        Host.Step(Dt);
        return b.Level.Enemies[0];
    }

    static Combat C(GameObject go) { return go.GetComponent<Combat>(); }
    static EnemyControl E(GameObject go) { return go.GetComponent<EnemyControl>(); }
    static float Dist(GameObject a, GameObject b) { return MyUtility.Distance2D(a.transform.position, b.transform.position); }
    /// <summary>
    /// Calls the enemy's click handler directly with a new PointerEventData instead of raycasting a
    /// screen point.
    /// </summary>
    static void Click(GameObject enemy) { E(enemy).OnPointerClick(new PointerEventData(EventSystem.current)); }

    // Effects as a hit carries them (the way items, skills and bullets hand them on).
    static void Give(GameObject to, GameObject from, params BuffDebuff[] effects)
    {
        // A hit of 0 physical damage carries the effects, so only the effects change the target.
        C(to).BeHitted(from, 0, DamageType.Physics, effects.ToList());
    }

    // Effects sent straight to a unit's EffectControl, as the tower auras and the sea king do.
    static void Send(GameObject to, BuffDebuff effect)
    {
        // The receiver is set by hand because no hit fills it in; SendMessage then calls
        // ProcessNewEffect on the object's components, and the towers and the soldier here are
        // given an EffectControl before effects are sent.
        effect.reciever = to;
        to.SendMessage("ProcessNewEffect", new List<BuffDebuff> { effect });
    }

    // A buff class of the game's own assembly only (internal), made as its tower makes it.
    static BuffDebuff Internal(string type, params object[] args)
    {
        // The type is looked up by name in BuffDebuff's assembly and built with the constructor
        // that matches args; an unknown name gives a null type, and Activator then throws.
        return (BuffDebuff)Activator.CreateInstance(typeof(BuffDebuff).Assembly.GetType(type), args);
    }

    // A serialized or protected field of the game's classes (the inspector's value).
    static FieldInfo Field(Type type, string name)
    {
        // Walks up from the runtime type with DeclaredOnly, because GetField does not return
        // private fields declared on a base class; the first class in the chain that declares the
        // name wins, and MissingFieldException is thrown when none does.
        for (Type t = type; t != null; t = t.BaseType)
        {
            FieldInfo f = t.GetField(name, BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
            if (f != null) return f;
        }
        throw new MissingFieldException(name);
    }
    /// <summary>
    /// Both use the object's runtime type, so fields of the concrete component are found; Get's
    /// cast throws if the field holds another type.
    /// </summary>
    static void Set(object o, string name, object v) { Field(o.GetType(), name).SetValue(o, v); }
    static T Get<T>(object o, string name) { return (T)Field(o.GetType(), name).GetValue(o); }


    // ---------------------------------------------------------------- the parts

    [Fact]
    public void TheLevelLoadsWithItsHudAndRoundsAndHidesPathAndWalls()
    {
        BattleHost.Battle b = Battle(Walls);

        // The level prefab and the background are cloned into the scene, and the Path and Wall
        // pieces added by Walls must come up hidden.
        Assert.Equal("level1RM(Clone)", b.Level.name);
        Assert.NotNull(GameObject.Find("Bg1(Clone)"));
        Assert.False(GameObject.FindWithTag("Path").GetComponent<Renderer>().enabled);
        Assert.False(GameObject.FindWithTag("Wall").GetComponent<MeshRenderer>().enabled);
        // Level 1 has two rounds, so the counter reads 0/2 before the first one.
        Assert.Equal("0/2", b.Fight.textWave.text);
        Assert.Equal(b.Level.BattleGold.ToString(), b.Fight.textBattleGold.text);
        Assert.Equal(b.Level.AllowedEscape.ToString(), b.Fight.textEscapeHealth.text);
        // Skills not learned hide their buttons.
        Assert.All(b.Fight.skillCoolDownImgs, i => Assert.False(i.transform.parent.gameObject.activeSelf));

        // The rounds start on their own: the first after firstRoundDelay, the next roundInterval after its last spawn.
        Assert.True(Until(() => b.Level.Enemies.Count > 0, b.Level.firstRoundDelay + 0.1f));
        // Until returns on the frame the first enemy appears; one more step comes before each read
        // of the wave text.
        Host.Step(Dt);
        Assert.Equal("1/2", b.Fight.textWave.text);
        Assert.True(Until(() => b.Level.CurrRoundNumber == 2, 15f));
        Host.Step(Dt);
        Assert.Equal("2/2", b.Fight.textWave.text);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void ATapMovesTheHeroAlongItsPathAroundAWall()
    {
        BattleHost.Battle b = Battle(Walls);
        PlayerControl hero = b.Hero;
        Bounds wall = GameObject.FindWithTag("Wall").GetComponent<BoxCollider>().bounds;
        // The target is at x 8.5, the same x as the middle of the wall.
        Vector3 to = new Vector3(8.5f, 3f, 0);

        b.Tap(to);
        // The path ends exactly at the tapped point.
        Assert.True(hero.Path.Count >= 2);
        Assert.Equal(to, hero.Path.Last());
        // Two frames let the hero leave Idle before its state is read.
        Host.Run(2 * Dt);
        Assert.Equal(CharacterState.Moving, hero.State);
        bool crossed = false;
        Assert.True(Until(() =>
        {
            Vector3 p = hero.transform.position;
            // crossed latches true on any frame where the hero is strictly inside the wall's
            // bounds in x and y; the wait ends when the hero is Idle again, within 10 s.
            crossed |= p.x > wall.min.x && p.x < wall.max.x && p.y > wall.min.y && p.y < wall.max.y;
            return hero.State == CharacterState.Idle;
        }, 10f));
        Assert.False(crossed);
        // Arrival means being within 0.1 of the tap point by the 2D distance.
        Assert.True(MyUtility.Distance2D(to, hero.transform.position) < 0.1f);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void TheHeroFightsAnEnemyInRangeAndItsExperienceRaisesAndSavesItsLevel()
    {
        BattleHost.Battle b = Battle(m =>
        {
            // A slow enemy with 20 health worth 60 experience; the checks below expect that kill
            // to give level 2 exactly, with 0 experience left.
            EnemyControl e = E(m.spawns[0].enemyPrefab);
            e.exp = 60;
            e.moveSpeed = 0.5f;
            Stats(e, 20);
            m.endPoints = new[] { new Vector3(-6, 2, 0) };
            // The level-up help prefab is registered so the first level-up can load it.
            GameObject help = Host.Prefab("CanvasLevelUpHelp");
            help.AddComponent<LevelUpHelp>();
            Host.Register("Prefabs/CanvasLevelUpHelp", help);
        });
        PlayerControl hero = b.Hero;
        GameObject enemy = FirstEnemy(b);
        bool fought = false;
        Assert.True(Until(() =>
        {
            // fought latches on any frame where the hero is Fighting this very enemy.
            fought |= hero.State == CharacterState.Fighting && hero.PlayerCombat.TargetObject == enemy;
            return PlayerControl.PlayerLevel == 2;
        }));
        Assert.True(fought);
        Assert.Equal(0, C(enemy).Health);
        Assert.Equal(0, PlayerControl.PlayerCurrExp);
        Host.Step(Dt);
        Assert.Equal("2", b.Fight.levelText.text);

        // The first level-up shows its help, which holds the battle until "Got it".
        LevelUpHelp tip = UnityEngine.Object.FindObjectOfType<LevelUpHelp>();
        Assert.Equal(0f, Time.timeScale);
        tip.BtnGotIt();
        Host.Step(Dt);
        Assert.Equal(1f, Time.timeScale);

        // Leaving the battle saves the level.
        b.Fight.BtnQuit();
        Host.Step(Dt);
        Assert.Equal("MapRoom", SceneManager.GetActiveScene().name);
        // The saved level is read with a default of 1, so an unsaved key reads as level 1 and
        // fails the check.
        Assert.Equal(2, PlayerPrefs.GetInt("PlayerLevel", 1));
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void TheHeroDiesAndComesBackAfterItsReliveTime()
    {
        BattleHost.Battle b = Battle(m =>
        {
            // A dragon with 5000 health and 1000 attack; kind 6 seeks out the hero by itself (see
            // the next test), so the hero dies without a tap.
            Stats(Only<EnemyControl6>(m, "Dragon"), 5000, 1000);
            m.endPoints = new[] { new Vector3(-6, 2, 0) };
        });
        PlayerControl hero = b.Hero;
        Assert.True(Until(() => hero.State == CharacterState.Dead));
        Host.Step(Dt);
        // The relive cooldown image starts full just after death.
        Assert.True(b.Fight.playerReliveCDImg.fillAmount > 0.99f);
        List<Vector3> path = hero.Path.ToList();
        // A tap while dead must leave the path as it was; the copy taken before is compared by
        // value.
        b.Tap(new Vector3(0, 0, 0));
        Assert.Equal(path, hero.Path);

        // Half of reliveTime later the image is half full, within 0.02.
        Host.Run(hero.reliveTime / 2);
        Assert.InRange(b.Fight.playerReliveCDImg.fillAmount, 0.48f, 0.52f);
        // Relive comes within the rest of reliveTime plus 0.1 s, at full health.
        Assert.True(Until(() => hero.State == CharacterState.Relive, hero.reliveTime / 2 + 0.1f));
        Assert.Equal(hero.PlayerCombat.OrigiHealth, hero.PlayerCombat.Health);
        // The Relive state lasts reliveLastedTime, and then the hero is Idle.
        Host.Run(hero.reliveLastedTime + 0.1f);
        Assert.Equal(CharacterState.Idle, hero.State);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void SkillsActByTheirLevelWithCooldownsOnTheSkillButtons()
    {
        BattleHost.Battle b = Battle(m =>
        {
            // Skill levels are saved before the scene starts: skill 0 at 1, 2 at 2, 3 at 1 and 4
            // at 3; skill 1 gets its level later through SkillsArray.
            foreach ((int skill, int level) in new[] { (0, 1), (2, 2), (3, 1), (4, 3) }) PlayerPrefs.SetInt("SkillLevel" + skill, level);
            EnemyControl e = E(m.spawns[0].enemyPrefab);
            Stats(e, 5000);
            e.moveSpeed = 0.5f;
            m.endPoints = new[] { new Vector3(-6, 2, 0) };
        });
        PlayerControl hero = b.Hero;
        Combat hc = hero.PlayerCombat;
        Image[] cd = b.Fight.skillCoolDownImgs;
        Assert.All(cd, i => Assert.True(i.transform.parent.gameObject.activeSelf));

        // 4: armour by level. 0: below 10% health, 40% back in five ticks over 1.5 s.
        Assert.Equal(ArmorValueType.Hight, hc.PhysicalArmor);
        Assert.Equal(ArmorValueType.Hight, hc.MagicArmor);
        // Skill 0 gives back 40% of OrigiHealth in five ticks, each rounded down on its own: with
        // OrigiHealth 1005 that is 5 * (int)(402 / 5) = 5 * 80 = 400, not 402.
        hc.Health = hc.OrigiHealth / 10;
        int low = hc.Health;
        Host.Run(2f);
        Assert.Equal(low + 5 * (int)(hc.OrigiHealth * 0.4f / 5), hc.Health);

        // 2 (Furor, button 0) at level 2: 200 damage and a stun after 1 s, then 20 s of cooldown.
        GameObject enemy = FirstEnemy(b);
        Combat ec = C(enemy);
        // Waits until the enemy is within 1.5 of the hero before the skill is used.
        Assert.True(Until(() => Dist(enemy, hero.gameObject) < 1.5f));
        int before = ec.Health;
        float used2 = Time.time;
        b.Fight.BtnSkillUse(0);
        Assert.Equal(CharacterState.UseSkill, hero.State);
        // The damage lands within 1.2 s of the press and is exactly 200; the stun leaves the enemy
        // in Uncontrol.
        Assert.True(Until(() => ec.Health < before, 1.2f));
        Assert.Equal(200, before - ec.Health);
        Assert.Equal(CharacterState.Uncontrol, E(enemy).State);

        // 3 (Flying sword, button 1) at level 1: 200 damage in front after 1 s, 18 s of cooldown.
        before = ec.Health;
        float used3 = Time.time;
        b.Fight.BtnSkillUse(1);
        Assert.Equal(CharacterState.UseSkill, hero.State);
        Assert.True(Until(() => ec.Health < before, 1.2f));
        Assert.Equal(200, before - ec.Health);
        // Each fill is the share of its cooldown still to run, checked to two decimals: 8 s after
        // Furor, for example, it is 1 - 8 / 20 = 0.6.
        Host.Run(6.9f);
        Assert.Equal(1 - (Time.time - used2) / 20, cd[0].fillAmount, 2);
        Assert.Equal(1 - (Time.time - used3) / 18, cd[1].fillAmount, 2);
        // A press while the cooldown runs must not start the skill.
        b.Fight.BtnSkillUse(0);
        Assert.NotEqual(CharacterState.UseSkill, hero.State);
        // The rest of Furor's 20 s runs out within 11.2 s, after which a press starts it again.
        Assert.True(Until(() => cd[0].fillAmount == 0, 11.2f));
        b.Fight.BtnSkillUse(0);
        Assert.Equal(CharacterState.UseSkill, hero.State);

        // 1 (Slashing strike) at level 3: some swings hit for 450 more.
        PlayerControl.SkillsArray[1].Level = 3;
        // biggest keeps the largest health drop of one frame, so a drop above 450 means a boosted
        // swing landed.
        int last = ec.Health, biggest = 0;
        Until(() =>
        {
            biggest = Math.Max(biggest, last - ec.Health);
            last = ec.Health;
            return biggest > 450;
        });
        // Until's result is not asserted here: if no swing passes 450 within 30 s, this range
        // check fails instead. A boosted swing is a normal hit of AttackMin to AttackMax plus 450.
        Assert.InRange(biggest, hc.AttackMin + 450, hc.AttackMax + 450);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void EnemyKindsFightTheHeroEachInItsOwnWay()
    {
        // 2 keeps walking while the hero engages it, to the end of its route.
        BattleHost.Battle b = Battle(m => Only<EnemyControl2>(m, "Runner"));
        // The runner reaches FightReady after the click yet keeps moving; at its route's end it is
        // destroyed, which the Unity null test sees, and one life is lost.
        GameObject e = FirstEnemy(b);
        int lives = b.Level.AllowedEscape;
        Click(e);
        Assert.True(Until(() => E(e).State == CharacterState.FightReady));
        Vector3 at = e.transform.position;
        Host.Run(0.5f);
        Assert.NotEqual(at, e.transform.position);
        Assert.True(Until(() => e == null));
        Assert.Equal(lives - 1, b.Level.AllowedEscape);

        // 4's hit stuns the hero for stunTime.
        b = Battle(m =>
        {
            // chance 1 makes every hit stun, each stun lasting 2 s; attackSpeed is written through
            // reflection.
            EnemyControl4 k = Only<EnemyControl4>(m, "Yeti");
            k.chance = 1;
            k.stunTime = 2;
            Set(C(k.gameObject), "attackSpeed", 5f);
        });
        Click(FirstEnemy(b));
        Assert.True(Until(() => b.Hero.State == CharacterState.Uncontrol));
        // The 2 s stun: still Uncontrol after 1.9 s, over within the next 0.2 s.
        Assert.False(Until(() => b.Hero.State != CharacterState.Uncontrol, 1.9f));
        Assert.True(Until(() => b.Hero.State != CharacterState.Uncontrol, 0.2f));

        // 20's web traps the hero and bites damagePerSecond a second until trapTime ends.
        b = Battle(m =>
        {
            // A spider with 100 health and 0 attack, so only the web's bites hurt the hero.
            EnemyControl20 k = Only<EnemyControl20>(m, "Spider");
            k.chance = 1;
            k.trapTime = 2;
            k.damagePerSecond = 50;
            k.trapEffectPrefab = Host.Prefab("Web");
            Stats(k, 100, 0);
            Set(C(k.gameObject), "attackSpeed", 5f);
        });
        Combat hc = b.Hero.PlayerCombat;
        Click(FirstEnemy(b));
        Assert.True(Until(() => b.Hero.State == CharacterState.Uncontrol));
        // Health is read when the trap begins, so only the bites during trapTime are counted.
        int health = hc.Health;
        Assert.False(Until(() => b.Hero.State != CharacterState.Uncontrol, 1.9f));
        Assert.True(Until(() => b.Hero.State != CharacterState.Uncontrol, 0.2f));
        // Low armour lets 60% through, as the combat test below shows: (int)(0.6 * 50) = 30 a
        // bite, 60 in all.
        Assert.Equal(2 * (int)(0.6 * 50), health - hc.Health); // two bites through the hero's low armour

        // 6 finds the hero by itself and hits it.
        b = Battle(m => Stats(Only<EnemyControl6>(m, "Dragon"), 5000, 30));
        e = FirstEnemy(b);
        Assert.True(Until(() => b.Hero.PlayerCombat.Health < b.Hero.PlayerCombat.OrigiHealth));
        // After hurting the hero, the dragon's target is the hero itself.
        Assert.Equal(b.Hero.gameObject, C(e).TargetObject);

        // 9 shoots the hero from its range.
        GameObject bullet = null;
        // bullet is assigned inside the callback, which runs during Battle; Bullet is added to the
        // same object that became bulletPref.
        b = Battle(m =>
        {
            EnemyControl9 k = Only<EnemyControl9>(m, "Rex");
            Set(C(k.gameObject), "attackDistance", 3f);
            C(k.gameObject).AlertDistance = 4;
            k.bulletSpeed = 8;
            k.bulletPref = bullet = Host.Prefab("RexBullet");
            bullet.AddComponent<Bullet>();
        });
        e = FirstEnemy(b);
        Assert.True(Until(() => b.Hero.PlayerCombat.Health < b.Hero.PlayerCombat.OrigiHealth));
        // The hero was hurt while more than 2.5 away, inside the attackDistance of 3, and the Rex
        // is Fighting.
        Assert.True(Dist(e, b.Hero.gameObject) > 2.5f);
        Assert.Equal(CharacterState.Fighting, E(e).State);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void ASummonerAddsItsPackTheSeaKingTrapsTowersAndABossDeathWins()
    {
        // 3 summons its pack around itself into the level's enemies, on its own way, but not while stunned.
        BattleHost.Battle b = Battle(m =>
        {
            // The king summons three wolves, with a cooldown of 1 s.
            EnemyControl3 k = Only<EnemyControl3>(m, "WolfKing");
            k.xiaoLangPrefab = BattleHost.Enemy<EnemyControl>("Wolf").gameObject;
            k.xiaoLangNum = 3;
            k.coolDownTime = 1;
        });
        GameObject king = FirstEnemy(b);
        // A 3 s stun is given before any summon.
        Give(king, b.Hero.gameObject, new BuffDebuff3(3f));
        // Nothing is summoned while stunned: still one enemy after 2.9 s, then four (the king and
        // three wolves) within 1.5 s more.
        Assert.False(Until(() => b.Level.Enemies.Count > 1, 2.9f));
        Assert.True(Until(() => b.Level.Enemies.Count == 4, 1.5f));
        foreach (GameObject wolf in b.Level.Enemies.Skip(1))
        {
            // Each wolf appears 1.4 to 1.6 from the king, walking, with an escapeValue of 1.
            Assert.InRange(Dist(wolf, king), 1.4f, 1.6f);
            Assert.Equal(CharacterState.Moving, E(wolf).State);
            Assert.Equal(1, E(wolf).escapeValue);
        }

        // 8 dives out of reach, comes up and traps the towers for trapTime.
        b = Battle(m =>
        {
            // The sea king stays up 3 s and under 1 s, with a 2 s trap; all its effect prefabs
            // share one object. Tower 1 gets the Turret tag and an EffectControl so the placed
            // tower can be found and can take the trap.
            EnemyControl8 k = Only<EnemyControl8>(m, "SeaKing");
            Stats(k, 100000);
            k.uponWaterTime = 3;
            k.underWaterTime = 1;
            k.trapTime = 2;
            k.effectBowen = k.effectShandian = k.effectJinGu = k.effectDown = k.effectUp = k.effectIdle = Host.Prefab("Fx");
            GameObject tower = MyUtility.GetTowerByID(1);
            tower.tag = "Turret";
            tower.AddComponent<EffectControl>();
        });
        // A tower is dragged from the first slot onto the turret base.
        b.DragTower(b.TowerSlots[0], b.TurretBase);
        TurretControl t = GameObject.FindWithTag("Turret").GetComponent<TurretControl>();
        GameObject sea = FirstEnemy(b);
        // Within 3 s the king dives and cannot be attacked; within 6 s more the tower is trapped,
        // and by then the king is back up. The 2 s trap still holds at 1.9 s and ends within 0.2 s
        // more.
        Assert.True(Until(() => !C(sea).canBeAttacked, 3f));
        Assert.True(Until(() => !Get<bool>(t, "isAttackAble"), 6f));
        Assert.True(C(sea).canBeAttacked);
        Assert.False(Until(() => Get<bool>(t, "isAttackAble"), 1.9f));
        Assert.True(Until(() => Get<bool>(t, "isAttackAble"), 0.2f));

        // A boss plays the boss music, and its death wins with rounds still to come.
        b = Battle(m =>
        {
            // grunt is read before Only clears the spawns, then added back as round 2 with four
            // enemies, so rounds remain when the boss dies.
            GameObject grunt = m.spawns[0].enemyPrefab;
            Only<EnemyControl>(m, "Boss").isBoss = true;
            m.spawns.Add(new SpawnConfig { round = 2, enemyPrefab = grunt, count = 4 });
        });
        GameObject boss = FirstEnemy(b);
        Host.Step(Dt);
        Assert.Equal("boss", TestWorld.Music());
        // 1000 magic damage kills the boss, and IsWin is true at once even though Configs still
        // holds round 2.
        C(boss).BeHitted(b.Hero.gameObject, 1000, DamageType.Magic);
        Assert.True(b.Fight.IsWin);
        Assert.NotEmpty(b.Level.Configs);
        // The first-win panel is checked after 3.1 s.
        Host.Run(3.1f);
        Assert.True(b.Fight.canvasWinFirstTime.activeSelf);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void EnemyDebuffsAreAppliedRefreshedAndUndoneWhenTheyEnd()
    {
        BattleHost.Battle b = Battle(m =>
        {
            // Six enemies with 1000 health, spawned 0.1 s apart, one for each debuff below.
            Stats(E(m.spawns[0].enemyPrefab), 1000);
            m.spawns[0].count = 6;
            m.spawns[0].interval = 0.1f;
        });
        Assert.True(Until(() => b.Level.Enemies.Count == 6));
        GameObject[] e = b.Level.Enemies.ToArray();
        GameObject hero = b.Hero.gameObject;
        float speed = E(e[0]).moveSpeed;

        Give(e[0], hero, new BuffDebuff37(0.5f, 2f));         // slow
        Give(e[1], hero, new BuffDebuff3(1f));                // stun
        Give(e[2], hero, new BuffDebuff28(1f));               // freeze
        Give(e[3], hero, new BuffDebuff31(1f, 10, 2f));       // dot
        Give(e[4], hero, new BuffDebuff26(1f));               // chicken
        Give(e[5], hero, new BuffDebuff7(1.5f, 1f));          // more damage
        // A slow of 0.5 halves the speed.
        Assert.Equal(speed / 2, E(e[0]).moveSpeed, 4);
        Assert.Equal(CharacterState.Uncontrol, E(e[1]).State);
        Assert.Equal(CharacterState.Uncontrol, E(e[2]).State);
        Assert.Equal("ice_1", e[2].GetComponent<SkeletonAnimation>().AnimationName);
        Assert.Equal(CharacterState.Change, E(e[4]).State);
        Assert.Same(Resources.Load<GameObject>("Prefabs/ji").GetComponent<SkeletonAnimation>().skeletonDataAsset,
            e[4].GetComponent<SkeletonAnimation>().skeletonDataAsset);
        // BuffDebuff7's 1.5 turns a hit of 100 into 150.
        C(e[5]).BeHitted(hero, 100, DamageType.Physics);
        Assert.Equal(1000 - 150, C(e[5]).Health);
        Vector3 stunned = e[1].transform.position, frozen = e[2].transform.position;

        // At 0.9 s the 1 s stun and freeze still hold their enemies in place.
        Host.Run(0.9f);
        Assert.Equal(stunned, e[1].transform.position);
        Assert.Equal(frozen, e[2].transform.position);
        Give(e[0], hero, new BuffDebuff37(0.5f, 2f));         // the slow again: refreshed, not doubled
        Assert.Equal(speed / 2, E(e[0]).moveSpeed, 4);

        // At 1.1 s both are Moving again, the chicken's 1 s has run out, the dot has ticked once
        // for 10, and the damage bonus is back to 1.
        Host.Run(0.2f);
        Assert.Equal(CharacterState.Moving, E(e[1]).State);
        Assert.Equal(CharacterState.Moving, E(e[2]).State);
        Assert.Equal(CharacterState.Dead, E(e[4]).State);     // the chicken's time is up
        Assert.Equal(1000 - 10, C(e[3]).Health);
        Assert.Equal(1f, C(e[5]).MoreDamagePercent);

        // At 2.1 s the dot (10 a tick for 2 s) has ticked twice, and the slow still holds because
        // the second one, given at 0.9 s, runs until about 2.9 s. At 3.2 s the dot stays at 20,
        // the speed is back, and the chicken is destroyed.
        Host.Run(1.0f);
        Assert.Equal(1000 - 20, C(e[3]).Health);
        Assert.Equal(speed / 2, E(e[0]).moveSpeed, 4);
        Host.Run(1.1f);
        Assert.Equal(1000 - 20, C(e[3]).Health);
        Assert.Equal(speed, E(e[0]).moveSpeed, 4);
        Assert.True(e[4] == null);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void TowerAndSoldierBuffsAreAppliedRefreshedAndUndone()
    {
        // Tower 1 gets an EffectControl before the scene, so the tower placed from it can take
        // effects.
        BattleHost.Battle b = Battle(m => MyUtility.GetTowerByID(1).AddComponent<EffectControl>());
        b.DragTower(b.TowerSlots[0], b.TurretBase);
        TurretControl t = UnityEngine.Object.FindObjectOfType<TurretControl>();
        // 14 + 30% is 18 and 30 + 30% is 39; taking the 30% off must give 14 and 30 back.
        t.attackMin = 14;
        t.attackMax = 30;
        // min and max are read back after the set: 14 and 30.
        int min = t.attackMin, max = t.attackMax;
        float range = t.attackDistance;

        // Tower 16's aura: range and attack by percent, refreshed while it lasts.
        Send(t.gameObject, Internal("BuffDebuff16", 0.5f, 0.3f, 1f));
        // BuffDebuff16(0.5, 0.3, 1): range times 1.5, and attack plus (int)(30% of it), 14 + 4 =
        // 18 and 30 + 9 = 39.
        Assert.Equal(range * 1.5f, t.attackDistance, 4);
        Assert.Equal(min + (int)(min * 0.3f), t.attackMin);
        Assert.Equal(max + (int)(max * 0.3f), t.attackMax);
        // Sent again at 0.6 s, the aura runs until 1.6 s: at 1.2 s it is still on and not doubled,
        // and at 1.7 s the values are 14 and 30 again.
        Host.Run(0.6f);
        Send(t.gameObject, Internal("BuffDebuff16", 0.5f, 0.3f, 1f));
        Host.Run(0.6f);
        Assert.Equal(min + (int)(min * 0.3f), t.attackMin);
        Host.Run(0.5f);
        Assert.Equal(range, t.attackDistance, 4);
        Assert.Equal(min, t.attackMin);
        Assert.Equal(max, t.attackMax);

        // Tower 36's frenzy: a flat bonus.
        Send(t.gameObject, Internal("BuffDebuff36", 10, 1f));
        // BuffDebuff36(10, 1) adds a flat 10 for 1 s.
        Assert.Equal(min + 10, t.attackMin);
        Host.Run(1.1f);
        Assert.Equal(min, t.attackMin);

        // The sea king's trap: the tower stops attacking.
        Send(t.gameObject, new BuffDebuffLiWeiTan(1f));
        // The trap clears isAttackAble, and it is set again after 1 s.
        Assert.False(Get<bool>(t, "isAttackAble"));
        Host.Run(1.1f);
        Assert.True(Get<bool>(t, "isAttackAble"));

        // Soldier 21's invincibility: hits do nothing while it lasts.
        GameObject s = new GameObject("Soldier21") { layer = 10 };
        // A soldier built by hand on layer 10; one step runs its first frame before the effect is
        // sent.
        s.transform.position = new Vector3(12, -8, 0);
        s.AddComponent<SkeletonAnimation>().skeletonDataAsset = new SkeletonDataAsset();
        s.AddComponent<BoxCollider>();
        s.AddComponent<EffectControl>();
        s.AddComponent<MinBingControl21>();
        Host.Step(Dt);
        // While BuffDebuff21 lasts, a hit of 50 leaves health unchanged; after 1.1 s the same hit
        // takes 50.
        Send(s, new BuffDebuff21(1f));
        int health = C(s).Health;
        C(s).BeHitted(b.Hero.gameObject, 50, DamageType.Physics);
        Assert.Equal(health, C(s).Health);
        Host.Run(1.1f);
        C(s).BeHitted(b.Hero.gameObject, 50, DamageType.Physics);
        Assert.Equal(health - 50, C(s).Health);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void ItemsFreezeStrikeAndHealAndAnEmptyOneOpensTheShopAtRisingPrices()
    {
        Global g = Global.Instance();
        BattleHost.Battle b = Battle(m =>
        {
            g.UnlockLevelNum = 6;   // every item unlocked; level 1 is played again
            // One ice, one missile and 500 gems; item 2, the heart, is left at none.
            for (int i = 0; i < 3; i++) g.SetItemUnlockTipHasShow(i);
            g.SetItemNum(0, 1);
            g.SetItemNum(1, 1);
            g.Gems = 500;
            Stats(E(m.spawns[0].enemyPrefab), 1500);
        });
        // The first round brings two enemies.
        Assert.True(Until(() => b.Level.Enemies.Count == 2));
        List<GameObject> es = b.Level.Enemies.ToList();
        Transform ice = b.Fight.itemImages[0].transform;
        // Child 1 of each item image shows its count as x and the number.
        Assert.Equal("x1", ice.GetChild(1).GetComponent<Text>().text);

        // Ice: every enemy frozen for 6 s.
        b.Fight.ItemPress(0);
        // Using the last ice leaves 0 and turns on child 0 of its image.
        Assert.Equal(0, g.GetItemNum(0));
        Assert.True(ice.GetChild(0).gameObject.activeSelf);
        Vector3 at = es[0].transform.position;
        // The freeze lasts 6 s: every enemy is Uncontrol and unmoved at 5.9 s, and Moving at 6.1
        // s.
        Host.Run(5.9f);
        Assert.All(es, e => Assert.Equal(CharacterState.Uncontrol, E(e).State));
        Assert.Equal(at, es[0].transform.position);
        Host.Run(0.2f);
        Assert.All(es, e => Assert.Equal(CharacterState.Moving, E(e).State));

        // Missile: 1000 magic damage to every enemy 1 s later.
        b.Fight.ItemPress(1);
        // The missile lands 1 s after the press: health is still 1500 at 0.9 s and 500 at 1.1 s.
        Host.Run(0.9f);
        Assert.All(es, e => Assert.Equal(1500, C(e).Health));
        Host.Run(0.2f);
        Assert.All(es, e => Assert.Equal(500, C(e).Health));

        // Heart at 0: the shop opens and holds the battle; the first buy costs 1.34 times the price.
        CanvasBuyItem shop = b.Fight.canvasBuyItem.GetComponent<CanvasBuyItem>();
        // The empty heart opens the shop at timeScale 0.
        b.Fight.ItemPress(2);
        Assert.True(shop.gameObject.activeSelf);
        Assert.Equal(0f, Time.timeScale);
        // The first buy costs the price times 1.34 cut to an int: a price of 100 gives 134.
        int price = (int)(g.GetItemPrice(2) * Mathf.Pow(1.34f, 1));
        Assert.Equal(price.ToString(), shop.buyItemPrice.text);
        shop.BtnBuyItem();
        Assert.False(shop.gameObject.activeSelf);
        Assert.Equal(1f, Time.timeScale);
        Assert.Equal(500 - price, g.Gems);
        Assert.Equal(3, g.GetItemNum(2));
        // The buy gave three hearts; each use adds 5 lives, so three uses show lives + 15 on the
        // HUD one frame later.
        int lives = b.Level.AllowedEscape;
        for (int i = 0; i < 3; i++) b.Fight.ItemPress(2);
        Host.Step(Dt);
        Assert.Equal((lives + 15).ToString(), b.Fight.textEscapeHealth.text);

        // The next buy of it costs 1.34^2 times; closing the shop resumes.
        b.Fight.ItemPress(2);
        // The buy count is the exponent: the second buy costs (int)(price * 1.34^2), about 1.7956
        // times the price.
        Assert.Equal(((int)(g.GetItemPrice(2) * Mathf.Pow(1.34f, 2))).ToString(), shop.buyItemPrice.text);
        shop.BtnBuyItemClose();
        Assert.Equal(1f, Time.timeScale);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void PauseHoldsPlayAClickedEnemyShowsItsTipAndTheFirstBattleShowsItsHelp()
    {
        BattleHost.Battle b = Battle(m =>
        {
            GameObject help = Host.Prefab("CanvasFightHelp1");
            GameObject finger = TestWorld.Obj("Finger", help.transform), target = TestWorld.Obj("Target", help.transform);
            CanvasFightHelp1 h = help.AddComponent<CanvasFightHelp1>();
            h.finger = finger;
            h.targetPoint = target;
            Host.Register("Prefabs/CanvasFightHelp1", help);
        });

        // The scene's FightHelp shows the help in the first battle only; it holds play until done.
        new GameObject("FightHelp").AddComponent<FightHelp>();
        // The first FightHelp loads the registered help and holds play at timeScale 0 until
        // HelpFinish; a second FightHelp made afterwards shows no help.
        Host.Step(Dt);
        CanvasFightHelp1 shown = UnityEngine.Object.FindObjectOfType<CanvasFightHelp1>();
        Assert.Equal(0f, Time.timeScale);
        shown.HelpFinish();
        Host.Step(Dt);
        Assert.Equal(1f, Time.timeScale);
        new GameObject("FightHelp").AddComponent<FightHelp>();
        Host.Step(Dt);
        Assert.True(UnityEngine.Object.FindObjectOfType<CanvasFightHelp1>() == null);

        // Pause holds every enemy until resumed.
        GameObject enemy = FirstEnemy(b);
        // The pause may show either of two canvases, so the check accepts both.
        Host.Step(Dt);
        b.Fight.BtnPause();
        Assert.Equal(0f, Time.timeScale);
        Assert.True(b.Fight.canvasPause.activeSelf || b.Fight.canvasPauseNativeAd.activeSelf);
        Vector3 at = enemy.transform.position;
        // At timeScale 0 a run of 1 s leaves the enemy where it was; after closing, 0.5 s moves
        // it.
        Host.Run(1f);
        Assert.Equal(at, enemy.transform.position);
        b.Fight.BtnPauseClose();
        Assert.False(b.Fight.canvasPause.activeSelf || b.Fight.canvasPauseNativeAd.activeSelf);
        Host.Run(0.5f);
        Assert.NotEqual(at, enemy.transform.position);

        // A click on an enemy shows its tip and sends the hero after it.
        Click(enemy);
        // The tip shows the icon registered by Icon, the attack as AttackMin-AttackMax and text
        // labels for armour and speed, and the hero goes straight for the clicked enemy.
        FightEnemyInfoTip tip = b.Fight.enemyInfoTip;
        Assert.True(tip.gameObject.activeSelf);
        Assert.Equal("Enemy1", tip._icon.sprite.name);
        Assert.Equal(C(enemy).AttackMin + "-" + C(enemy).AttackMax, tip._damage.text);
        Assert.Equal("None", tip._armorPhysical.text);
        Assert.Equal("Fast", tip._moveSpeed.text);
        Assert.Equal(CharacterState.DirectlyGotoTarget, b.Hero.State);
        Assert.Equal(enemy, b.Hero.PlayerCombat.TargetObject);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void AFailAtNoLivesShowsItsPanelWithRetryStoreAndQuit()
    {
        // Runs once for each fail-panel button, each in a fresh battle, checking the scene that
        // button loads and that timeScale is back to 1.
        foreach ((Action<FightScene> press, string scene) in new (Action<FightScene>, string)[]
            { (f => f.BtnTryAgain(), "Loading"), (f => f.BtnGotoStore(), "BattleDeck"), (f => f.BtnQuit(), "MapRoom") })
        {
            BattleHost.Battle b = Battle(m =>
            {
                // Two lives and enemies at speed 10, so escapes end the battle in a fail.
                m.AllowedEscape = 2;
                E(m.spawns[0].enemyPrefab).moveSpeed = 10;
            });
            Assert.True(Until(() => b.Fight.IsFail));
            Assert.True(b.Level.AllowedEscape <= 0);
            Assert.True(b.Fight.canvasFail.activeSelf);
            Assert.Equal(0f, Time.timeScale);
            // No gems are collected; the store button shows and the video button does not.
            Assert.Equal("0", b.Fight.textFailCollectedGems.text);
            Assert.True(b.Fight.btnGotoStore.activeSelf);
            Assert.False(b.Fight.btnWatchVideo.activeSelf);
            Assert.Equal("fail", TestWorld.Music());
            Assert.False(b.Fight.IsWin);

            press(b.Fight);
            Host.Step(Dt);
            Assert.Equal(scene, SceneManager.GetActiveScene().name);
            Assert.Equal(1f, Time.timeScale);
            Assert.Empty(Host.Errors);
        }

        // A video continue gives 5 lives; the gems the fail screen credited are not credited again on the win.
        BattleHost.Battle c = Battle(m =>
        {
            // One life, and diamondChance 1, so every kill drops the enemy's diamond.
            m.AllowedEscape = 1;
            E(m.spawns[0].enemyPrefab).moveSpeed = 10;
            E(m.spawns[0].enemyPrefab).diamondChance = 1;
        });
        // Killing the first enemy credits its drop before the next escape fails the battle.
        int gems = Global.Instance().Gems, drop = E(c.Level.spawns[0].enemyPrefab).diamond;
        C(FirstEnemy(c)).BeHitted(c.Hero.gameObject, 100000, DamageType.Magic);
        Assert.True(Until(() => c.Fight.IsFail));
        Assert.Equal(gems + drop, Global.Instance().Gems);
        // The video continue resumes play at once.
        c.Fight.BtnWatchVideo();
        Assert.Equal(1f, Time.timeScale);
        // Each enemy is killed on its first frame after it starts; every kill drops a gem.
        HashSet<GameObject> seen = new HashSet<GameObject>(c.Level.Enemies), dead = new HashSet<GameObject>(c.Level.Enemies.Where(e => C(e).Health <= 0));
        // seen skips each enemy on the frame it is first found, and it is killed on the next; dead
        // counts each one only once, so later adds one drop for every kill made after the
        // continue, and enemies already dead at the continue add nothing.
        int later = 0;
        Assert.True(Until(() =>
        {
            foreach (GameObject e in c.Level.Enemies.ToArray())
            {
                if (seen.Add(e)) continue;
                if (C(e).Health > 0) C(e).BeHitted(c.Hero.gameObject, 100000, DamageType.Magic);
                if (dead.Add(e)) later += drop;
            }
            return c.Fight.IsWin;
        }));
        Host.Run(3.1f);
        Assert.True(c.Fight.canvasWinFirstTime.activeSelf);
        // The win adds only the later drops: the first kill's gem, credited when the fail screen
        // showed, is not added twice.
        Assert.Equal(gems + drop + later, Global.Instance().Gems);
        Assert.Empty(Host.Errors);
    }

    // ---------------------------------------------------------------- the rules

    [Fact]
    public void CombatDamageFollowsArmourBonusesDodgeAndInvincibility()
    {
        TestWorld.Fresh();
        Combat c = new GameObject("Unit").AddComponent<Combat>();
        GameObject attacker = new GameObject("Attacker");
        // hit refills health to 10000 before each hit and returns what the hit took.
        Func<int, DamageType, int> hit = (damage, type) =>
        {
            c.OrigiHealth = 10000;
            c.Health = 10000;
            c.BeHitted(attacker, damage, type);
            return 10000 - c.Health;
        };
        // What a 100 hit takes through each armour: None 100, Low 60, Medium 40, Hight 20.
        // Physical armour does nothing to magic, and magic armour cuts magic in the same way.
        foreach ((ArmorValueType armour, int taken) in new[] { (ArmorValueType.None, 100), (ArmorValueType.Low, 60), (ArmorValueType.Medium, 40), (ArmorValueType.Hight, 20) })
        {
            c.PhysicalArmor = armour;
            c.MagicArmor = ArmorValueType.None;
            Assert.Equal(taken, hit(100, DamageType.Physics));
            Assert.Equal(100, hit(100, DamageType.Magic));
            c.PhysicalArmor = ArmorValueType.None;
            c.MagicArmor = armour;
            Assert.Equal(taken, hit(100, DamageType.Magic));
        }
        // Bonuses come before armour: (100 * 1.5 + 10) * 0.4.
        c.MagicArmor = ArmorValueType.Medium;
        c.MoreDamagePercent = 1.5f;
        c.MoreDamage = 10;
        Assert.Equal(64, hit(100, DamageType.Magic));
        // At 64 health a magic hit of 100 takes 64 and kills; 99 gives (99 * 1.5 + 10) * 0.4 =
        // 63.4, cut to 63, so it does not.
        c.Health = 64;
        Assert.True(c.IfWillDie(100, DamageType.Magic));
        Assert.False(c.IfWillDie(99, DamageType.Magic));

        // A dodge or an invincible unit takes nothing; only the dodge is told.
        bool dodged = false;
        // dodgeRate 1, written through reflection, makes every hit a dodge, and the dodge callback
        // runs.
        c.AddDodgeCallBack((s, a) => dodged = true);
        Set(c, "dodgeRate", 1f);
        Assert.Equal(0, hit(100, DamageType.Magic));
        Assert.True(dodged);
        Set(c, "dodgeRate", 0f);
        // With canBeAttacked false nothing is taken, and IfWillDie is false even for 100000.
        c.canBeAttacked = false;
        Assert.Equal(0, hit(100, DamageType.Magic));
        Assert.False(c.IfWillDie(100000, DamageType.Magic));

        // Death is told once, with the killer; a dead unit takes no more hits.
        c.canBeAttacked = true;
        // Two lethal hits in a row: the death callback runs once, with the attacker, and health
        // stays at 0.
        List<GameObject> killers = new List<GameObject>();
        c.AddDeadCallBack((s, a) => killers.Add(a));
        c.Health = 10;
        c.BeHitted(attacker, 100, DamageType.Magic);
        c.BeHitted(attacker, 100, DamageType.Magic);
        Assert.Equal(new[] { attacker }, killers);
        Assert.Equal(0, c.Health);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void DebuffsOfOtherKindsStackAndEachIsUndoneWhenItEnds()
    {
        BattleHost.Battle b = Battle(m => Stats(E(m.spawns[0].enemyPrefab), 100000));
        GameObject e = FirstEnemy(b), hero = b.Hero.gameObject;
        EnemyControl ec = E(e);
        float speed = ec.moveSpeed;

        // Two slows of other kinds multiply and come off one by one.
        Give(e, hero, new BuffDebuff37(0.5f, 2f), new BuffDebuff6(0.2f, 1.5f, 1f));
        // BuffDebuff37(0.5, 2 s) and BuffDebuff6(0.2, 1.5, 1 s) multiply: speed * 0.5 * 0.8 = 0.4
        // of the speed. At 1.1 s only the first remains, and at 2.1 s neither does.
        Assert.Equal(speed * 0.5f * 0.8f, ec.moveSpeed, 4);
        Assert.Equal(1.5f, C(e).MoreDamagePercent, 4);
        Host.Run(1.1f);
        Assert.Equal(speed * 0.5f, ec.moveSpeed, 4);
        Assert.Equal(1f, C(e).MoreDamagePercent, 4);
        Host.Run(1f);
        Assert.Equal(speed, ec.moveSpeed, 4);

        // A stun and a freeze at once: control comes back when the last one ends, to the state before.
        Give(e, hero, new BuffDebuff3(1f), new BuffDebuff28(2f));
        // A 1 s stun and a 2 s freeze: still Uncontrol at 1.1 s after the stun is over, and Moving
        // at 2.1 s.
        Host.Run(1.1f);
        Assert.Equal(CharacterState.Uncontrol, ec.State);
        Host.Run(1f);
        Assert.Equal(CharacterState.Moving, ec.State);

        // The hero after a trap has ended still comes back from a later stun.
        Give(hero, e, new BuffDebuffZhuWang(1f, 0, 1f, Host.Prefab("Web")));
        // A web trap with no damage ends after 1 s with the hero Idle; a later BuffDebuffDaXueGuai
        // stun must end in Idle as well.
        Assert.Equal(CharacterState.Uncontrol, b.Hero.State);
        Host.Run(1.1f);
        Assert.Equal(CharacterState.Idle, b.Hero.State);
        Give(hero, e, new BuffDebuffDaXueGuai(1f));
        Assert.Equal(CharacterState.Uncontrol, b.Hero.State);
        Host.Run(1.1f);
        Assert.Equal(CharacterState.Idle, b.Hero.State);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void HeroExperienceFollowsLevelExpsNearTheKillAndStopsAtMaxLevelOrDeath()
    {
        BattleHost.Battle b = Battle();
        PlayerControl hero = b.Hero;
        // LevelExps is a static field read through reflection; the checks below treat need[i] as
        // the total experience for leaving level i. With need = {0, 100, 250, 450}, 100 takes
        // level 1 to 2, and from level 2 a gain of 450 - 100 + 5 = 355 passes levels 3 and 4 and
        // leaves 5.
        int[] need = (int[])Field(typeof(PlayerControl), "LevelExps").GetValue(null);

        Assert.Equal(0, hero.AddExp(need[1] - 1));
        Assert.Equal(1, PlayerControl.PlayerLevel);
        Assert.Equal((need[1] - 1f) / need[1], PlayerControl.GetHeroCurrExpPercent(), 4);
        Assert.Equal(1, hero.AddExp(1));
        Assert.Equal(2, PlayerControl.PlayerLevel);
        Assert.Equal(0, PlayerControl.PlayerCurrExp);
        // One gain may pass several levels; the rest stays, and health is refilled.
        hero.PlayerCombat.Health = 1;
        Assert.Equal(2, hero.AddExp(need[3] - need[1] + 5));
        Assert.Equal(4, PlayerControl.PlayerLevel);
        Assert.Equal(5, PlayerControl.PlayerCurrExp);
        Assert.Equal(hero.PlayerCombat.OrigiHealth, hero.PlayerCombat.Health);

        // A kill beyond expRange gives none.
        GameObject far = FirstEnemy(b);
        // The first enemy is killed where it is, farther than expRange from the hero, and the
        // experience stays 5.
        Assert.True(Dist(far, hero.gameObject) > hero.expRange);
        C(far).BeHitted(hero.gameObject, 100000, DamageType.Magic);
        Assert.Equal(5, PlayerControl.PlayerCurrExp);

        // Max level takes no more, and neither does a dead hero.
        hero.AddExp(need[need.Length - 1]);
        // The last entry of need lifts the hero to MaxHeroLevel; after that, gains return 0 and
        // the bar reads full.
        Assert.Equal(PlayerControl.MaxHeroLevel, PlayerControl.PlayerLevel);
        Assert.Equal(0, hero.AddExp(1));
        Assert.Equal(1f, PlayerControl.GetHeroCurrExpPercent());
        // A hit of 100000 from the enemy kills the hero, and while it is Dead, AddExp returns 0
        // and the level stays 3.
        PlayerControl.PlayerLevel = 3;
        PlayerControl.PlayerCurrExp = 0;
        hero.PlayerCombat.BeHitted(far, 100000, DamageType.Magic);
        Assert.Equal(CharacterState.Dead, hero.State);
        Assert.Equal(0, hero.AddExp(need[4]));
        Assert.Equal(3, PlayerControl.PlayerLevel);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void StarsComeFromLivesLeftAndOnlyTheLastRoundCanBeWon()
    {
        // A level without rounds is won at once; stars by lives left.
        foreach ((int lives, int stars) in new[] { (9, 1), (10, 2), (19, 2), (20, 3) })
        {
            // From the cases: fewer than 10 lives give one star, 10 to 19 two, and 20 three. The
            // trigger of that name is set on the first-win panel's Animator.
            BattleHost.Battle w = Battle(m => { m.spawns.Clear(); m.AllowedEscape = lives; });
            Host.Run(3.1f);
            Assert.Equal(stars, Global.Instance().GetLevelStar(1));
            Assert.Contains("star" + stars, w.Fight.canvasWinFirstTime.GetComponent<Animator>().triggers);
        }

        // A replay shows the plain panel, unlocks nothing and never lowers the stars.
        BattleHost.Battle r = Battle(m =>
        {
            // UnlockLevelNum 3 makes level 1 a replay; 9 lives would earn one star, but the saved
            // 2 is kept.
            m.spawns.Clear();
            m.AllowedEscape = 9;
            Global.Instance().UnlockLevelNum = 3;
            Global.Instance().SetLevelStar(1, 2);
        });
        Host.Run(3.1f);
        Assert.True(r.Fight.canvasWin.activeSelf);
        Assert.False(r.Fight.canvasWinFirstTime.activeSelf);
        Assert.Equal(3, Global.Instance().UnlockLevelNum);
        Assert.Equal(2, Global.Instance().GetLevelStar(1));

        // Every enemy of round 1 dead before round 2 starts: no win yet.
        BattleHost.Battle b = Battle();
        // Each frame kills the enemies found on the frame before, so round 1 dies as it spawns;
        // the wait ends when none are left and only round-2 configs remain.
        List<GameObject> seen = new List<GameObject>();
        Assert.True(Until(() =>
        {
            foreach (GameObject e in seen.Where(e => e != null)) C(e).BeHitted(b.Hero.gameObject, 100000, DamageType.Magic);
            seen = b.Level.Enemies.ToList();
            return b.Level.Enemies.Count == 0 && b.Level.Configs.All(c => c.round == 2);
        }));
        Host.Step(Dt);
        // Round 2 has not started, so there is no win yet and the round number is still 1.
        Assert.False(b.Fight.IsWin);
        Assert.Equal(1, b.Level.CurrRoundNumber);
        Assert.Empty(Host.Errors);
    }
}
