/*
 * Tests towers and soldiers in a level-1 battle whose rounds are held back, so only the enemies
 * and towers a test places act. Helpers build that battle, register the tower panel, gold coin,
 * effects and a still, 5000-health "Post" enemy, and spawn foes from registered prefabs. They also
 * place towers fixed at exactly 10 a shot with one attack per 100 s, and lay road spots on layer
 * 12. With damage fixed and attacks rare, the health a foe loses in a few seconds breaks down into
 * known shots and effects. Tests compare that loss, states and speeds sampled every frame, gold,
 * and the panel's children.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Spine.Unity;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Towers and soldiers in the level-1 battle of example/BattleHost: building by drag, the tower
/// panel (sell, rally point), every tower kind's way of shooting with every bullet kind, and the
/// soldiers a hall sends out.
/// </summary>
public class BattleTowerTests
{
    const float Dt = BattleHost.Dt;

    // ---- the host's part: prefabs a level, a panel or an effect would give ----

    // A quiet battle: the rounds wait, so only what a test places acts. Adds the tower panel, the
    // gold coin, the effects whose components the buffs read, and a standing enemy "Post".
    static BattleHost.Battle Battle(System.Action<LevelManager> level = null)
    {
        // The level prefab is changed before BattleHost.Scene builds the battle, so these settings
        // and the level callback take effect in it.
        LevelManager lm = BattleHost.Prefabs();
        // A first-round delay of 1000 keeps the rounds waiting well past every test's run.
        lm.firstRoundDelay = 1000;
        lm.endPoints = new[] { new Vector3(0, -9, 0) }; // the hero waits out of the way
        level?.Invoke(lm);

        // The panel's children are, in order, range (0), BtnSell (1) and BtnConstrate (2). The
        // tests read GetChild(1) and GetChild(2) by these positions, so a child inserted ahead of
        // them shifts what they check.
        GameObject panel = Host.Prefab("TowerOperation");
        panel.AddComponent<RectTransform>();
        Image range = TestWorld.Image("range", panel.transform);
        range.sprite = new Sprite();
        range.rectTransform.sizeDelta = new Vector2(100, 100);
        TestWorld.Image("BtnSell", panel.transform);
        TestWorld.Image("BtnConstrate", panel.transform);
        panel.AddComponent<TowerOperation>();
        Host.Register("Prefabs/TowerOperation", panel);

        GameObject coin = Host.Prefab("GoldCoin");
        TestWorld.Text("Label", TestWorld.Obj("Icon", coin.transform).transform);
        Host.Register("Effects/Common/GoldCoin", coin);
        TestWorld.RegisterEffects();

        // The Post prefab is the default foe; it cannot move, and its 5000 health means the few
        // shots in these tests never kill it, so Lost reads the full damage taken.
        EnemyControl post = BattleHost.Enemy<EnemyControl>("Post");
        post.moveSpeed = 0;
        post.attackType = AttackType.All;
        Combat c = post.GetComponent<Combat>();
        c.OrigiHealth = 5000;
        c.Health = 5000;
        return BattleHost.Scene();
    }

    // An enemy of a registered prefab at p, walking at speed to one point (far below by default).
    static Combat Foe(Vector3 p, float speed = 0, string prefab = "Post", Vector3? to = null)
    {
        // Loads by name, so the prefab must be registered first: Battle registers Post, and the
        // soldier test registers Brute.
        GameObject go = Object.Instantiate(Resources.Load<GameObject>("Prefabs/" + prefab), p, Quaternion.identity);
        EnemyControl e = go.GetComponent<EnemyControl>();
        e.moveSpeed = speed;
        // The path is a single point, 100 below by default; with speed 0 the foe stays where it
        // was put.
        e.SetPath(new List<Vector3> { to ?? p + new Vector3(0, -100, 0) });
        return go.GetComponent<Combat>();
    }

    /// <summary>
    /// For example, a Post at 4990 health after one plain shot gives 5000 - 4990 = 10.
    /// </summary>
    static int Lost(Combat c) { return c.OrigiHealth - c.Health; }

    // Tower id of class T standing at p: exactly 10 a shot, range 1.5, one attack per 100 s.
    static T Place<T>(int id, Vector3 p, System.Action<T> setup = null) where T : TurretControl
    {
        // Changes go on the template that BattleHost.Tower returns, before it is instantiated at
        // p, so the copy starts with them and with the setup's overrides.
        T t = BattleHost.Tower<T>(id);
        // Equal min and max remove the random spread, so each plain hit costs exactly 10.
        t.attackMin = t.attackMax = 10;
        t.attackSpeed = 100;
        t.attackDistance = 1.5f;
        t.gameObject.AddComponent<EffectControl>();
        setup?.Invoke(t);
        return Object.Instantiate(t.gameObject, p, Quaternion.identity).GetComponent<T>();
    }

    static GameObject Shot<T>(float size = 0.2f) where T : Bullet
    {
        // A bare prefab named after the bullet class, carrying only that Bullet component and
        // scaled to size (0.2 by default, 0.5 for the bomb).
        GameObject go = Host.Prefab("Shot" + typeof(T).Name);
        go.transform.localScale = Vector3.one * size;
        go.AddComponent<T>();
        return go;
    }

    // A spot of the road (layer 12): where bombs land and a hall's soldiers gather.
    static void Road(Vector3 p, Transform parent = null)
    {
        GameObject go = TestWorld.Obj("Road", parent);
        // The 0.2 box collider gives the layer-12 spot something to hit. localPosition is used, so
        // under a parent the spot is placed relative to it, as HallBattle does with the level.
        go.layer = 12;
        go.transform.localPosition = p;
        go.AddComponent<BoxCollider>().size = new Vector3(0.2f, 0.2f, 0.2f);
    }

    static T Soldier<T>(string name) where T : MinBingControl
    {
        T s = BattleHost.Unit<T>(name, 10);
        // A speed of 2 lets soldiers reach their gathering spot within the few seconds the tests
        // run.
        s.moveSpeed = 2;
        return s;
    }

    /// <summary>
    /// ToList copies the result, so a list taken earlier can be compared with a later call.
    /// </summary>
    static List<MinBingControl> Soldiers() { return Host.AllComponents<MinBingControl>().ToList(); }

    static TowerOperation Click(TurretControl tower)
    {
        // Clicks through the tower's pointer handler; Single throws unless exactly one panel
        // exists afterwards.
        tower.OnPointerClick(new PointerEventData(EventSystem.current));
        return Host.AllComponents<TowerOperation>().Single();
    }

    // ---- building, the tower panel, the rally point ----

    [Fact]
    public void ATowerIsBuiltByDragOnlyOnAFreeBaseWithGoldAndNoCooldown()
    {
        TestWorld.Fresh();
        BattleHost.Battle b = Battle(lm =>
        {
            // Copies the level's first child to (4, 1.2) as a second base; the test then finds it
            // by its TurretBase tag.
            GameObject second = Object.Instantiate(lm.transform.GetChild(0).gameObject, lm.transform);
            second.transform.localPosition = new Vector3(4, 1.2f, 0);
        });
        GameObject free = GameObject.FindGameObjectsWithTag("TurretBase").Single(g => g != b.TurretBase);
        BuildTurret slot = b.TowerSlots[0];
        int cost = MyUtility.GetTowerByID(1).GetComponent<TurretControl>().buildCost;

        b.DragTower(slot, b.TurretBase);
        // 100 is the starting gold of this battle.
        Assert.Equal(100 - cost, b.Level.BattleGold);
        Assert.Equal(1, b.TowersBuilt);
        TurretControl tower = Host.AllComponents<TurretControl>().Single();
        // A built tower stands 0.4 below the base it was dragged onto.
        Assert.Equal(b.TurretBase.transform.position - new Vector3(0, 0.4f, 0), tower.transform.position);
        Host.Step(Dt);
        // A fill near 1 one frame after building shows that the slot's cooldown has started.
        Assert.True(b.Fight.coolDownImgs[0].fillAmount > 0.99f);

        // While cooling down, on an occupied base, and short of gold: nothing is built or paid.
        b.DragTower(slot, free);
        Host.Run(10, Dt);
        Assert.Equal(0f, b.Fight.coolDownImgs[0].fillAmount);
        b.DragTower(slot, b.TurretBase);
        // One gold short of the cost: after a step the icon turns to the gray material, and the
        // drag onto the free base builds nothing and leaves the gold as it was.
        b.Level.BattleGold = cost - 1;
        Host.Step(Dt);
        Assert.Same(b.Fight.gray, b.Fight.towerIcons[0].material);
        b.DragTower(slot, free);
        Assert.Equal(1, b.TowersBuilt);
        Assert.Equal(cost - 1, b.Level.BattleGold);

        // With exactly the cost, the drag builds and spends everything, leaving 0.
        b.Level.BattleGold = cost;
        b.DragTower(slot, free);
        Assert.Equal(2, b.TowersBuilt);
        Assert.Equal(0, b.Level.BattleGold);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void ClickingATowerOpensItsPanelAndSellingGivesHalfTheCostBack()
    {
        TestWorld.Fresh();
        BattleHost.Battle b = Battle();
        b.DragTower(b.TowerSlots[0], b.TurretBase);
        Host.Step(Dt);
        int gold = b.Level.BattleGold;
        TurretControl tower = Host.AllComponents<TurretControl>().Single();

        TowerOperation op = Click(tower);
        Host.Step(Dt);
        Assert.Same(tower.gameObject, op.Tower);
        // Child 1 is BtnSell and child 2 is BtnConstrate: a plain tower shows sell but not the
        // rally button.
        Assert.True(op.transform.GetChild(1).gameObject.activeSelf);
        Assert.False(op.transform.GetChild(2).gameObject.activeSelf);
        Assert.True(b.Fight.towerInfoTip.gameObject.activeSelf);
        // The tip shows tower 1's own damage range, because this tower came from a drag and not
        // from Place.
        Assert.Equal("35-45", b.Fight.towerInfoTip._damage.text);

        op.BtnSell();
        Host.Step(Dt);
        // Selling returns half the build cost by integer division; an odd cost such as 75 would
        // give back 37.
        Assert.Equal(gold + tower.buildCost / 2, b.Level.BattleGold);
        Assert.Equal(0, b.TowersBuilt);
        Assert.Empty(Host.AllComponents<TowerOperation>());
        Assert.Empty(Host.Errors);
    }

    // Level 1 with a hall (tower 2) in the deck and a road spot below the base; the hall is built
    // and its three soldiers have come out.
    static BattleHost.Battle HallBattle()
    {
        // Tower 2's template becomes a hall costing 50, with range 3, a 4 s produce cooldown and
        // the plain MinBing soldier. It is added to the deck before the battle is built, so a slot
        // for it exists.
        TurretControlHall hall = BattleHost.Tower<TurretControlHall>(2);
        hall.buildCost = 50;
        hall.attackDistance = 3;
        hall.produceCoolDown = 4;
        hall.minBingPrefab = Soldier<MinBingControl>("MinBing").gameObject;
        Global.Instance().AddSelectedTower(2);
        BattleHost.Battle b = Battle(lm => Road(new Vector3(0, -0.2f, 0), lm.transform));
        b.DragTower(b.TowerSlots.First(t => t.TowerID == 2), b.TurretBase);
        // Three seconds let the three soldiers come out and reach their spots before the test
        // looks.
        Host.Run(3, Dt);
        return b;
    }

    [Fact]
    public void AHallsRallyPointMovesItsSoldiers()
    {
        TestWorld.Fresh();
        BattleHost.Battle b = HallBattle();
        List<MinBingControl> soldiers = Soldiers();
        Assert.Equal(3, soldiers.Count);
        foreach (MinBingControl s in soldiers)
        {
            // Each gathering point lies within 0.5 of the road spot (0.51 allows for float error),
            // and each soldier stands within 0.1 of its point.
            Assert.True(MyUtility.Distance2D(s.ConcentratedPosition, new Vector3(0, -0.2f, 0)) < 0.51f);
            Assert.True(MyUtility.Distance2D(s.transform.position, s.ConcentratedPosition) < 0.1f);
        }

        TowerOperation op = Click(Host.AllComponents<TurretControlHall>().Single());
        Host.Step(Dt);
        Assert.True(op.transform.GetChild(2).gameObject.activeSelf);
        // BtnConstrated hides the sell button and waits for a pick. The next mouse press, at the
        // screen point of (2, -1), sets the new rally point and closes the panel.
        op.BtnConstrated();
        Assert.False(op.transform.GetChild(1).gameObject.activeSelf);
        Vector3 spot = new Vector3(2, -1, 0);
        Host.SetMouse(Camera.main.WorldToScreenPoint(spot), true, false);
        Host.Step(Dt);
        Assert.Empty(Host.AllComponents<TowerOperation>());

        // Three seconds for the soldiers to walk at speed 2 to the new point.
        Host.Run(3, Dt);
        foreach (MinBingControl s in soldiers)
        {
            Assert.True(MyUtility.Distance2D(s.ConcentratedPosition, spot) < 0.51f);
            Assert.True(MyUtility.Distance2D(s.transform.position, s.ConcentratedPosition) < 0.1f);
        }
        Assert.Empty(Host.Errors);
    }

    // ---- targeting and the tower kinds ----

    [Fact]
    public void TowersShootTheNearTargetsTheirAttackTypeHits()
    {
        TestWorld.Fresh();
        Battle();
        // Tower 3 hits only ground and tower 4 only sky, each with range 1.5. far is 4 away and
        // out of reach. Of the foes in range, only ground at x=-1 and sky at x=9 match their
        // tower's kind, so each takes one 10 and the rest take 0.
        Place<TurretControl>(3, new Vector3(0, 0, 0), t => t.attackType = AttackType.Ground);
        Place<TurretControl>(4, new Vector3(8, 0, 0), t => t.attackType = AttackType.Sky);
        Combat skyNear = Foe(new Vector3(1, 0, 0)), ground = Foe(new Vector3(-1, 0, 0)), far = Foe(new Vector3(0, -4, 0));
        Combat sky = Foe(new Vector3(9, 0, 0)), groundNearSky = Foe(new Vector3(7, 0, 0));
        skyNear.GetComponent<EnemyControl>().characterType = sky.GetComponent<EnemyControl>().characterType = CharacterType.Sky;

        Host.Run(2, Dt);
        // Two seconds hold each tower's one attack, and no second one.
        Assert.Equal(new[] { 0, 10, 0, 10, 0 }, new[] { skyNear, ground, far, sky, groundNearSky }.Select(Lost));
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void ArrowTowersFireTheirExtraShots()
    {
        TestWorld.Fresh();
        Battle();
        // Towers stand 6 apart with range 1.5, so each foe is in reach of one tower only.
        Place<TurretControl17>(17, new Vector3(-12, 0, 0), t => t.specialAttackRate = 1);
        Combat crit = Foe(new Vector3(-11, 0, 0));
        Place<TurretControl18>(18, new Vector3(-6, 0, 0), t => t.totalAttackNum = 3);
        Combat[] split = { Foe(new Vector3(-5, 0, 0)), Foe(new Vector3(-7, 0, 0)), Foe(new Vector3(-6, -1, 0)), Foe(new Vector3(-5.2f, -0.6f, 0)) };
        Place<TurretControl33>(33, new Vector3(0, 0, 0), t => { t.extraAttackRate = 1; t.bulletPrefab = Shot<BulletBezier>(); });
        Combat twice = Foe(new Vector3(1, 0, 0));
        Place<TurretControl38>(38, new Vector3(6, 0, 0), t => { t.extraAttackRate = 1; t.bulletPrefab = Shot<BulletDelayDestroy>(); });
        Combat twiceDelayed = Foe(new Vector3(7, 0, 0));
        // Against weak's OrigiHealth of 30, three shots of 10 are enough to kill it.
        TurretControl36 volley = Place<TurretControl36>(36, new Vector3(12, 0, 0), t => { t.attackTimesToSpecialShoot = 0; t.sequenceBulletNumber = 2; });
        Combat weak = Foe(new Vector3(13, 0, 0));
        weak.OrigiHealth = 30;

        Host.Run(3, Dt);
        Assert.Equal(510, Lost(crit));
        // All four foes lie within 1.5 of tower 18 (for example, (-5.2, -0.6) is exactly 1 away),
        // but totalAttackNum 3 hits only three of them. Which foe is spared is not fixed, so the
        // losses are sorted before comparing.
        Assert.Equal(new[] { 0, 10, 10, 10 }, split.Select(Lost).OrderBy(x => x));
        // extraAttackRate 1 adds a second 10-damage shot for 20, both with a Bezier bullet and
        // with a delay-destroy bullet.
        Assert.Equal(20, Lost(twice));
        Assert.Equal(20, Lost(twiceDelayed));
        // Three shots kill the weak one; the kill sends the tower into its frenzy (+100 attack).
        Assert.Equal(0, weak.Health);
        // 110 is the 10 set by Place plus the frenzy's 100.
        Assert.Equal(110, volley.attackMin);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void ShellTowersExplodeAroundTheirTarget()
    {
        TestWorld.Fresh();
        Battle();
        // Tower 8's forced exploding shell deals 100 to the target and to the foe 0.8 below it.
        // The first foe loses 100, not 110. The foe 2.5 below lies about 2.69 from the tower,
        // outside its range, and loses nothing.
        Place<TurretControl8>(8, new Vector3(-12, 0, 0), t => { t.specialAttackRate = 1; t.bulletExplode = Shot<BulletExplode>(); t.explodeDamage = 100; });
        Combat[] blast = { Foe(new Vector3(-11, 0, 0)), Foe(new Vector3(-11, -0.8f, 0)), Foe(new Vector3(-11, -2.5f, 0)) };
        GameObject area = Host.Prefab("MagicArea");
        // The magic-zone prefab is given a 3 by 3 box collider.
        area.AddComponent<BoxCollider>().size = new Vector3(3, 3, 1);
        Place<TurretControl6>(6, new Vector3(-6, 0, 0), t =>
        {
            t.bulletExplodeRate = 1; t.bulletExplodeNum = 1; t.bulletExplode = Shot<BulletExplode>();
            t.magicAreaPrefab = area; t.lastedTime = 2; t.magicDamagePercent = 2;
        });
        Combat zoned = Foe(new Vector3(-5, 0, 0));
        Place<TurretControl27>(27, new Vector3(0, 0, 0), t =>
        {
            t.specialAttackRate = 1; t.bulletBurn = Shot<BulletExplode>(); t.effectRange = 0.5f;
            t.bulletBurnDamage = 30; t.bulletBurnSlow = 0.5f; t.bulletBurnTime = 1.5f;
        });
        // burnt walks at 0.2, so the burn's slow shows as 0.1 and its end as a return to 0.2.
        Combat burnt = Foe(new Vector3(1, 0, 0), 0.2f);
        Place<TurretControl31>(31, new Vector3(6, 0, 0), t => { t.bulletHugeRate = 1; t.bulletHuge = Shot<BulletCurveExplode>(); });
        Combat[] huge = { Foe(new Vector3(7, 0, 0)), Foe(new Vector3(7, -0.5f, 0)) };
        Place<TurretControl32>(32, new Vector3(12, 0, 0), t => { t.stunAttackRate = 1; t.bulletStun = Shot<BulletCurveExplode>(); t.stunDamage = 50; t.stunTime = 1; });
        Combat stunned = Foe(new Vector3(13, 0, 0));

        // These are sampled every frame because each effect has ended by the final assertions: the
        // zone's damage multiplier, the burn's slow and the stun state.
        float maxPercent = 0, minSpeed = 1;
        bool wasStunned = false;
        for (int i = 0; i < 120; i++)
        {
            Host.Step(Dt);
            maxPercent = Mathf.Max(maxPercent, zoned.MoreDamagePercent);
            minSpeed = Mathf.Min(minSpeed, burnt.GetComponent<EnemyControl>().moveSpeed);
            wasStunned |= stunned.GetComponent<EnemyControl>().State == CharacterState.Uncontrol;
        }
        Assert.Equal(new[] { 100, 100, 0 }, blast.Select(Lost));
        // The magic zone doubles the damage taken while it stands (2 s), then lets go.
        Assert.Equal(2f, maxPercent);
        Assert.Equal(200, Lost(zoned));
        Assert.Equal(1f, zoned.MoreDamagePercent);
        // The burning shell: 10 on impact, one burn of 30 in its 1.5 s, half speed meanwhile.
        Assert.Equal(40, Lost(burnt));
        Assert.Equal(0.1f, minSpeed, 4);
        Assert.Equal(0.2f, burnt.GetComponent<EnemyControl>().moveSpeed, 4);
        // Both of tower 31's foes, 0.5 apart, take 300 each from the huge curving shell.
        Assert.Equal(new[] { 300, 300 }, huge.Select(Lost));
        Assert.Equal(50, Lost(stunned));
        Assert.True(wasStunned);
        // Once the 1 s stun is over, the foe is Moving again.
        Assert.Equal(CharacterState.Moving, stunned.GetComponent<EnemyControl>().State);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void BombTowersLayStunBombsOnTheRoad()
    {
        TestWorld.Fresh();
        Battle();
        // One bomb prefab at scale 0.5 serves all three bomb towers.
        GameObject bomb = Shot<BulletGroundBomb>(0.5f);
        Combat[] foes = new Combat[3];
        float[] x = { -8, 0, 8 };
        for (int i = 0; i < 3; i++)
        {
            // Each road spot and its foe sit at x+1, 0.5 below the tower, about 1.12 away and
            // inside range 1.5.
            Road(new Vector3(x[i] + 1, -0.5f, 0));
            foes[i] = Foe(new Vector3(x[i] + 1, -0.5f, 0));
        }
        // quiet sets attack to 0, so the plain shot adds nothing and each loss is bomb damage
        // alone.
        System.Action<TurretControl> quiet = t => t.attackMin = t.attackMax = 0;
        // Tower 11 gets the same prefab for both of its bomb fields.
        Place<TurretControl11>(11, new Vector3(x[0], 0, 0), t => { quiet(t); t.bombPrefab = t.bombPrefab1 = bomb; t.bombDamage = 100; t.bombStunTime = 1; });
        Place<TurretControl12>(12, new Vector3(x[1], 0, 0), t => { quiet(t); t.bombPrefab = bomb; t.bombDamage = 150; t.bombStunTime = 1; });
        Place<TurretControl13>(13, new Vector3(x[2], 0, 0), t => { quiet(t); t.bombPrefab = bomb; t.bombDamage = 70; t.bombStunTime = 1; });

        bool[] stunned = new bool[3];
        for (int i = 0; i < 90; i++)
        {
            Host.Step(Dt);
            for (int k = 0; k < 3; k++) stunned[k] |= foes[k].GetComponent<EnemyControl>().State == CharacterState.Uncontrol;
        }
        // Tower 11 lays both its bombs at once: the stun bomb (100) and the heavy one (300).
        Assert.Equal(new[] { 400, 150, 70 }, foes.Select(Lost));
        Assert.All(stunned, Assert.True);
        Assert.All(foes, f => Assert.Equal(CharacterState.Moving, f.GetComponent<EnemyControl>().State));
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void SpellTowersCurseFreezeSlowChangeAndPierce()
    {
        TestWorld.Fresh();
        BattleHost.Battle b = Battle();
        Place<TurretControl7>(7, new Vector3(-12, 0, 0), t => t.lastedTime = 2);
        Combat cursed = Foe(new Vector3(-11, 0, 0));
        Place<TurretControl28>(28, new Vector3(-6, 0, 0), t => { t.specialAttackRate = 1; t.frozenTime = 1; });
        Combat frozen = Foe(new Vector3(-5, 0, 0));
        Place<TurretControl37>(37, new Vector3(0, 0, 0), t => t.slowLastedTime = 1);
        Combat slowed = Foe(new Vector3(1, 0, 0), 0.2f);
        Place<TurretControl26>(26, new Vector3(6, 0, 0), t => { t.specialAttackRate = 1; t.changeRate = 1; t.specialBullet = Shot<Bullet>(); });
        // changed, at (6, -1), is 1 from tower 26 and in range, next to rayed.
        Combat rayed = Foe(new Vector3(7, 0, 0)), changed = Foe(new Vector3(6, -1, 0));
        // pierced[1] at (14, -1.1) is about 2.28 from tower 16, outside range 1.5, yet it also
        // takes 300 from the full-screen bullet.
        TurretControl16 pierce = Place<TurretControl16>(16, new Vector3(12, 0, 0), t => { t.specialAttackRate = 1; t.bulletFullScreen = Shot<BulletFullScreen>(); });
        Combat[] pierced = { Foe(new Vector3(13, 0, 0)), Foe(new Vector3(14, -1.1f, 0)) };
        // Tower 40 stands 4 above tower 16, and its values are read while 16 stands and again
        // after 16 is destroyed.
        TurretControl aided = Place<TurretControl>(40, new Vector3(12, 4, 0));
        // Gold is read before the chicken dies, so the later check shows its removal paid nothing.
        int gold = b.Level.BattleGold;

        float maxPercent = 0, minSpeed = 1;
        bool wasFrozen = false, wasChicken = false;
        for (int i = 0; i < 90; i++)
        {
            Host.Step(Dt);
            maxPercent = Mathf.Max(maxPercent, cursed.MoreDamagePercent);
            minSpeed = Mathf.Min(minSpeed, slowed.GetComponent<EnemyControl>().moveSpeed);
            wasFrozen |= frozen.GetComponent<EnemyControl>().State == CharacterState.Uncontrol;
            wasChicken |= changed.GetComponent<EnemyControl>().State == CharacterState.Change;
        }
        // The aura of tower 16 gives the towers near it 30% range and 20% attack while it stands.
        Assert.Equal(1.5f * 1.3f, aided.attackDistance, 4);
        // 10 * 1.2 = 12, and 1.5 * 1.3 on the line above.
        Assert.Equal(12, aided.attackMin);
        // Destroying tower 16 ends the aura; the 4 s after it also let the curse, the freeze, the
        // slow and the chicken run out.
        Object.Destroy(pierce.gameObject);
        Host.Run(4, Dt);

        Assert.Equal(1.5f, maxPercent);
        Assert.Equal(1f, cursed.MoreDamagePercent);
        Assert.Equal(10, Lost(cursed));
        Assert.True(wasFrozen);
        Assert.Equal(CharacterState.Moving, frozen.GetComponent<EnemyControl>().State);
        Assert.Equal(0.1f, minSpeed, 4);
        Assert.Equal(0.2f, slowed.GetComponent<EnemyControl>().moveSpeed, 4);
        // The death ray comes when the casting animation ends; the chicken is gone after 3 s, unpaid.
        Assert.Equal(1000, Lost(rayed));
        Assert.True(wasChicken);
        Assert.True(changed == null);
        Assert.Equal(gold, b.Level.BattleGold);
        Assert.Equal(new[] { 300, 300 }, pierced.Select(Lost));
        Assert.Equal(1.5f, aided.attackDistance, 4);
        Assert.Equal(10, aided.attackMin);
        Assert.Empty(Host.Errors);
    }

    // ---- soldiers ----

    [Fact]
    public void SoldiersComeOutStopAnEnemyFightDieAndAreReplaced()
    {
        TestWorld.Fresh();
        HallBattle();
        List<MinBingControl> first = Soldiers();
        Assert.Equal(3, first.Count);
        // The Brute template has 1000 health, so it survives the fight, and deals 60 a blow, so
        // soldiers die and are replaced.
        EnemyControl brute = BattleHost.Enemy<EnemyControl>("Brute");
        brute.attackType = AttackType.All;
        Combat bc = brute.GetComponent<Combat>();
        bc.OrigiHealth = 1000;
        bc.Health = 1000;
        bc.AttackMin = bc.AttackMax = 60;
        // It walks at speed 1 along y = -0.2 from x=-4 toward x=8, across the hall's gathering
        // spot.
        Combat enemy = Foe(new Vector3(-4, -0.2f, 0), 1, "Brute", new Vector3(8, -0.2f, 0));
        EnemyControl control = enemy.GetComponent<EnemyControl>();

        // Up to 300 steps until a soldier engages it; from then on its position over 0.5 s must
        // not change.
        for (int i = 0; i < 300 && control.State != CharacterState.Fighting; i++) Host.Step(Dt);
        Assert.Equal(CharacterState.Fighting, control.State);
        Vector3 stopped = enemy.transform.position;
        Host.Run(0.5f, Dt);
        Assert.Equal(stopped, enemy.transform.position);

        // Steps until at least one of the first three soldiers is destroyed, which Unity's == null
        // reports.
        for (int i = 0; i < 300 && first.All(s => s != null); i++) Host.Step(Dt);
        Assert.Contains(first, s => s == null);
        Assert.True(Lost(enemy) > 0);
        // Six seconds is longer than the hall's 4 s produce cooldown, so a new soldier comes out;
        // the count stays at three or fewer.
        Host.Run(6, Dt);
        Assert.Contains(Soldiers(), s => !first.Contains(s));
        Assert.True(Soldiers().Count <= 3);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void EachSoldierKindFightsItsOwnWay()
    {
        TestWorld.Fresh();
        Battle();
        MinBingControl[] kinds =
        {
            Soldier<MinBingControl1>("MinBing1"), Soldier<MinBingControl2>("MinBing2"), Soldier<MinBingControl3>("MinBing3"),
            Soldier<MinBingControl21>("MinBing21"), Soldier<MinBingControl22>("MinBing22"), Soldier<MinBingControl23>("MinBing23"),
        };
        // AttackMax 11 lets soldier 1's blows vary, so the doubled blow is accepted as 20 or 21.
        kinds[0].GetComponent<Combat>().AttackMax = 11;
        // dodgeRate and attackSpeed are private fields of Combat, set by reflection; a dodgeRate
        // of 1 makes soldier 2 dodge every blow.
        typeof(Combat).GetField("dodgeRate", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(kinds[1].GetComponent<Combat>(), 1f);
        // Soldier 2 strikes every 2 s, so it dodges several blows between two strikes.
        typeof(Combat).GetField("attackSpeed", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(kinds[1].GetComponent<Combat>(), 2f);
        // max2 is soldier 2's attack before any dodge, and top2 collects the highest AttackMax any
        // soldier 2 reaches.
        int max2 = kinds[1].GetComponent<Combat>().AttackMax, top2 = 0;
        // Foe attack for each kind: 30 against soldier 2 so there are blows to dodge, 1000 against
        // 21 so a blow would kill, 40 against 23 so it drops low, and 0 for the others.
        int[] foeAttack = { 0, 30, 0, 1000, 0, 40 };
        Combat[] foes = new Combat[6];
        List<int>[] before = new List<int>[6];
        for (int k = 0; k < 6; k++)
        {
            TurretControlHall hall = BattleHost.Tower<TurretControlHall>(20 + k);
            hall.attackDistance = 3;
            // A produce cooldown of 100 keeps each hall from sending more soldiers during the
            // test.
            hall.produceCoolDown = 100;
            hall.minBingPrefab = kinds[k].gameObject;
            // Halls stand 6 apart from x=-15, each with its road spot 1.5 below it and its foe 1.2
            // to the right on the road.
            float x = -15 + 6 * k;
            Road(new Vector3(x, -1.5f, 0));
            Object.Instantiate(hall.gameObject, new Vector3(x, 0, 0), Quaternion.identity);
            Combat foe = foes[k] = Foe(new Vector3(x + 1.2f, -1.5f, 0));
            foe.AttackMin = foe.AttackMax = foeAttack[k];
            List<int> list = before[k] = new List<int>();
            // Records the foe's health at each hit; the differences between consecutive entries
            // become the per-hit damage in hits.
            foe.AddBeHittedCallBack((me, by) => list.Add(foe.Health));
        }

        // The soldier 23 struck last, with its health just after the blow.
        Combat struck = null;
        int struckHealth = 0;
        // Whenever foe 5 hits, it records the target's Combat and that target's health right then;
        // a later rise means the soldier healed.
        foes[5].AddHitCallBack(me => { struck = foes[5].TargetObject.GetComponent<Combat>(); struckHealth = struck.Health; });
        bool stunned = false, healed = false;
        for (int i = 0; i < 240; i++)
        {
            Host.Step(Dt);
            stunned |= foes[2].GetComponent<EnemyControl>().State == CharacterState.Uncontrol;
            foreach (MinBingControl2 s in Host.AllComponents<MinBingControl2>()) top2 = Mathf.Max(top2, s.GetComponent<Combat>().AttackMax);
            healed |= struck != null && struck.Health > struckHealth;
        }
        // Each entry minus the next, so healths 5000, 4990, 4970 give hits of 10 and 20.
        List<int>[] hits = before.Select(l => l.Zip(l.Skip(1), (a, b) => a - b).ToList()).ToArray();
        // 1: doubled blows (20) and the bleeding they leave (75 a second) besides plain ones (10).
        Assert.Contains(10, hits[0]);
        Assert.Contains(hits[0], d => d == 20 || d == 21);
        Assert.Contains(75, hits[0]);
        // 2: every blow dodged, and the dodges before a strike add 40 to it once.
        Assert.All(Host.AllComponents<MinBingControl2>(), s => Assert.Equal(100, s.GetComponent<Combat>().Health));
        Assert.Equal(max2 + 40, top2);
        // At least one drop of 50 or more shows that the strike with the added 40 landed.
        Assert.Contains(hits[1], d => d >= 50);
        // 3: its blows stun now and then.
        Assert.True(stunned);
        // 21: invincible once fighting, so a killing blow does nothing.
        List<MinBingControl21> wudi = Host.AllComponents<MinBingControl21>().ToList();
        // Three soldiers of kind 21 stay at full health despite the foe's attack of 1000, and the
        // foe is still fighting.
        Assert.Equal(3, wudi.Count);
        Assert.All(wudi, s => Assert.Equal(100, s.GetComponent<Combat>().Health));
        Assert.True(foes[3].GetComponent<EnemyControl>().State == CharacterState.Fighting);
        // 22: 400 more health from the start; 23: heals itself when low.
        Assert.All(Host.AllComponents<MinBingControl22>(), s => Assert.Equal(500, s.GetComponent<Combat>().Health));
        Assert.True(healed);
        Assert.Empty(Host.Errors);
    }
}
