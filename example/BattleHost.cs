// The host's part of one battle on level 1: the prefabs the battle loads and the objects the "Fight" scene
// would give, built in code with the game's real classes on them (Unity would load them from assets).
using System.Reflection;
using Spine.Unity;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class BattleHost
{
    public const float Dt = 1f / 30f;

    /// <summary>
    /// What a host drives and reads: the battle screen, the level, the hero, the tower slots and the ground.
    /// </summary>
    public class Battle
    {
        public FightScene Fight;
        public LevelManager Level;
        public PlayerControl Hero;
        public BuildTurret[] TowerSlots;
        public FightSceneGround Ground;
        public GameObject TurretBase;

        // The towers standing: colliders on layer 8, the ones BuildTurret's sphere cast looks for.
        public int TowersBuilt
        {
            get { return Physics.BoxCastAll(Vector3.zero, Vector3.one * 100, Vector3.forward, Quaternion.identity, Mathf.Infinity, 1 << 8).Length; }
        }

        // Drags a slot's icon onto a base as a finger would. BuildTurret casts from the pointer raised by
        // 10 px plus its 60 px icon offset, so the finger ends 70 px below the base.
        public void DragTower(BuildTurret slot, GameObject onto)
        {
            Vector3 from = slot.transform.position;
            Vector3 to = Camera.main.WorldToScreenPoint(onto.transform.position) - new Vector3(0, 70, 0);
            slot.OnBeginDrag(Pointer(from));
            slot.OnDrag(Pointer((from + to) / 2));
            slot.OnEndDrag(Pointer(to));
        }

        // A tap on the ground at a world point: down and up at the same pixel.
        public void Tap(Vector3 world)
        {
            PointerEventData e = Pointer(Camera.main.WorldToScreenPoint(world));
            Ground.OnPointerDown(e);
            Ground.OnPointerUp(e);
        }

        static PointerEventData Pointer(Vector3 screen)
        {
            return new PointerEventData(EventSystem.current) { position = screen };
        }
    }

    /// <summary>
    /// The prefabs and the scene, then the first frame.
    /// </summary>
    public static Battle Build()
    {
        Prefabs();
        return Scene();
    }

    /// <summary>
    /// Registers level 1 (one route, two rounds of four enemies, one turret base), tower 1 with its icon
    /// and bullet, the enemy, the blood bar and the gem drop; selects tower 1. Returns the level prefab's
    /// LevelManager, which a host may change before Scene().
    /// </summary>
    public static LevelManager Prefabs()
    {
        EnemyControl enemy = Enemy<EnemyControl>("Enemy1");
        enemy.moveSpeed = 1.5f;
        enemy.escapeValue = 3;

        TurretControl tower = Tower<TurretControl>(1);
        tower.buildCost = 70;
        tower.attackMin = 35;
        tower.attackMax = 45;
        tower.attackSpeed = 0.5f;

        GameObject bar = Host.Prefab("BloodBar");
        bar.AddComponent<Image>();
        bar.AddComponent<Slider>();
        Host.Register("Prefabs/BloodBar", bar);

        // The gem that flies up when an enemy drops one: its label is the child of a child.
        GameObject gem = Host.Prefab("Diamond");
        Ui<Text>("Label", Ui<RectTransform>("Icon", gem.transform));
        Host.Register("Effects/Common/Diamond", gem);

        GameObject level = Host.Prefab("level1RM");
        GameObject turretBase = new GameObject("TurretBase") { tag = "TurretBase", layer = 11 };
        turretBase.transform.SetParent(level.transform, false);
        turretBase.transform.localPosition = new Vector3(0, 1.2f, 0);
        turretBase.AddComponent<BoxCollider>().size = new Vector3(1.4f, 0.8f, 0.2f);
        turretBase.AddComponent<SpriteRenderer>();
        LevelManager manager = level.AddComponent<LevelManager>();
        manager.BattleGold = 100;
        manager.AllowedEscape = 20;
        LevelRoute route = new LevelRoute();
        route.points.AddRange(new[] { new Vector3(-9, 2, 0), new Vector3(-2, 2, 0), new Vector3(2, -2, 0), new Vector3(8.5f, -2, 0) });
        manager.routes.Add(route);
        manager.endPoints = new[] { route.points[3] };
        for (int round = 1; round <= 2; round++)
            manager.spawns.Add(new SpawnConfig { round = round, enemyPrefab = enemy.gameObject, count = 4, interval = 1.5f });
        Host.Register("Prefabs/Levels/level1RM", level);

        // A fresh save owns every gray tower; tower 1 goes into the battle deck.
        Global.Instance().AddSelectedTower(1);
        return manager;
    }

    /// <summary>
    /// An enemy prefab "Prefabs/{name}" with the given control class, tagged Enemy on layer 9.
    /// </summary>
    public static T Enemy<T>(string name) where T : EnemyControl
    {
        T control = Unit<T>(name, 9);
        control.gameObject.tag = "Enemy";
        control.moveSpeed = 1f;
        return control;
    }

    /// <summary>
    /// A fighting unit's prefab "Prefabs/{name}" on the given layer: skeleton, collider, effects, sound,
    /// Combat and the given control class.
    /// </summary>
    public static T Unit<T>(string name, int layer) where T : MonoBehaviour
    {
        GameObject go = Host.Prefab(name);
        go.layer = layer;
        go.AddComponent<SkeletonAnimation>().skeletonDataAsset = new SkeletonDataAsset();
        BoxCollider box = go.AddComponent<BoxCollider>();
        box.center = new Vector3(0, 0.4f, 0);
        box.size = new Vector3(0.6f, 0.8f, 0.6f);
        go.AddComponent<EffectControl>();
        go.AddComponent<AudioSource>();
        go.AddComponent<Combat>();
        T control = go.AddComponent<T>();
        Host.Register("Prefabs/" + name, go);
        return control;
    }

    /// <summary>
    /// Tower prefab "Prefabs/BuiltTower{id}" with the given control class on layer 8, its bullet and its
    /// icon "Prefabs/TowerIcon/BuiltTower{id}".
    /// </summary>
    public static T Tower<T>(int id) where T : TurretControl
    {
        GameObject go = Host.Prefab("BuiltTower" + id);
        go.layer = 8;
        BoxCollider box = go.AddComponent<BoxCollider>();
        box.center = new Vector3(0, 0.75f, 0);
        box.size = new Vector3(1f, 1.5f, 1f);
        go.AddComponent<SkeletonAnimation>().skeletonDataAsset = new SkeletonDataAsset();
        go.AddComponent<AudioSource>();
        T control = go.AddComponent<T>();
        GameObject bullet = Host.Prefab("Bullet" + id);
        bullet.transform.localScale = Vector3.one * 0.2f;
        bullet.AddComponent<Bullet>();
        control.bulletPrefab = bullet;
        Host.Register("Prefabs/BuiltTower" + id, go);

        GameObject icon = Host.Prefab("BuiltTower" + id);
        icon.AddComponent<SpriteRenderer>().sprite = new Sprite { name = "tower" + id };
        Host.Register("Prefabs/TowerIcon/BuiltTower" + id, icon);
        return control;
    }

    /// <summary>
    /// Keeps "SDKInterface" and "BgmControl" (the logo scene's objects), loads the "Fight" scene, builds
    /// its objects and runs its first frame.
    /// </summary>
    public static Battle Scene()
    {
        new GameObject("SDKInterface").AddComponent<SDKInterface>();
        GameObject music = new GameObject("BgmControl");
        music.AddComponent<AudioSource>();
        BGMControl bgm = music.AddComponent<BGMControl>();
        bgm.Main = new AudioClip { name = "main" };
        bgm.FightBgm = new[] { new AudioClip { name = "fight" } };
        bgm.FightBoss = new AudioClip { name = "boss" };
        bgm.Win = new AudioClip { name = "win" };
        bgm.Fail = new AudioClip { name = "fail" };
        Host.Step(Dt);

        Battle battle = null;
        System.Action<Scene> onLoad = s => battle = FightObjects();
        SceneManager.sceneLoaded += onLoad;
        SceneManager.LoadScene("Fight");
        Host.Step(Dt);
        SceneManager.sceneLoaded -= onLoad;
        Host.Step(Dt);
        battle.Level = GameObject.FindWithTag("LevelManager").GetComponent<LevelManager>();
        battle.TurretBase = GameObject.FindWithTag("TurretBase");
        return battle;
    }

    static Battle FightObjects()
    {
        new GameObject("EventSystem").AddComponent<EventSystem>();
        GameObject canvasGo = new GameObject("Canvas");
        canvasGo.AddComponent<Canvas>();
        canvasGo.AddComponent<GraphicRaycaster>();
        RectTransform ui = (RectTransform)canvasGo.transform;
        ui.sizeDelta = new Vector2(Screen.width, Screen.height);
        ui.position = new Vector3(Screen.width / 2f, Screen.height / 2f, 0);

        GameObject cam = new GameObject("Main Camera") { tag = "MainCamera" };
        cam.transform.position = new Vector3(0, 0, -10);
        cam.AddComponent<Camera>();

        // The hero must stand before FightScene wakes: its Awake looks for the Player.
        GameObject hero = new GameObject("Hero") { tag = "Player", layer = 10 };
        SkeletonAnimation heroSpine = hero.AddComponent<SkeletonAnimation>();
        heroSpine.skeletonDataAsset = new SkeletonDataAsset();
        BoxCollider heroBox = hero.AddComponent<BoxCollider>();
        heroBox.center = new Vector3(0, 0.4f, 0);
        heroBox.size = new Vector3(0.6f, 0.8f, 0.6f);
        hero.AddComponent<EffectControl>();
        hero.AddComponent<AudioSource>();
        PlayerControl player = hero.AddComponent<PlayerControl>();
        player.moveSpeed = 2f;
        player.expRange = 10f;
        player.idleAniName = "idle";
        player.MoveAniName = "move";
        player.attackAniName = "attack";
        player.DieAniName = "die";
        player.movePointEffectPrefab = Host.Prefab("MovePoint");
        player.reliveEffectPrefab = Host.Prefab("Relive");

        FightScene fight = cam.AddComponent<FightScene>();
        fight.textEscapeHealth = Ui<Text>("Lives", ui);
        fight.textBattleGold = Ui<Text>("Gold", ui);
        fight.textWave = Ui<Text>("Wave", ui);
        fight.expBg = Ui<Image>("ExpBg", ui);
        fight.expBar = Ui<Image>("ExpBar", fight.expBg.transform);
        fight.levelText = Ui<Text>("Level", ui);
        fight.playerReliveCDImg = Ui<Image>("ReliveCD", ui);
        fight.canvasWin = Panel("CanvasWin", ui, true);
        fight.canvasWinFirstTime = Panel("CanvasWinFirstTime", ui, true);
        fight.canvasFail = Panel("CanvasFail", ui, false);
        Transform fail = fight.canvasFail.transform;
        fight.textFailCollectedGems = Ui<Text>("Gems", fail);
        fight.textWatchVideo = Ui<Text>("WatchVideoText", fail);
        fight.btnWatchVideo = Ui<Button>("BtnWatchVideo", fail).gameObject;
        fight.btnGotoStore = Ui<Button>("BtnGotoStore", fail).gameObject;
        fight.canvasPause = Panel("CanvasPause", ui, false);
        fight.canvasPauseNativeAd = Panel("CanvasPauseNativeAd", ui, false);
        fight.nativeStartPos = Ui<RectTransform>("NativeStart", fight.canvasPauseNativeAd.transform).gameObject;
        fight.nativeEndPos = Ui<RectTransform>("NativeEnd", fight.canvasPauseNativeAd.transform).gameObject;
        fight.canvasBuyItem = Fill(Panel("CanvasBuyItem", ui, false).AddComponent<CanvasBuyItem>()).gameObject;
        fight.towerInfoTip = Fill(Panel("TowerTip", ui, false).AddComponent<FightTowerInfoTip>());
        fight.enemyInfoTip = Fill(Panel("EnemyTip", ui, false).AddComponent<FightEnemyInfoTip>());
        fight.minBingTip = Fill(Panel("MinBingTip", ui, false).AddComponent<FightMinBingInfoTip>());

        // Five tower slots: frame image with BuildTurret, the tower's sprite as child 0, cooldown, cost.
        fight.towerIcons = new Image[Global.MaxSelectedTowers];
        fight.coolDownImgs = new Image[Global.MaxSelectedTowers];
        fight.buildCosts = new Text[Global.MaxSelectedTowers];
        for (int i = 0; i < Global.MaxSelectedTowers; i++)
        {
            Image slot = fight.towerIcons[i] = Ui<Image>("TowerIcon" + i, ui);
            slot.transform.position = new Vector3(100 + 110 * i, 60, 0);
            Ui<Image>("Sprite", slot.transform);
            slot.gameObject.AddComponent<BuildTurret>();
            fight.coolDownImgs[i] = Ui<Image>("CoolDown", slot.transform);
            fight.buildCosts[i] = Ui<Text>("Cost", slot.transform);
        }
        // The two active skills (Furor, Flying sword): button with its cooldown image.
        fight.skillIconCorrespondingSkillIndex = new[] { 2, 3 };
        fight.skillCoolDownImgs = new Image[2];
        for (int i = 0; i < 2; i++)
            fight.skillCoolDownImgs[i] = Ui<Image>("CoolDown", Ui<Image>("Skill" + i, ui).transform);
        for (int i = 0; i < 3; i++)
        {
            fight.itemImages[i] = Item("Item" + i, ui);
            fight.failItemImages[i] = Item("FailItem" + i, fail);
            fight.itemIcons[i] = new Sprite { name = "item" + i };
            fight.itemAudios[i] = new AudioClip { name = "item" + i };
        }
        fight.kuang0 = new Sprite { name = "kuang0" };
        fight.kuangGray1 = new Sprite { name = "gray" };
        fight.kuangGreen1 = new Sprite { name = "green" };
        fight.kuangBlue1 = new Sprite { name = "blue" };
        fight.kuangOrange1 = new Sprite { name = "orange" };
        fight.kuangPurple1 = new Sprite { name = "purple" };
        fight.gray = new Material();
        fight.turretBaseAniClip = new AnimationClip();

        // The ground takes the taps; its collider is what the hero's tap ray lands on.
        GameObject ground = new GameObject("Ground");
        ground.AddComponent<BoxCollider>().size = new Vector3(32, 20, 0);
        Battle battle = new Battle
        {
            Fight = fight,
            Hero = player,
            Ground = ground.AddComponent<FightSceneGround>(),
            TowerSlots = new BuildTurret[Global.MaxSelectedTowers],
        };
        for (int i = 0; i < Global.MaxSelectedTowers; i++) battle.TowerSlots[i] = fight.towerIcons[i].GetComponent<BuildTurret>();
        return battle;
    }

    static T Ui<T>(string name, Transform parent) where T : Component
    {
        GameObject go = new GameObject(name);
        go.transform.SetParent(parent, false);
        return go.AddComponent<T>();
    }

    // A hidden panel; the win panels carry the Animator that shows their stars.
    static GameObject Panel(string name, Transform parent, bool animated)
    {
        GameObject go = Ui<RectTransform>(name, parent).gameObject;
        go.SetActive(false);
        if (animated) go.AddComponent<Animator>();
        return go;
    }

    // An item button: child 0 the buy prompt, child 1 the count.
    static Image Item(string name, Transform parent)
    {
        Image item = Ui<Image>(name, parent);
        Ui<Image>("Buy", item.transform);
        Ui<Text>("Num", item.transform);
        return item;
    }

    // A panel's Text, Image, Sprite and GameObject fields each get their own element, as its prefab gives.
    static T Fill<T>(T panel) where T : MonoBehaviour
    {
        foreach (FieldInfo f in typeof(T).GetFields(BindingFlags.Public | BindingFlags.Instance))
        {
            if (f.FieldType == typeof(Text)) f.SetValue(panel, Ui<Text>(f.Name, panel.transform));
            else if (f.FieldType == typeof(Image)) f.SetValue(panel, Ui<Image>(f.Name, panel.transform));
            else if (f.FieldType == typeof(Button)) f.SetValue(panel, Ui<Button>(f.Name, panel.transform));
            else if (f.FieldType == typeof(GameObject)) f.SetValue(panel, Ui<RectTransform>(f.Name, panel.transform).gameObject);
            else if (f.FieldType == typeof(Sprite)) f.SetValue(panel, new Sprite { name = f.Name });
            else if (f.FieldType == typeof(Sprite[])) f.SetValue(panel, new[] { new Sprite(), new Sprite(), new Sprite() });
        }
        return panel;
    }
}
