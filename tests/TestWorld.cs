using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

// The engine stand-in is one world per process, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// The host's part shared by the tests: a fresh world, the persistent objects of the first scene,
/// a canvas, plain UI objects and the tower prefabs 1..40 that a scene or prefab would give.
/// </summary>
public static class TestWorld
{
    /// <summary>
    /// A new world and a new save, as if the game had just been installed and started.
    /// </summary>
    public static void Fresh()
    {
        Host.Reset();
        Global.Instance().BattleDeckComeFromReadyFight = false;
        // The hero's level, experience and skills are cached in statics; a new process starts without them.
        SetStatic(typeof(PlayerControl), "playerLevel", -1);
        SetStatic(typeof(PlayerControl), "playerCurrExp", -1);
        SetStatic(typeof(PlayerControl), "skillsArray", null);
    }

    static void SetStatic(System.Type type, string field, object value)
    {
        type.GetField(field, BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, value);
    }

    /// <summary>
    /// The name of the clip the persistent "BgmControl" plays.
    /// </summary>
    public static string Music() { return GameObject.Find("BgmControl").GetComponent<AudioSource>().clip.name; }

    /// <summary>
    /// The objects the logo scene leaves alive for every later scene: "BgmControl" and "SDKInterface".
    /// </summary>
    public static BGMControl Persistent()
    {
        GameObject bgmObject = new GameObject("BgmControl");
        bgmObject.AddComponent<AudioSource>();
        BGMControl bgm = bgmObject.AddComponent<BGMControl>();
        bgm.Main = new AudioClip { name = "main" };
        bgm.Lottery = new AudioClip { name = "lottery" };
        bgm.FightBgm = new[] { new AudioClip { name = "fight1" }, new AudioClip { name = "fight2" } };
        bgm.FightBoss = new AudioClip { name = "boss" };
        bgm.Win = new AudioClip { name = "win" };
        bgm.Fail = new AudioClip { name = "fail" };
        new GameObject("SDKInterface").AddComponent<SDKInterface>();
        Host.Step(0.02f);
        return bgm;
    }

    /// <summary>
    /// A screen-sized overlay canvas named "Canvas" with its raycaster, and the event system.
    /// </summary>
    public static Canvas Canvas()
    {
        new GameObject("EventSystem").AddComponent<EventSystem>();
        GameObject go = new GameObject("Canvas");
        Canvas canvas = go.AddComponent<Canvas>();
        go.AddComponent<GraphicRaycaster>();
        RectTransform rt = (RectTransform)go.AddComponent<RectTransform>();
        rt.sizeDelta = new Vector2(Screen.width, Screen.height);
        rt.position = new Vector3(Screen.width / 2f, Screen.height / 2f, 0);
        return canvas;
    }

    public static GameObject Obj(string name, Transform parent = null)
    {
        GameObject go = new GameObject(name);
        if (parent != null) go.transform.SetParent(parent, false);
        return go;
    }

    /// <summary>
    /// A UI element under parent; Image and Text bring their RectTransform.
    /// </summary>
    public static T Ui<T>(string name, Transform parent) where T : Component
    {
        GameObject go = Obj(name, parent);
        return go.AddComponent<T>();
    }

    public static Text Text(string name, Transform parent) { return Ui<Text>(name, parent); }
    public static Image Image(string name, Transform parent) { return Ui<Image>(name, parent); }

    /// <summary>
    /// Tower prefabs 1..40 ("Prefabs/BuiltTower{id}") and their icons: quality by id
    /// (1-8 gray, 9-16 green, 17-24 blue, 25-32 orange, 33-40 purple), type by id % 4.
    /// </summary>
    public static void RegisterTowers()
    {
        for (int id = 1; id <= 40; id++)
        {
            GameObject tower = Host.Prefab("BuiltTower" + id);
            TurretControl control = tower.AddComponent<TurretControl>();
            control.quality = (TowerQuality)((id - 1) / 8);
            control.towerType = (TowerType)(id % 4);
            control.turretName = "Tower " + id;
            control.selectCostValue = 2 + (id - 1) / 8;
            Host.Register("Prefabs/BuiltTower" + id, tower);

            GameObject icon = Host.Prefab("BuiltTower" + id);
            icon.AddComponent<SpriteRenderer>().sprite = new Sprite { name = "icon" + id };
            Host.Register("Prefabs/TowerIcon/BuiltTower" + id, icon);
        }
    }

    /// <summary>
    /// The effect prefabs whose components the buffs and debuffs read, and the chicken of the change debuff.
    /// </summary>
    public static void RegisterEffects()
    {
        foreach (string fx in new[] { "ST_b_3_xuanyun", "MT_b_4_zuzhou", "play_effect_MT_b_4_glow", "AT_a_5_kuangre", "AT_a_4_jiansu" })
        {
            GameObject go = Host.Prefab(fx);
            go.AddComponent<SpriteRenderer>();
            go.AddComponent<ParticleSystem>();
            Host.Register("Effects/Common/" + fx, go);
        }
        GameObject chicken = Host.Prefab("ji");
        chicken.AddComponent<Spine.Unity.SkeletonAnimation>().skeletonDataAsset = new Spine.Unity.SkeletonDataAsset();
        Host.Register("Prefabs/ji", chicken);
    }
}
