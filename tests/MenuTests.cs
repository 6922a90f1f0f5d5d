/*
 * Tests the menu screens against objects that each test builds itself: World resets the save and
 * registers prefabs, and its sceneLoaded handler calls a builder for each loaded scene, which
 * fills the static fields with that scene's live objects. Each test sets up progress, loads a
 * scene with Go, acts through the screen's public methods or simulated key and mouse input, and
 * advances time with Step or Host.Run before it checks scenes, visibility, sprites, texts and the
 * music source. Every reload replaces the static references, so a test must reload before using a
 * field that belongs to a newly loaded scene.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Spine.Unity;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using static TestWorld;
using Object = UnityEngine.Object;

/// <summary>
/// Menu screens: title, world map, ready fight, loading, popups, back key, music.
/// </summary>
public class MenuTests
{
    // ---- The host's part: the objects the menu scenes and prefabs give, built when a scene loads ----
    static BGMControl bgm;
    /// <summary>
    /// These fields are reassigned by the builders each time their scene loads, so after Go they
    /// refer to the newest load's objects, and a reference a test took before the reload still
    /// points at the previous load's objects.
    /// </summary>
    static Main title;
    static MapRoom map;
    static CanvasReadyFight ready;
    static CanvasBuyItem buy, buyDisabled;
    static GameObject storeMark, deckMark, kingMark;
    static Rate rate;
    static CanvasStoreHelp1 storeHelp;

    /// <summary>
    /// Before any scene has loaded, the title test expects this to be the empty string.
    /// </summary>
    static string Scene { get { return SceneManager.GetActiveScene().name; } }
    static void Step() { Host.Step(0.02f); }
    /// <summary>
    /// Loading is followed by two 0.02 s steps, so a check after Go sees the scene as built by the
    /// sceneLoaded handler and then advanced by those two steps.
    /// </summary>
    static void Go(string scene) { SceneManager.LoadScene(scene); Step(); Step(); }
    /// <summary>
    /// The Escape key is pressed and one step runs, so the screen handles the back key within that
    /// step.
    /// </summary>
    static void Back() { Host.PressKey(KeyCode.Escape); Step(); }
    static void Tap(float x, float y) { Host.SetMouse(new Vector3(x, y, 0), true, false); Step(); }
    static T Find<T>() where T : Object { return Object.FindObjectOfType<T>(); }
    /// <summary>
    /// Levels are looked up by name in the active scene, so this works only while MapRoom is
    /// loaded.
    /// </summary>
    static Transform Level(int i) { return GameObject.Find("level" + i).transform; }
    /// <summary>
    /// The first child of each item object is the "icon" Image created in ReadyPanel; its children
    /// are "none" at index 0 and "num" at index 1, which the item tests read through GetChild.
    /// </summary>
    static Transform Slot(int i) { return ready.itemImages[i].transform.GetChild(0); }
    /// <summary>
    /// Each entry is whether that map page is active, in the order map1, map2, map3.
    /// </summary>
    static bool[] Pages() { return map.maps.Select(m => m.gameObject.activeSelf).ToArray(); }

    /// <summary>
    /// Creates the object inactive, so the scene code has to show it itself.
    /// </summary>
    static GameObject Off(string name, Transform parent)
    {
        GameObject go = Obj(name, parent);
        go.SetActive(false);
        return go;
    }

    /// <summary>
    /// The prefab is registered under "Prefabs/" plus its name, so a load of that path gets it, and
    /// the added component is returned for the caller to wire its fields.
    /// </summary>
    static T Prefab<T>(string name) where T : Component
    {
        GameObject go = Host.Prefab(name);
        Host.Register("Prefabs/" + name, go);
        return go.AddComponent<T>();
    }

    /// <summary>A fresh install at the given progress, the persistent objects, the menu prefabs and scenes.</summary>
    static void World(int unlock = 1, bool mapHelpSeen = true)
    {
        Fresh();
        bgm = Persistent();
        // Progress is set after Fresh, because Fresh starts a new save.
        Global.Instance().UnlockLevelNum = unlock;
        // Marking the help as seen keeps the first-time map help from opening, except in the test
        // that passes false to watch it.
        if (mapHelpSeen) PlayerPrefs.SetInt("MapRoomHelpShow", 1);
        CommonPopup popup = Prefab<CommonPopup>("CommonPopup");
        popup.bg = Obj("bg", popup.transform);
        popup.content = Text("content", popup.bg.transform);
        CanvasMapRoomHelp help = Prefab<CanvasMapRoomHelp>("CanvasMapRoomHelp");
        help.bg = Obj("bg", help.transform);
        Prefab<CanvasMapRoomHelp1>("CanvasMapRoomHelp1");
        Prefab<CanvasMapRoomGotoCjHelp>("CanvasMapRoomGotoCjHelp");
        Prefab<CanvasMapRoomGotoCjHelp1>("CanvasMapRoomGotoCjHelp1");
        Prefab<StoreGems>("CanvasStoreGems");
        // The handler dispatches on the scene name, and loads of any other scene, such as
        // BattleDeck, HeroRoom, Fight or AfterWin, add nothing here.
        SceneManager.sceneLoaded += s =>
        {
            if (s.name == "Main") BuildMain();
            if (s.name == "MapRoom") BuildMap();
            if (s.name == "Loading") BuildLoading();
            if (s.name == "Store") BuildStore();
        };
    }

    static void BuildMain()
    {
        Image("BtnMore", Canvas().transform);   // a button at the screen's centre
        title = Obj("Main").AddComponent<Main>();
        title.logo = Obj("logo");
    }

    static void BuildMap()
    {
        Transform ui = Canvas().transform, levels = Obj("Levels").transform;
        // Level i sits at (i, i % 5, 0), so level 3 is at (3, 3, 0) and level 5 at (5, 0, 0); x
        // alone differs for all 50, so an equal position pins down exactly one level.
        for (int i = 1; i <= 50; i++) Obj("level" + i, levels).transform.position = new Vector3(i, i % 5, 0);
        map = Obj("MapRoom").AddComponent<MapRoom>();
        map.btnPressSound = new AudioClip { name = "click" };
        map.qizi = Obj("qizi");
        map.lvQiPrefab1 = Host.Prefab("lvQi1");
        map.lvQiPrefab2 = Host.Prefab("lvQi2");
        map.lvQiPrefab3 = Host.Prefab("lvQi3");
        map.btnFreeGems = Off("BtnFreeGems", ui);
        map.starHere = Off("StarHere", ui);
        map.maps = new[] { Image("map1", ui), Image("map2", ui), Image("map3", ui) };
        map.juanZhouBtns = new[] { Image("jz1", ui), Image("jz2", ui), Image("jz3", ui) };
        map.juanZhouSelected = new Sprite();
        map.juanZhouNotSelected = new Sprite();
        // ReadyPanel sets the static ready field, which BuildMap leaves for the tests to use.
        map.canvasReadyFight = ReadyPanel();
        MapRoomBtnStore s = Obj("BtnStore", ui).AddComponent<MapRoomBtnStore>();
        // The store and king marks start active while the deck mark starts hidden, so the marks
        // test, which expects all three lit on a fresh save, shows that the deck mark is lit by
        // the map and not by this setup.
        s.tanhao = storeMark = Obj("mark", s.transform);
        MapRoomBtnBattleDeck d = Obj("BtnBattleDeck", ui).AddComponent<MapRoomBtnBattleDeck>();
        d.tanhao = deckMark = Off("mark", d.transform);
        MapRoomBtnKingRoom k = Obj("BtnKingRoom", ui).AddComponent<MapRoomBtnKingRoom>();
        k.tanhao = kingMark = Obj("mark", k.transform);
        Obj("MapRoomHelp").AddComponent<MapRoomHelp>();
        rate = Obj("Rate").AddComponent<Rate>();
        rate.bgImg = Obj("bg", rate.transform);
    }

    static Canvas ReadyPanel()
    {
        // With no parent the panel is a root object, and it starts inactive, so it appears only
        // once a level button opens it.
        GameObject go = Off("CanvasReadyFight", null);
        Canvas canvas = go.AddComponent<Canvas>();
        // ready is assigned before BuyPanel runs below, because BuyPanel copies ready.itemIcons;
        // the item arrays are indexed here but not allocated.
        ready = go.AddComponent<CanvasReadyFight>();
        ready.bg = Obj("bg", go.transform);
        for (int i = 0; i < 3; i++)
        {
            ready.itemImages[i] = Obj("item" + i, ready.bg.transform);
            ready.itemImages[i].AddComponent<Animator>();
            Image icon = Image("icon", ready.itemImages[i].transform);
            Obj("none", icon.transform);
            Text("num", icon.transform);
            ready.itemIcons[i] = new Sprite { name = "item" + i };
        }
        ready.itemUnlockEffectPrefab = Host.Prefab("ItemUnlockEffect");
        // Both buy panels share one icon array, and they sit under the ready panel, so closing the
        // panel also hides them.
        ready.canvasBuyItem = (buy = BuyPanel("CanvasBuyItem", go.transform)).gameObject;
        ready.canvasBuyItemDisable = (buyDisabled = BuyPanel("CanvasBuyItemDisable", go.transform)).gameObject;
        ready.selectedTowerBtns = new Button[5];
        for (int i = 0; i < 5; i++)
        {
            Button b = ready.selectedTowerBtns[i] = Ui<Button>("tower" + i, ready.bg.transform);
            // The button's own Image carries the frame sprite (kuang0, kuangGray1 or kuangGreen1),
            // while its child "icon" carries the tower icon.
            b.gameObject.AddComponent<Image>();
            Image("icon", b.transform);
        }
        ready.kuang0 = new Sprite();
        ready.kuangGray1 = new Sprite();
        ready.kuangGreen1 = new Sprite();
        return canvas;
    }

    static CanvasBuyItem BuyPanel(string name, Transform parent)
    {
        CanvasBuyItem b = Off(name, parent).AddComponent<CanvasBuyItem>();
        b.bg = Obj("bg", b.transform);
        b.buyItemName = Text("name", b.bg.transform);
        b.buyItemDes = Text("des", b.bg.transform);
        b.buyItemPrice = Text("price", b.bg.transform);
        b.buyItemIcon = Image("icon", b.bg.transform);
        b.itemIcons = ready.itemIcons;
        return b;
    }

    static void BuildLoading()
    {
        Loading loading = Obj("Loading").AddComponent<Loading>();
        loading.bar = Image("bar", Canvas().transform);
    }

    static void BuildStore()
    {
        GameObject chest = Off("CanvasBaoXiang", null);
        chest.AddComponent<Animator>();
        // The chest panel is inactive at first, and only the store help panel refers to it.
        chest.AddComponent<CanvasBaoXiang>().spine = Ui<SkeletonGraphic>("spine", chest.transform);
        storeHelp = Off("CanvasStoreHelp1", null).AddComponent<CanvasStoreHelp1>();
        storeHelp.canvasBaoXiang = chest;
        storeHelp.itemFreeLuckDraw = Obj("ItemFreeLuckDraw");
        // StoreHelp reaches the help panel only through this field, as the inactive panel cannot
        // be found by name.
        Obj("StoreHelp").AddComponent<StoreHelp>().canvasStoreHelp1 = storeHelp.gameObject;
    }

    // ---- title ----
    [Fact]
    public void Title_LogoLoadsMain_WhichDropsTheLogoPlaysMusicAndGoesToTheMapOnATapOffTheUi()
    {
        World();
        Obj("Logo").AddComponent<Logo>();
        // The title test expects the Logo to load Main after more than 0.05 s and no later than
        // 0.1 s.
        Host.Step(0.05f);
        Assert.Equal("", Scene);
        Host.Step(0.05f);
        Assert.Equal("Main", Scene);
        Step();
        Host.Run(0.3f);
        Assert.InRange(title.logo.transform.localPosition.y, 3.5f, 15.9f);   // still dropping
        Host.Run(0.2f);
        Assert.True(title.logo.transform.localPosition == new Vector3(0, 3.4f, 3.85f));
        AudioSource music = bgm.GetComponent<AudioSource>();
        Assert.True(music.isPlaying && music.loop && music.clip == bgm.Main);
        // A tap on the button at the centre keeps the title open, while a tap at (40, 40), away
        // from the UI, goes to the map.
        Tap(640, 360);   // on the button
        Assert.Equal("Main", Scene);
        Tap(40, 40);
        Assert.Equal("MapRoom", Scene);
        Assert.Empty(Host.Errors);
    }

    // ---- world map ----
    [Fact]
    public void Map_ShowsProgress_OpensTheReadyPanelOnlyForUnlockedLevels_AndItsButtonsLoadTheirScenes()
    {
        World(unlock: 3);
        Global.Instance().SetLevelStar(1, 3);
        Global.Instance().SetLevelStar(2, 1);
        Go("MapRoom");
        // With RegisterTowers absent, level 1 with three stars gets the lvQi3 clone, level 2 with
        // one star gets lvQi1, and with no two-star level there is no lvQi2.
        Assert.True(GameObject.Find("lvQi3(Clone)").transform.position == Level(1).position);
        Assert.True(GameObject.Find("lvQi1(Clone)").transform.position == Level(2).position);
        Assert.Null(GameObject.Find("lvQi2(Clone)"));
        // Here qizi marks the highest unlocked level, 3.
        Assert.True(map.qizi.transform.position == Level(3).position);
        // Level 4 is beyond unlock 3, so the panel stays hidden and the current level is
        // unchanged.
        map.LevelBtnPress(4);
        Assert.False(ready.gameObject.activeSelf);
        map.LevelBtnPress(2);
        Assert.True(ready.gameObject.activeSelf);
        Assert.Equal(2, Global.Instance().CurrLevelNumber);
        var buttons = new (Action<MapRoom>, string)[] { (m => m.BattleDeckBtnPress(), "BattleDeck"), (m => m.KingRoomBtnPress(), "HeroRoom"), (m => m.StoreBtnPress(), "Store") };
        foreach (var (press, scene) in buttons)
        {
            // Each press starts from a fresh MapRoom, because the previous press left for another
            // scene and map must point at the live one.
            Go("MapRoom");
            press(map);
            Step();
            Assert.Equal(scene, Scene);
        }
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void MapPages_StartAtTheUnlockedLevelsPageClampedToTheMaps_AndAQuickSwitchBackKeepsThePage()
    {
        World(unlock: 23);
        Go("MapRoom");
        Host.Run(0.5f);
        Assert.Equal(new[] { false, false, true }, Pages());
        // The selected scroll sprite follows the page shown, here the third.
        Assert.Equal(new[] { map.juanZhouNotSelected, map.juanZhouNotSelected, map.juanZhouSelected }, map.juanZhouBtns.Select(b => b.sprite));
        map.JuanZhouBtnPress(1);
        Host.Run(0.2f);
        // The test expects the old page to stay active until its fade ends, which is why both
        // pages 1 and 3 are active here.
        Assert.Equal(new[] { true, false, true }, Pages());   // page 3 hides only when its fade ends
        map.JuanZhouBtnPress(3);
        // Switching back to page 3 before its fade ends keeps it at full alpha and turns page 1
        // off again.
        Host.Run(0.6f);
        Assert.Equal(new[] { false, false, true }, Pages());
        Assert.Equal(1f, map.maps[2].color.a);
        Global.Instance().UnlockLevelNum = 45;   // page 5 of 3 maps
        Go("MapRoom");
        Host.Run(0.5f);
        Assert.Equal(new[] { false, false, true }, Pages());
    }

    [Fact]
    public void ReadyPanel_AnEmptyTowerSlotGoesToTheDeck_AndTheMapReopensThePanelOnce()
    {
        World(unlock: 5);
        RegisterTowers();
        Global.Instance().AddSelectedTower(1);
        Go("MapRoom");
        map.LevelBtnPress(4);
        // With only tower 1 selected, slot 0 is filled and its press does nothing, while slot 1 is
        // empty and goes to the deck.
        ready.CanvasReadyFightPressTower(0);   // a filled slot
        Step();
        Assert.Equal("MapRoom", Scene);
        ready.CanvasReadyFightPressTower(1);
        Step();
        Assert.Equal("BattleDeck", Scene);
        // Coming back from the deck reopens the panel for level 4, and only the first reload after
        // the trip does so.
        Go("MapRoom");
        Assert.True(ready.gameObject.activeSelf);
        Assert.Equal(4, Global.Instance().CurrLevelNumber);
        Go("MapRoom");
        Assert.False(ready.gameObject.activeSelf);
    }

    [Fact]
    public void MapButtonMarks_ShowAFreeDrawTowersWithoutTheirTipAndSkillPointsLeft()
    {
        World();
        RegisterTowers();
        PlayerControl.PlayerLevel = 2;
        Go("MapRoom");
        // On a fresh save with the hero at level 2, all three marks are expected to be lit.
        Assert.True(storeMark.activeSelf && deckMark.activeSelf && kingMark.activeSelf);
        Global.Instance().SetHasFreeDraw();
        foreach (int id in Global.Instance().ownedTowerIDs) Global.Instance().SetTowerUnlockTipShow(id);
        Assert.True(PlayerControl.AddSkillLevel(0));
        Go("MapRoom");
        // After the free draw call, the tip shown for every owned tower and one successful
        // AddSkillLevel, the test expects all three marks hidden.
        Assert.False(storeMark.activeSelf || deckMark.activeSelf || kingMark.activeSelf);
    }

    [Fact]
    public void MapHelp_ShowsOnce_SwallowsTheBackKey_AndLeadsToTheDeck()
    {
        World(mapHelpSeen: false);
        Go("MapRoom");
        CanvasMapRoomHelp help = Find<CanvasMapRoomHelp>();
        Host.Run(0.6f);
        Assert.True(help.bg.transform.localScale == Vector3.one);
        Back();
        Assert.Equal("MapRoom", Scene);
        help.BtnNext();
        Host.Run(0.4f);
        // A destroyed Unity object compares equal to null only through UnityEngine.Object's
        // overloaded ==, so Assert.Null, which checks the reference itself, would fail here.
        Assert.True(help == null);
        Back();
        Assert.Equal("MapRoom", Scene);
        Find<CanvasMapRoomHelp1>().BtnBattleDeck();
        Step();
        Assert.Equal("BattleDeck", Scene);
        Go("MapRoom");
        Assert.Null(Find<CanvasMapRoomHelp>());
        // Once the help has been seen, the map is expected to show starHere instead of the help.
        Assert.True(map.starHere.activeSelf);   // the start pointer once the help was seen
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void GotoChouJiangHelp_ShowsOnTheMapFromLevel2_LeadsToTheStore_UntilTheStoreHelpHasDrawn()
    {
        World();
        RegisterTowers();
        Go("MapRoom");
        // At unlock 1 this help is not expected; it first appears once level 2 is unlocked.
        Assert.Null(Find<CanvasMapRoomGotoCjHelp>());
        Global.Instance().UnlockLevelNum = 2;
        Go("MapRoom");
        CanvasMapRoomGotoCjHelp help = Find<CanvasMapRoomGotoCjHelp>();
        Assert.NotNull(help);
        Back();
        Assert.Equal("MapRoom", Scene);
        help.BtnNext();
        Step();
        Assert.True(help == null);
        Find<CanvasMapRoomGotoCjHelp1>().BtnStore();
        Step();
        // Two steps are needed here before Store is active.
        Step();
        Assert.Equal("Store", Scene);
        // After the store help's draw, the map no longer offers this help.
        storeHelp.BtnChouJiang();
        Go("MapRoom");
        Assert.Null(Find<CanvasMapRoomGotoCjHelp>());
        Assert.Empty(Host.Errors);
    }

    // ---- ready fight ----
    [Fact]
    public void ReadyFight_ShowsTheDeckByQuality_AndBattleGoesThroughLoadingToTheFight()
    {
        World(unlock: 2);
        RegisterTowers();
        Global.Instance().AddSelectedTower(1);
        Global.Instance().AddSelectedTower(9);
        Go("MapRoom");
        map.LevelBtnPress(2);
        Sprite k0 = ready.kuang0;
        // Selected towers 1 and 9 fall in quality bands 0 and 1 of RegisterTowers, (id - 1) / 8,
        // so they get the gray and green frames, and the three empty slots keep kuang0.
        Assert.Equal(new[] { ready.kuangGray1, ready.kuangGreen1, k0, k0, k0 }, ready.selectedTowerBtns.Select(b => b.GetComponent<Image>().sprite));
        Assert.Equal("icon9", ready.selectedTowerBtns[1].transform.GetChild(0).GetComponent<Image>().sprite.name);
        Assert.False(ready.selectedTowerBtns[2].transform.GetChild(0).gameObject.activeSelf);
        ready.ReadyFightBattleBtnPress();
        Step();
        Assert.Equal("Loading", Scene);
        // The loop waits at most ten steps, so if the Loading scene never moves on, the assert
        // below fails instead of the test hanging.
        for (int i = 0; i < 10 && Scene == "Loading"; i++) Step();
        Assert.Equal("Fight", Scene);
        Assert.Equal(2, Global.Instance().CurrLevelNumber);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void ItemSlots_AnItemReachingItsLevelShakesOnceThenFills_OthersFillAfterThePopIn()
    {
        World(unlock: 4);
        Global.Instance().SetItemNum(1, 2);
        Go("MapRoom");
        map.LevelBtnPress(2);
        Animator shake = ready.itemImages[0].GetComponent<Animator>();
        // The shake is expected only after the panel's pop-in, here within 0.35 s.
        Assert.Empty(shake.triggers);
        Host.Run(0.35f);
        Assert.Equal(new[] { "shake" }, shake.triggers);
        Assert.NotNull(GameObject.Find("ItemUnlockEffect(Clone)"));
        // The shaking slot keeps no sprite until the effect has run, while slot 1, which holds two
        // items, shows "x2" and hides its "none" marker.
        Assert.Null(Slot(0).GetComponent<Image>().sprite);
        Assert.Equal("x2", Slot(1).GetChild(1).GetComponent<Text>().text);
        Assert.False(Slot(1).GetChild(0).gameObject.activeSelf);
        // 1.4 s later slot 0 takes its icon and shows "none" with the count hidden.
        Host.Run(1.4f);
        Assert.Equal(ready.itemIcons[0], Slot(0).GetComponent<Image>().sprite);
        Assert.True(Slot(0).GetChild(0).gameObject.activeSelf && !Slot(0).GetChild(1).gameObject.activeSelf);
        Assert.Null(Slot(2).GetComponent<Image>().sprite);   // item 2 unlocks at level 6
        ready.CanvasReadyFightClose();
        map.LevelBtnPress(2);
        Host.Run(0.35f);
        // Reopening the panel does not shake again, so the triggers still hold the single "shake".
        Assert.Single(shake.triggers);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void BuyItem_SendsAShortPlayerToTheGemStore_AndABoughtItemFillsItsSlot()
    {
        World(unlock: 4);
        Global.Instance().Gems = 79;
        Go("MapRoom");
        map.LevelBtnPress(1);
        Host.Run(0.35f);
        ready.BtnItemPress(1);
        Assert.True(buy.gameObject.activeSelf);
        // With 79 gems against a price of 80, the purchase is refused with the popup, and pressing
        // OK opens the gem store.
        Assert.Equal("80", buy.buyItemPrice.text);
        buy.BtnBuyItem();
        Step();
        CommonPopup popup = Find<CommonPopup>();
        Assert.Equal("You do not have enough gems!", popup.content.text);
        popup.BtnOkPress();
        Step();
        Assert.True(popup == null);
        Find<StoreGems>().BtnClose();
        Step();
        Assert.Null(Find<StoreGems>());

        // A bought item shows its three in the slot; pressing it again opens the panel without a purchase.
        Global.Instance().Gems = 80;
        // With exactly 80 gems the purchase goes through, closes the panel and puts three items in
        // the slot.
        buy.BtnBuyItem();
        Assert.False(buy.gameObject.activeSelf);
        Assert.Equal("x3", Slot(1).GetChild(1).GetComponent<Text>().text);
        ready.BtnItemPress(1);
        Assert.True(buyDisabled.gameObject.activeSelf && !buy.gameObject.activeSelf);
        Assert.Empty(Host.Errors);
    }

    // ---- popups, rate, back key ----
    [Fact]
    public void BattleWithoutTowers_ThePopupsCancelJustClosesIt_AndOkGoesToTheDeck()
    {
        World();
        Go("MapRoom");
        map.LevelBtnPress(1);
        ready.ReadyFightBattleBtnPress();
        Step();
        CommonPopup popup = Find<CommonPopup>();
        Assert.Equal("You did not choose any towers!", popup.content.text);
        int cancelled = 0;
        // The cancel callback is counted, to show that cancelling runs it exactly once and stays
        // on the map.
        popup.AddCancelEvent(() => cancelled++);
        popup.BtnCancelPress();
        Step();
        Assert.True(popup == null && cancelled == 1 && Scene == "MapRoom");
        ready.ReadyFightBattleBtnPress();
        Step();
        Find<CommonPopup>().BtnOkPress();
        Step();
        Assert.Equal("BattleDeck", Scene);
        // Confirming sets the flag that lets the map reopen the ready panel on the way back.
        Assert.True(Global.Instance().BattleDeckComeFromReadyFight);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void BackKey_ClosesThePopupThenTheReadyPanelThenLeavesTheMap_EvenWhilePaused()
    {
        World();
        Go("MapRoom");
        map.LevelBtnPress(1);
        ready.ReadyFightBattleBtnPress();
        Step();
        Back();
        Assert.Null(Find<CommonPopup>());
        Assert.True(ready.gameObject.activeSelf);
        // With time scale zero, the back key must still close the panel and then leave the map.
        Time.timeScale = 0f;
        Back();
        Assert.False(ready.gameObject.activeSelf);
        Assert.Equal("MapRoom", Scene);
        Back();
        Assert.Equal("Main", Scene);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void Rate_ShowsOnlyAfterLevel10_AndNeverAgainAfterRateOrLater()
    {
        World(unlock: 10);
        PlayerPrefs.SetInt("MapRoomGotoChouJiang", 1);   // the store help's draw is done
        Go("MapRoom");
        Assert.False(rate.gameObject.activeSelf);
        Global.Instance().UnlockLevelNum = 11;
        Go("MapRoom");
        Host.Run(0.6f);
        Assert.True(rate.gameObject.activeSelf && rate.bgImg.transform.localScale == Vector3.one);
        // Back counts as Later, which, like Rate, keeps the prompt hidden on later loads.
        Back();   // counts as Later
        Assert.False(rate.gameObject.activeSelf);
        Assert.Equal("MapRoom", Scene);
        Go("MapRoom");
        Assert.False(rate.gameObject.activeSelf);
        // A fresh world is used so the Rate button is checked on a save where the prompt was never
        // dismissed.
        World(unlock: 11);
        Go("MapRoom");
        rate.BtnRate();
        Assert.False(rate.gameObject.activeSelf);
        Go("MapRoom");
        Assert.False(rate.gameObject.activeSelf);
    }

    // ---- music ----
    [Fact]
    public void Music_FollowsTheScenes_AndTheMapKeepsTheTitlesMusic()
    {
        World();
        AudioSource music = bgm.GetComponent<AudioSource>();
        Go("Main");
        Go("MapRoom");
        Global.Instance().CurrLevelNumber = 20;
        Go("Fight");
        // Fight and AfterWin have no builders here, so their music is started by hand.
        bgm.PlayBGM();   // as FightScene.Start does
        Go("AfterWin");
        bgm.PlayBGM();   // as AfterWin.Start does
        Go("MapRoom");
        // The second MapRoom load adds no entry after Main, and level 20 is expected to pick the
        // second fight clip.
        Assert.Equal(new[] { bgm.Main, bgm.FightBgm[1], bgm.Lottery, bgm.Main }, music.played);
        Assert.True(music.isPlaying && music.loop);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void Music_BossLoops_WinAndFailPlayOnce_AndClicksPlayOnTheMusicSource()
    {
        World();
        AudioSource music = bgm.GetComponent<AudioSource>();
        bgm.PlayBossBgm();
        Assert.True(music.clip == bgm.FightBoss && music.loop);
        bgm.PlayWinBgm();
        Assert.True(music.clip == bgm.Win && !music.loop);
        bgm.PlayFailBgm();
        Assert.True(music.clip == bgm.Fail && !music.loop && music.isPlaying);
        Go("MapRoom");
        // At unlock 1, level 9 is locked, so no click is recorded.
        map.LevelBtnPress(9);   // locked: no click
        Assert.Equal(bgm.Main, music.played.Last());
        map.StoreBtnPress();
        // The click is recorded on the music source, but its clip stays the looping Main track.
        Assert.Equal(map.btnPressSound, music.played.Last());
        Assert.Equal(bgm.Main, music.clip);
    }
}
