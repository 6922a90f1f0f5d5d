/*
 * Drives the battle deck, tower card, store and chest, saga chest, hero room and after-win
 * screens. Each scene is built by hand on a test world, then button handlers and drag callbacks
 * are called directly, and global state, sprite names and texts are checked. Begin resets to a
 * fresh install and registers the prefabs the screens load by resource path. Each Open helper
 * loads a scene, attaches the screen with its public fields filled by Fill, and steps one
 * 0.02-second frame. Closing and dealing animations only advance through Host.Step and Host.Run,
 * so checks after a close follow a Run. Every test ends by asserting that Host.Errors is empty.
 */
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
/// Battle deck, tower card, store and chests, hero room and after-win cards.
/// </summary>
public class DeckStoreTests
{
    #region builders: the objects these scenes and their prefabs would give
    /// <summary>
    /// Set by each Begin to the object TestWorld.Persistent returns; the first after-win test reads
    /// its AudioSource clip to check that "lottery" is playing.
    /// </summary>
    static BGMControl bgm;

    /// <summary>
    /// A fresh install with the tower prefabs, the persistent objects and the prefabs these screens load.
    /// </summary>
    static void Begin()
    {
        // Every test calls Begin before any Open helper, and the star loop in the last test calls
        // it once per pass, so each case starts from the same fresh install.
        TestWorld.Fresh();
        TestWorld.RegisterTowers();
        bgm = TestWorld.Persistent();
        // Registered under the full "Prefabs/..." path that screens load by, while Prefab names
        // the object after the last segment only.
        Prefab<CommonPopup>("Prefabs/CommonPopup");
        Prefab<StoreGems>("Prefabs/CanvasStoreGems");
        CanvasTowerInfo info = Prefab<CanvasTowerInfo>("Prefabs/CanvasTowerInfo");
        // Forty sprites named des0 to des39; the tests use tower ids 1 to 40.
        info.desImgs = Sprs("des", 40);
        // Children are added in the order Bg, Dust, Num, so the Num text is child 2, which
        // ButtonText reads. Both buttons start inactive, and ButtonText reports an inactive button
        // as "-".
        foreach (Button b in new[] { info.compose, info.decompose })
        {
            Child("Bg", b.gameObject);
            Child("Dust", b.gameObject);
            Add<Text>("Num", b.gameObject);
            b.gameObject.SetActive(false);
        }
        // The help prefab carries a draggable tower with id 4 whose canvas is the help root. The
        // first deck test expects that dropping it on slot 0 puts tower 4 in the deck and removes
        // this canvas.
        CanvasBattleDeckHelpNew1 h1 = Prefab<CanvasBattleDeckHelpNew1>("Prefabs/CanvasBattleDeckHelpNew1");
        BattleDeckDragTowerHelpNew tower = Add<BattleDeckDragTowerHelpNew>("Tower", h1.gameObject);
        tower.gameObject.AddComponent<Image>();
        tower.towerID = 4;
        tower.canvas = h1.gameObject;
        Prefab<CanvasBattleDeckHelpNew2>("Prefabs/CanvasBattleDeckHelpNew2");
    }

    /// <summary>
    /// For "Prefabs/CommonPopup", LastIndexOf finds the slash at 7, so the object is named
    /// "CommonPopup". A path without a slash gives -1 + 1 = 0, and the whole string is used.
    /// </summary>
    static T Prefab<T>(string path) where T : Component
    {
        GameObject root = Host.Prefab(path.Substring(path.LastIndexOf('/') + 1));
        root.AddComponent<RectTransform>();
        // The RectTransform is added before the screen component. Fill runs while the root is
        // still a prefab object, so Child hangs the generated children under the prefab instead of
        // the scene.
        T screen = Fill(root.AddComponent<T>());
        Host.Register(path, root);
        return screen;
    }

    // A child object: in the scene under a scene object, part of the prefab under a prefab object.
    static GameObject Child(string name, GameObject parent)
    {
        // Scene parents get a scene object from TestWorld.Obj. Prefab parents get a prefab object,
        // attached with worldPositionStays false so it keeps its local placement under the parent.
        if (parent.InScene) return TestWorld.Obj(name, parent.transform);
        GameObject go = Host.Prefab(name);
        go.transform.SetParent(parent.transform, false);
        return go;
    }

    static T Add<T>(string name, GameObject parent) where T : Component { return Child(name, parent).AddComponent<T>(); }

    /// <summary>
    /// Sprs("on", 4) gives on0 to on3; the tests compare these names, such as the selected tab 1
    /// showing "on1".
    /// </summary>
    static Sprite[] Sprs(string name, int n) { return Enumerable.Range(0, n).Select(i => new Sprite { name = name + i }).ToArray(); }

    /// <summary>
    /// Gives every unset public Text, Image, Button, GameObject, Sprite, Material and AudioClip field of a
    /// screen (and the empty slots of such arrays) a new child or asset named after the field; Images get a
    /// sprite of that name.
    /// </summary>
    static T Fill<T>(T screen) where T : Component
    {
        // Only public instance fields are visited; non-public fields are left as they are.
        foreach (FieldInfo f in screen.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
        {
            // An array is filled only when the field already holds one. A null array field falls
            // to the else branch, where Make returns null for array types, so it stays null. Slots
            // already set, such as the chest cards in OpenStore, are kept.
            if (f.GetValue(screen) is System.Array a)
            {
                for (int i = 0; i < a.Length; i++)
                    if (a.GetValue(i) == null) a.SetValue(Make(f.FieldType.GetElementType(), f.Name + i, screen.gameObject), i);
            }
            else if (f.GetValue(screen) == null) f.SetValue(screen, Make(f.FieldType, f.Name, screen.gameObject));
        }
        return screen;
    }

    /// <summary>
    /// Text and Button get a bare child carrying the component. Image also gets a sprite with the
    /// same name, so the tests can tell fields apart by sprite name. Sprite, Material and AudioClip
    /// become standalone assets that are not attached to anything. Any other type returns null.
    /// </summary>
    static object Make(System.Type t, string name, GameObject parent)
    {
        if (t == typeof(GameObject)) return Child(name, parent);
        if (t == typeof(Text) || t == typeof(Button)) return Child(name, parent).AddComponent(t);
        if (t == typeof(Image)) { Image img = Add<Image>(name, parent); img.sprite = new Sprite { name = name }; return img; }
        if (t == typeof(Sprite)) return new Sprite { name = name };
        if (t == typeof(Material)) return new Material { name = name };
        if (t == typeof(AudioClip)) return new AudioClip { name = name };
        return null;
    }

    /// <summary>
    /// The frame stepped after LoadScene comes before the test builds its objects, so those objects
    /// belong to the newly loaded scene.
    /// </summary>
    static void Load(string scene)
    {
        SceneManager.LoadScene(scene);
        Host.Step(0.02f);
    }

    static string Scene() { return SceneManager.GetActiveScene().name; }
    static List<int> Deck() { return Global.Instance().selectedTowerIDs; }
    /// <summary>
    /// Sums the copies of towers 1 to 40. The tests expect a fresh install to own 8, which is why
    /// they subtract 8 to count what a chest added.
    /// </summary>
    static int Owned() { return Enumerable.Range(1, 40).Sum(id => Global.Instance().GetTowerLeftNum(id)); }
    /// <summary>
    /// Slot 0 is at (200, 600) and each next slot is 150 further right, up to (800, 600) for slot
    /// 4; drops aim at these points.
    /// </summary>
    static Vector3 Slot(int i) { return new Vector3(200 + 150 * i, 600, 0); }

    /// <summary>
    /// The BattleDeck scene: the deck on the main camera, its five slots at Slot(i), the bottom strip
    /// "Content" at (40, 100) of the screen, the type tabs with their new-tower marks, the cost popup.
    /// </summary>
    static BattleDeck OpenDeck(bool help = false)
    {
        // The strip icon template is a prefab, not a scene object, with children Icon, Frame and
        // Info in that order, plus an Image and a drag component on its root.
        Load("BattleDeck");
        Transform c = TestWorld.Canvas().transform;
        GameObject icon = Host.Prefab("BottomTower");
        icon.AddComponent<Image>();
        Add<Image>("Icon", icon);
        Child("Frame", icon);
        Add<BattleDeckBottomTowerInfoBtn>("Info", icon);
        icon.AddComponent<BattleDeckDragTower>();

        // The deck component sits on a camera object tagged MainCamera.
        GameObject cam = TestWorld.Obj("Main Camera");
        cam.tag = "MainCamera";
        cam.AddComponent<Camera>();
        BattleDeck d = cam.AddComponent<BattleDeck>();
        d.bottomTowerIconPref = icon;
        d.viewContent = (RectTransform)TestWorld.Obj("Content", c).AddComponent<RectTransform>();
        // The test of the arrow buttons reads this x value and expects a 50 shift per press.
        d.viewContent.anchoredPosition = new Vector2(-600, -260);
        d.canvasCost = TestWorld.Obj("CanvasCost", c);
        d.canvasCost.SetActive(false);
        d.typeSprsSelected = Sprs("on", 4);
        d.typeSprsNonSelected = Sprs("off", 4);
        // Four type tabs. The marks start hidden here, yet on a fresh install the tests expect the
        // deck to show marks on tabs 1 to 3.
        d.tanhaoArray = new GameObject[4];
        d.btnTowerTypes = new Image[4];
        for (int i = 0; i < 4; i++)
        {
            d.tanhaoArray[i] = TestWorld.Obj("Tanhao" + i, c);
            d.tanhaoArray[i].SetActive(false);
            d.btnTowerTypes[i] = TestWorld.Image("Type" + i, c);
        }
        d.selectedTowerBtns = new Button[5];
        // Each slot has Icon as child 0, which SlotIcon reads, and Frame as child 1. Its remove
        // handler knows its index, and it sits at Slot(i).
        for (int i = 0; i < 5; i++)
        {
            Image slot = TestWorld.Image("Slot" + i, c);
            slot.transform.position = Slot(i);
            TestWorld.Image("Icon", slot.transform);
            TestWorld.Obj("Frame", slot.transform);
            slot.gameObject.AddComponent<BattleDeckRemoveTower>().selectIndex = i;
            d.selectedTowerBtns[i] = slot.gameObject.AddComponent<Button>();
        }
        // Fill runs after the hand-set fields so they are kept; the remaining public fields, such
        // as the cost text, get generated children.
        Fill(d);
        // Only the first-visit test asks for the help starter.
        if (help) TestWorld.Obj("BattleDeckHelp").AddComponent<BattleDeckHelp>();
        Host.Step(0.02f);
        return d;
    }

    /// <summary>
    /// Icons come in hierarchy order under Content, so Strip on a fresh install's first tab gives
    /// [4, 8]. StripIcon throws if the id is not shown, because LINQ First finds no match.
    /// </summary>
    static BattleDeckDragTower[] StripIcons(BattleDeck d) { return d.viewContent.GetComponentsInChildren<BattleDeckDragTower>(); }
    static List<int> Strip(BattleDeck d) { return StripIcons(d).Select(t => t.towerID).ToList(); }
    static BattleDeckDragTower StripIcon(BattleDeck d, int id) { return StripIcons(d).First(t => t.towerID == id); }

    // What a slot shows: the tower icon's sprite, or "-" when the icon is hidden; and its frame.
    static string SlotIcon(BattleDeck d, int i)
    {
        Transform icon = d.selectedTowerBtns[i].transform.GetChild(0);
        // An empty slot hides its icon object; SlotIcon then returns "-" without reading the
        // sprite.
        return icon.gameObject.activeSelf ? icon.GetComponent<Image>().sprite.name : "-";
    }

    /// <summary>
    /// The slot's own frame sprite, such as "kuang0" for an empty slot or "kuangPurple1" for slot 2
    /// holding tower 36.
    /// </summary>
    static string SlotFrame(BattleDeck d, int i) { return d.selectedTowerBtns[i].GetComponent<Image>().sprite.name; }

    static PointerEventData Ptr(Vector2 at, Vector2 delta) { return new PointerEventData(EventSystem.current) { position = at, delta = delta }; }

    /// <summary>
    /// A drag as the EventSystem delivers it; the first move is upwards unless sideways.
    /// </summary>
    static void Drag(Component handler, Vector2 from, Vector2 to, bool sideways = false)
    {
        ((IBeginDragHandler)handler).OnBeginDrag(Ptr(from, sideways ? new Vector2(20, 2) : new Vector2(2, 20)));
        ((IDragHandler)handler).OnDrag(Ptr(to, to - from));
        ((IEndDragHandler)handler).OnEndDrag(Ptr(to, new Vector2(0, 0)));
        // Begin, one drag to the target and end are called straight on the handler, so the drop
        // point is just the pointer position. The begin delta (2, 20) or (20, 2) is what makes a
        // drag read as upward or sideways, and a sideways drag on a strip icon is expected to
        // scroll the strip by the move. The step after the drop runs one frame.
        Host.Step(0.02f);
    }

    /// <summary>
    /// FindObjectOfType returns null when nothing is found, which the tests use to check that a
    /// screen or popup has closed.
    /// </summary>
    static T Find<T>() where T : Object { return Object.FindObjectOfType<T>(); }

    static void Escape()
    {
        Host.PressKey(KeyCode.Escape);
        Host.Step(0.02f);
    }

    /// <summary>
    /// The Store scene: the store, the chest canvas (hidden, spine and five cards), the store help (hidden)
    /// with its StoreHelp starter, and the currency panel.
    /// </summary>
    static Store OpenStore(out CanvasBaoXiang box)
    {
        // The chest canvas starts inactive, and the tests expect a chest purchase to activate it.
        // Each card is hidden and has an Icon child at index 0, which Cards reads.
        Load("Store");
        GameObject bx = TestWorld.Obj("CanvasBaoXiang");
        bx.SetActive(false);
        bx.AddComponent<Animator>();
        box = bx.AddComponent<CanvasBaoXiang>();
        box.spine = Add<SkeletonGraphic>("Spine", bx);
        box.spine.gameObject.SetActive(false);
        for (int i = 0; i < 5; i++)
        {
            box.imgs[i] = Add<Image>("Card" + i, bx);
            Add<Image>("Icon", box.imgs[i].gameObject);
            box.imgs[i].gameObject.SetActive(false);
        }
        // Fill runs after the cards are set, so it keeps them.
        Fill(box);
        Store st = TestWorld.Obj("Store").AddComponent<Store>();
        // The store and the store help share one chest canvas. The help also shares the store's
        // free-draw item, so a draw through the help is expected to hide the store's item too.
        st.canvasBaoXiang = bx;
        Fill(st);
        GameObject help = TestWorld.Obj("CanvasStoreHelp1");
        help.SetActive(false);
        CanvasStoreHelp1 h = help.AddComponent<CanvasStoreHelp1>();
        h.canvasBaoXiang = bx;
        h.itemFreeLuckDraw = st.itemFreeLuckDraw;
        // The tests expect this starter to show the help canvas only once, after the unlocked
        // level reaches 2.
        TestWorld.Obj("StoreHelp").AddComponent<StoreHelp>().canvasStoreHelp1 = help;
        // Its gems text is checked after a billing answer credits gems.
        Fill(TestWorld.Obj("PanelCurrency").AddComponent<PanelCurrency>());
        Host.Step(0.02f);
        return st;
    }

    static List<string> Cards(CanvasBaoXiang box)
    {
        // Active cards only, each as "icon/frame", for example "icon18/kuangBlue".
        return box.imgs.Where(i => i.gameObject.activeSelf).Select(i => i.transform.GetChild(0).GetComponent<Image>().sprite.name + "/" + i.sprite.name).ToList();
    }

    static CanvasTowerInfo OpenedCard()
    {
        // Steps one frame first, so a card opened by the press can be found. It returns null when
        // the press opened nothing, such as an empty slot.
        Host.Step(0.02f);
        return Find<CanvasTowerInfo>();
    }

    /// <summary>
    /// Child 2 is the Num text added in Begin; a hidden button reads "-".
    /// </summary>
    static string ButtonText(Button b) { return b.gameObject.activeSelf ? b.transform.GetChild(2).GetComponent<Text>().text : "-"; }

    static AfterWin OpenAfterWin()
    {
        Load("AfterWin");
        GameObject go = TestWorld.Obj("CanvasKaPai");
        go.AddComponent<Animator>();
        AfterWin w = go.AddComponent<AfterWin>();
        // Eight glows placed 120 apart from x 100 to x 940, each holding one "Card" image. The
        // card images go into cards, and a card gains a child only when a tower icon is shown on
        // it.
        w.cards = Enumerable.Range(0, 8).Select(i =>
        {
            Image glow = TestWorld.Image("Glow" + i, go.transform);
            glow.transform.position = new Vector3(100 + 120 * i, 300, 0);
            return TestWorld.Image("Card", glow.transform);
        }).ToArray();
        // Five backgrounds, bg0 to bg4, indexed in the tests by (int)TowerQuality.
        w.cardSpriteBg = Sprs("bg", 5);
        Fill(w);
        Host.Step(0.02f);
        return w;
    }

    /// <summary>
    /// Index id - 1 holds tower id's count, so comparing two snapshots shows which ids a draw
    /// added.
    /// </summary>
    static int[] Counts() { return Enumerable.Range(1, 40).Select(id => Global.Instance().GetTowerLeftNum(id)).ToArray(); }
    #endregion

    // A new player's first deck: the help's tower, a tab, a tower in and one out, back to the map.
    [Fact]
    public void BattleDeck_FirstVisitHelpThenDragInAndOutAndBackToMap()
    {
        // A fresh install shows towers 4 and 8 on the first tab, marks on tabs 1 to 3, and a cost
        // of 0 out of 18.
        Begin();
        BattleDeck d = OpenDeck(help: true);
        Assert.Equal(new[] { 4, 8 }, Strip(d));
        Assert.Equal(new[] { false, true, true, true }, d.tanhaoArray.Select(t => t.activeSelf));
        Assert.Equal("0/18", d.cost.text);

        BattleDeckDragTowerHelpNew helpTower = Find<BattleDeckDragTowerHelpNew>();
        // Dropping the help tower on slot 0 adds it and closes the first help canvas; the second
        // help then opens tab 1 itself.
        Drag(helpTower, helpTower.transform.position, Slot(0));
        Assert.Equal(new[] { 4 }, Deck());
        Assert.Null(Find<CanvasBattleDeckHelpNew1>());
        Find<CanvasBattleDeckHelpNew2>().BtnTypePressed(1);
        Host.Step(0.02f);
        Assert.Null(Find<CanvasBattleDeckHelpNew2>());
        Assert.Equal(new[] { 1, 5 }, Strip(d));
        Assert.Equal("on1", d.btnTowerTypes[1].sprite.name);

        Drag(StripIcon(d, 5), StripIcon(d, 5).transform.position, Slot(1));
        Assert.Equal(new[] { 4, 5 }, Deck());
        Assert.Equal(new[] { "icon4", "icon5", "-" }, new[] { SlotIcon(d, 0), SlotIcon(d, 1), SlotIcon(d, 2) });
        Assert.Equal("4/18", d.cost.text);

        // Tower 4 is dragged off slot 0 to (640, 300), away from all slots. Tower 5 is expected to
        // move up to slot 0, leaving slot 1 empty with frame kuang0.
        Drag(d.selectedTowerBtns[0].GetComponent<BattleDeckRemoveTower>(), Slot(0), new Vector2(640, 300));
        Assert.Equal(new[] { 5 }, Deck());
        Assert.Equal(new[] { "icon5", "-" }, new[] { SlotIcon(d, 0), SlotIcon(d, 1) });
        Assert.Equal("kuang0", SlotFrame(d, 1));

        d.BtnBackPress();
        Host.Step(0.02f);
        Assert.Equal("MapRoom", Scene());
        // Reopened with the help starter, the first help is expected not to show again.
        OpenDeck(help: true);
        Assert.Null(Find<CanvasBattleDeckHelpNew1>());
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void BattleDeck_TabsListOwnedTowersByType_MarksClearWhenATabIsOpened_NoSwitchMidDrag()
    {
        Begin();
        // A copy of tower 9 makes it newly owned. IsTowerUnlockTipShow is expected to be true for
        // tower 8 on the tab shown first, and to turn true for 9 only once tab 1 is opened.
        Global.Instance().SetTowerLeftNum(9, 1);
        BattleDeck d = OpenDeck();
        Assert.True(Global.Instance().IsTowerUnlockTipShow(8));
        Assert.False(Global.Instance().IsTowerUnlockTipShow(9));

        d.BtnTowerTypePress(1);
        Host.Step(0.02f);
        Assert.Equal(new[] { 1, 5, 9 }, Strip(d));
        Assert.Equal(new[] { "kuangGray2", "kuangGray2", "kuangGreen2" }, StripIcons(d).Select(i => i.GetComponent<Image>().sprite.name));
        Assert.Equal(new[] { "off0", "on1", "off2", "off3" }, d.btnTowerTypes.Select(b => b.sprite.name));
        Assert.False(d.tanhaoArray[1].activeSelf);
        Assert.True(Global.Instance().IsTowerUnlockTipShow(9));

        // A tab press while a tower is carried is ignored; a drop off the slots adds nothing.
        BattleDeckDragTower carried = StripIcon(d, 9);
        ((IBeginDragHandler)carried).OnBeginDrag(Ptr(carried.transform.position, new Vector2(0, 20)));
        // The tab press comes between begin and end of the carried tower's drag and is expected to
        // be ignored. The drop at (640, 300) lands on no slot, so the deck stays empty.
        d.BtnTowerTypePress(2);
        ((IEndDragHandler)carried).OnEndDrag(Ptr(new Vector2(640, 300), new Vector2(0, 0)));
        Host.Step(0.02f);
        Assert.Equal(new[] { 1, 5, 9 }, Strip(d));
        Assert.Empty(Deck());
        // Pressed again with nothing carried, the tab switches to tab 2.
        d.BtnTowerTypePress(2);
        Host.Step(0.02f);
        Assert.Equal(new[] { 2, 6 }, Strip(d));

        d = OpenDeck();
        // Tabs 1 and 2 were opened, so only tab 3 keeps its mark after reopening; tab 0 had none.
        Assert.Equal(new[] { false, false, false, true }, d.tanhaoArray.Select(t => t.activeSelf));
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void BattleDeck_DropAddsOnlyWithinFiveTowersAndTheHerosCost_ElseTakesItOutAndShowsTheCostPanel()
    {
        Begin();
        // Towers 33 and 37 are already in the deck. Adding 36 makes the cost 18/18, so the three
        // fill a level-1 hero's limit.
        foreach (int id in new[] { 33, 36, 37 }) Global.Instance().SetTowerLeftNum(id, 1);
        Global.Instance().AddSelectedTower(33);
        Global.Instance().AddSelectedTower(37);
        BattleDeck d = OpenDeck();
        Drag(StripIcon(d, 36), StripIcon(d, 36).transform.position, Slot(2));
        Assert.Equal(new[] { 33, 37, 36 }, Deck());
        Assert.Equal("kuangPurple1", SlotFrame(d, 2));
        Assert.Equal("18/18", d.cost.text);

        // Tower 4 would go over 18, so it is expected to stay out, with slot 3 empty and the cost
        // panel shown.
        Drag(StripIcon(d, 4), StripIcon(d, 4).transform.position, Slot(3));
        Assert.Equal(new[] { 33, 37, 36 }, Deck());
        Assert.True(d.canvasCost.activeSelf);
        Assert.Equal("-", SlotIcon(d, 3));
        d.BtnCanvasCostOkPress();
        Assert.False(d.canvasCost.activeSelf);

        // A stronger hero carries more cost; a sixth tower is never taken.
        PlayerControl.PlayerLevel = 25;
        Drag(StripIcon(d, 4), StripIcon(d, 4).transform.position, Slot(3));
        Drag(StripIcon(d, 8), StripIcon(d, 8).transform.position, Slot(4));
        Assert.Equal(new[] { 33, 37, 36, 4, 8 }, Deck());
        d.BtnTowerTypePress(1);
        Host.Step(0.02f);
        Drag(StripIcon(d, 1), StripIcon(d, 1).transform.position, Slot(4));
        Assert.Equal(new[] { 33, 37, 36, 4, 8 }, Deck());
        Assert.False(d.canvasCost.activeSelf);
        Assert.Equal("22/90", d.cost.text);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void BattleDeck_DragOutRemovesAtItsIndex_ArrowsAndSidewaysDragsPage_BackKeyClosesPopupThenLeaves()
    {
        Begin();
        foreach (int id in new[] { 4, 8, 1 }) Global.Instance().AddSelectedTower(id);
        // This flag is expected to survive the leave to the map.
        Global.Instance().BattleDeckComeFromReadyFight = true;
        BattleDeck d = OpenDeck();
        // Removing index 1 from [4, 8, 1] shifts tower 1 into slot 1 and empties slot 2.
        Drag(d.selectedTowerBtns[1].GetComponent<BattleDeckRemoveTower>(), Slot(1), new Vector2(640, 300));
        Assert.Equal(new[] { 4, 1 }, Deck());
        Assert.Equal(new[] { "icon4", "icon1", "-" }, new[] { SlotIcon(d, 0), SlotIcon(d, 1), SlotIcon(d, 2) });
        // A 20-pixel move ends on slot 0 itself, and slot 3 is empty, so neither drag changes the
        // deck.
        Drag(d.selectedTowerBtns[0].GetComponent<BattleDeckRemoveTower>(), Slot(0), Slot(0) + new Vector3(20, 0, 0));
        Drag(d.selectedTowerBtns[3].GetComponent<BattleDeckRemoveTower>(), Slot(3), new Vector2(640, 300));
        Assert.Equal(new[] { 4, 1 }, Deck());
        Assert.Equal("icon4", SlotIcon(d, 0));

        float x = d.viewContent.anchoredPosition.x;
        // true moves the strip 50 left and false moves it back, so the sideways drag's 40 is
        // measured from the starting x.
        d.BtnArrowPress(true);
        Assert.Equal(x - 50, d.viewContent.anchoredPosition.x);
        d.BtnArrowPress(false);
        Drag(StripIcon(d, 8), StripIcon(d, 8).transform.position, StripIcon(d, 8).transform.position + new Vector3(40, 0, 0), sideways: true);
        Assert.Equal(x + 40, d.viewContent.anchoredPosition.x);
        Assert.Equal(new[] { 4, 1 }, Deck());
        // No object of that name is left over after the sideways drag.
        Assert.Null(GameObject.Find("BottomTower(Clone)(Clone)"));

        // The first Escape only closes the cost panel; the second leaves for the map.
        d.NotEnoughCost();
        Escape();
        Assert.False(d.canvasCost.activeSelf);
        Assert.Equal("BattleDeck", Scene());
        Escape();
        Assert.Equal("MapRoom", Scene());
        Assert.True(Global.Instance().BattleDeckComeFromReadyFight);
        Assert.Empty(Host.Errors);
    }

    // A tower card opened from the deck's strip: scrap it for dust, then craft it back.
    [Fact]
    public void TowerCard_DecomposePaysDustAndComposeBuysTheTowerBack_DeckStripFollows()
    {
        // Dust starts at 15. Tower 4's card shows cost 2 and "+10" on decompose, with compose
        // hidden while a copy is owned.
        Begin();
        Global.Instance().Dusts = 15;
        BattleDeck d = OpenDeck();
        StripIcon(d, 4).GetComponentsInChildren<BattleDeckBottomTowerInfoBtn>()[0].BtnTowerInfoPress();
        CanvasTowerInfo card = OpenedCard();
        Assert.Equal(new[] { "2", "+10", "-" }, new[] { card.towerCost.text, ButtonText(card.decompose), ButtonText(card.compose) });
        Assert.Equal("icon4", card.towerIcon.sprite.name);
        card.BtnDecompose();
        Host.Step(0.1f);
        card.BtnDecompose();    // pressed again while the card closes: the last copy is gone already
        Host.Run(0.4f);
        Assert.Null(Find<CanvasTowerInfo>());
        // One scrap pays 10, giving 25 and not 35, and the tower with no copies left drops out of
        // the strip.
        Assert.Equal(25, Global.Instance().Dusts);
        Assert.Equal(0, Global.Instance().GetTowerLeftNum(4));
        Assert.Equal(new[] { 8 }, Strip(d));

        d.BtnBottomTowerInfoPress(4);
        card = OpenedCard();
        // With no copy owned, decompose is hidden and compose costs 20, so crafting leaves 25 - 20
        // = 5 and puts tower 4 back in the strip.
        Assert.Equal(new[] { "-", "-20" }, new[] { ButtonText(card.decompose), ButtonText(card.compose) });
        card.BtnCompose();
        Host.Run(0.4f);
        Assert.Equal(5, Global.Instance().Dusts);
        Assert.Equal(1, Global.Instance().GetTowerLeftNum(4));
        Assert.Equal(new[] { 4, 8 }, Strip(d));
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void TowerCard_ShortOfDustPopsUp_ExactDustSuffices_ScrappingTheLastCopyLeavesTheDeck_BackKeyClosesCardFirst()
    {
        Begin();
        // Dust starts at 10, and tower 4 is in slot 0 while slot 1 is empty, so only slot 0 opens
        // a card.
        Global.Instance().Dusts = 10;
        Global.Instance().AddSelectedTower(4);
        BattleDeck d = OpenDeck();
        d.BtnTowerInfoPress(1);
        Assert.Null(OpenedCard());
        d.BtnTowerInfoPress(0);
        Assert.NotNull(OpenedCard());
        // Escape closes the open card first and keeps the deck scene.
        Escape();
        Host.Run(0.4f);
        Assert.Null(Find<CanvasTowerInfo>());
        Assert.Equal("BattleDeck", Scene());

        d.BtnBottomTowerInfoPress(12);
        CanvasTowerInfo card = OpenedCard();
        // Tower 12 costs 20 with only 10 dust, so a popup appears and nothing changes.
        card.BtnCompose();
        Host.Step(0.02f);
        Assert.Equal("You do not have enough dust!", Find<CommonPopup>().content.text);
        Assert.Equal(10, Global.Instance().Dusts);
        Assert.Equal(0, Global.Instance().GetTowerLeftNum(12));
        Find<CommonPopup>().BtnOkPress();
        card.BtnClose();
        Host.Run(0.4f);

        d.BtnTowerInfoPress(0);
        // Scrapping tower 4's last copy removes it from the deck and raises the dust to 20,
        // exactly the 20 that crafting tower 12 then spends, leaving 0.
        OpenedCard().BtnDecompose();
        Host.Run(0.4f);
        Assert.Empty(Deck());
        Assert.Equal("-", SlotIcon(d, 0));
        d.BtnBottomTowerInfoPress(12);
        OpenedCard().BtnCompose();
        Host.Run(0.4f);
        Assert.Equal(0, Global.Instance().Dusts);
        Assert.Equal(1, Global.Instance().GetTowerLeftNum(12));
        Assert.Empty(Host.Errors);
    }

    // The free draw, then a rare chest paid with gems the billing answer brought.
    [Fact]
    public void Store_FreeDrawOnceThenRareChestForGems_CardsAddTowers_ThenSagaChest()
    {
        Begin();
        Store st = OpenStore(out CanvasBaoXiang box);
        // The free draw is offered, and the uncommon and rare chests are priced 299 and 599 gems.
        Assert.True(st.itemFreeLuckDraw.activeSelf);
        Assert.Equal(new[] { "x299", "x599" }, new[] { st.textUncommon.text, st.textRare.text });

        int[] before = Counts();
        // The item hides and the free draw is used up at once. After 1.2 seconds three cards show,
        // each adding a copy of a tower with an id from 9 to 32.
        st.BtnFreeLuckDraw();
        Assert.False(st.itemFreeLuckDraw.activeSelf);
        Assert.False(Global.Instance().CanFreeLuckDraw());
        Host.Run(1.2f);
        Assert.Equal(3, Cards(box).Count);
        Assert.Equal(3, Owned() - 8);
        Assert.All(Enumerable.Range(1, 40).Where(id => Counts()[id - 1] > before[id - 1]), id => Assert.InRange(id, 9, 32));
        // A tap during the reveal keeps the chest open; after 2 more seconds a tap closes it.
        box.OnPointerDown(Ptr(new Vector2(640, 360), new Vector2(0, 0)));
        Assert.True(box.gameObject.activeSelf);
        Host.Run(2f);
        box.OnPointerDown(Ptr(new Vector2(640, 360), new Vector2(0, 0)));
        Assert.False(box.gameObject.activeSelf);

        // The billing answer for this pack credits 599, exactly the rare chest's price, so buying
        // it leaves 0 gems and adds five towers: 8 + 3 + 5 = 16.
        SDKInterface.Instance().PurchaseOk("product_gem599");
        Host.Step(0.02f);
        Assert.Equal("599", Find<PanelCurrency>().gems.text);
        st.BtnRareChest();
        Host.Run(1.2f);
        Assert.Equal(0, Global.Instance().Gems);
        Assert.Equal(5, Cards(box).Count);
        Assert.Equal(8 + 3 + 5, Owned());

        st.BtnSagaChest();
        Host.Step(0.02f);
        Assert.Equal("SagaChest", Scene());
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void Store_ChestsTakeGemsOnlyWhenCovered_GemPacksCreditNothingUntilBillingAnswers()
    {
        Begin();
        Store st = OpenStore(out CanvasBaoXiang box);
        // 299 gems pay for one uncommon chest, which opens at once and adds three towers.
        SDKInterface.Instance().PurchaseOk("product_gem299");
        st.BtnUncommonChest();
        Assert.Equal(0, Global.Instance().Gems);
        Assert.True(box.gameObject.activeSelf);
        Host.Run(1.2f);
        Assert.Equal(3, Owned() - 8);

        // With 0 gems both chests are refused, each with its own popup, and nothing is added.
        st.BtnUncommonChest();
        st.BtnRareChest();
        Host.Step(0.02f);
        Assert.Equal(new[] { "You do not have enough gems!", "You do not have enough gems!" }, Host.AllComponents<CommonPopup>().Select(p => p.content.text));
        Assert.Equal(3, Owned() - 8);
        foreach (CommonPopup p in Host.AllComponents<CommonPopup>()) p.BtnOkPress();
        Host.Step(0.02f);
        Assert.Null(Find<CommonPopup>());

        // OK leaves the player on the store's own gem packs; they and the gem panel's packs only ask
        // the platform, which answers unpaid here.
        StoreGems gems = ((GameObject)Object.Instantiate(Resources.Load("Prefabs/CanvasStoreGems"))).GetComponent<StoreGems>();
        // None of the six pack buttons on either screen adds gems, because the platform answers
        // unpaid here.
        for (int i = 0; i < 6; i++)
        {
            st.BtnDiamonds(i);
            gems.BtnDiamonds(i);
        }
        Host.Step(0.02f);
        Assert.Equal(0, Global.Instance().Gems);
        Escape();
        Assert.Null(Find<StoreGems>());

        int total = 0;
        // The running totals are 99, 398, 997, 2396, 5595 and 12594, and an unknown product adds
        // 0.
        foreach (var pack in new[] { ("product_gem199", 99), ("product_gem299", 299), ("product_gem599", 599), ("product_gem1399", 1399), ("product_gem3199", 3199), ("product_gem6999", 6999), ("other", 0) })
        {
            SDKInterface.Instance().PurchaseOk(pack.Item1);
            Assert.Equal(total += pack.Item2, Global.Instance().Gems);
        }
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void StoreHelp_AfterLevelTwoOnce_EndsInTheThreeFixedCards()
    {
        Begin();
        // At the default unlocked level the store help is not shown.
        OpenStore(out _);
        Assert.Null(Find<CanvasStoreHelp1>());
        Global.Instance().UnlockLevelNum = 2;
        Store st = OpenStore(out CanvasBaoXiang box);
        // The help's draw always gives towers 18, 34 and 29 with blue, purple and orange frames,
        // and uses up the free draw.
        Find<CanvasStoreHelp1>().BtnChouJiang();
        Host.Run(1.2f);
        Assert.Null(Find<CanvasStoreHelp1>());
        Assert.False(st.itemFreeLuckDraw.activeSelf);
        Assert.False(Global.Instance().CanFreeLuckDraw());
        Assert.Equal(new[] { "icon18/kuangBlue", "icon34/kuangPurple", "icon29/kuangOrange" }, Cards(box));
        Assert.Equal(8 + 3, Owned());
        Assert.Equal(new[] { 1, 1, 1 }, new[] { 18, 34, 29 }.Select(Global.Instance().GetTowerLeftNum));

        // The help is shown only once.
        st = OpenStore(out _);
        Assert.Null(Find<CanvasStoreHelp1>());
        Assert.False(st.itemFreeLuckDraw.activeSelf);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void SagaChest_ShowsCountsOrNotOwned_RefreshesAfterTheCardCloses_BackToStore()
    {
        Begin();
        Global.Instance().Dusts = 20;
        Load("SagaChest");
        // Each tower object holds Panel, then Count, and shown reads that text with its font size.
        for (int id = 1; id <= 40; id++) TestWorld.Text("Count", TestWorld.Obj("Panel", TestWorld.Obj("tower" + id).transform).transform);
        SagaChest saga = TestWorld.Obj("SagaChest").AddComponent<SagaChest>();
        Host.Step(0.02f);
        System.Func<int, string> shown = id => { Text t = GameObject.Find("tower" + id).transform.GetChild(0).GetChild(0).GetComponent<Text>(); return t.text + "@" + t.fontSize; };
        // An owned tower shows its count at size 36; an unowned one shows "Not Owned" at size 22.
        Assert.Equal(new[] { "x1@36", "Not Owned@22" }, new[] { shown(1), shown(9) });

        saga.BtnTowerPress(9);
        // With 20 dust, crafting tower 9 updates its entry to x1 before any further frame is
        // stepped.
        OpenedCard().BtnCompose();
        Assert.Equal("x1@36", shown(9));
        saga.BtnBack();
        Host.Step(0.02f);
        Assert.Equal("Store", Scene());
        Assert.Empty(Host.Errors);
    }

    static HeroRoom OpenHeroRoom()
    {
        Load("KingRoom");
        // The king panel reads the same saved level and experience as the room.
        HeroRoom h = Fill(TestWorld.Obj("HeroRoom").AddComponent<HeroRoom>());
        Fill(TestWorld.Obj("PanelKing").AddComponent<PanelKing>());
        Host.Step(0.02f);
        return h;
    }

    // A level-10 hero trains one skill to its cap, then resets.
    [Fact]
    public void HeroRoom_PointsFromTheLevel_SelectShowsDescription_TrainToThree_ResetGivesPointsBack()
    {
        Begin();
        // Level 10 with 270 experience is expected to draw both experience bars 75 wide.
        PlayerPrefs.SetInt("PlayerLevel", 10);
        PlayerPrefs.SetInt("PlayerCurrExp", 270);
        HeroRoom h = OpenHeroRoom();
        PanelKing king = Find<PanelKing>();
        Assert.Equal(new[] { "10", "10" }, new[] { h.levelNum.text, king.kingLevel.text });
        Assert.Equal(75f, h.expImage.rectTransform.sizeDelta.x, 2);
        Assert.Equal(75f, king.kingExp.rectTransform.sizeDelta.x, 2);
        int points = int.Parse(h.skillpoints.text);

        h.BtnSelectSkill(2);
        Assert.Equal(new[] { false, false, true, false, false }, h.skillSelectKuang.Select(k => k.gameObject.activeSelf));
        Assert.Equal("Active skill: Furor", h.skillDesc.text);
        Assert.Equal("skillIcons2", h.currSkill.sprite.name);
        // Levels 1, 2 and 3 cost 1, 2 and 3 points, so three trainings spend 6. The fourth press
        // is refused at the cap, and the train button turns gray and stops taking raycasts.
        for (int i = 0; i < 4; i++) h.BtnTrain();
        Assert.Equal(3, PlayerControl.GetHeroSkillLevel(2));
        Assert.Equal((points - 6).ToString(), h.skillpoints.text);
        Assert.Contains("4 seconds", h.skillDesc.text);
        Assert.All(h.skillLevelImg2, img => Assert.True(img.gameObject.activeSelf));
        Assert.Equal(h.grayM, h.btnTrain.material);
        Assert.False(h.btnTrain.raycastTarget);

        h.BtnReset();
        // Reset gives back all points. The asserted totals fit the level plus one per five levels:
        // level 10 gives 12, level 1 gives 1, and at level 5 the 6 points minus the 1 already
        // spent on skill 0 leave 5.
        Assert.Equal("12", h.skillpoints.text);
        Assert.Equal("None", h.armor.text);
        Assert.Equal("Active skill: Furor", h.skillDesc.text);
        Assert.All(h.skillLevelImg2, img => Assert.False(img.gameObject.activeSelf));
        h.BtnBack();
        Host.Step(0.02f);
        Assert.Equal("MapRoom", Scene());
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void HeroRoom_TrainNeedsTheNextLevelInPoints_BonusPointEveryFiveLevels_LevelsAreSaved()
    {
        Begin();
        HeroRoom h = OpenHeroRoom();
        h.BtnReset();
        Assert.Equal("1", h.skillpoints.text);
        Assert.Equal("1", h.textSkillNeedPoint[0].text);
        // Training from 1 point to skill level 1 leaves 0, and the next level needs 2. The second
        // press is refused, and level 1 is saved under SkillLevel0.
        h.BtnTrain();
        Assert.Equal(new[] { "0", "2" }, new[] { h.skillpoints.text, h.textSkillNeedPoint[0].text });
        Assert.True(h.skillLevelImg0[0].gameObject.activeSelf);
        Assert.Equal(h.grayM, h.btnTrain.material);
        h.BtnTrain();
        Assert.Equal(1, PlayerControl.GetHeroSkillLevel(0));
        Assert.Equal(1, PlayerPrefs.GetInt("SkillLevel0", 0));

        PlayerControl.PlayerLevel = 5;
        h = OpenHeroRoom();
        Assert.Equal("5", h.skillpoints.text);
        h.BtnSelectSkill(4);
        Assert.Equal("Passive: Armor", h.skillDesc.text);
        // A null material means the button is not grayed, and training skill 4 sets the armor text
        // to Low.
        Assert.Null(h.btnTrain.material);
        h.BtnTrain();
        Assert.Equal("Low", h.armor.text);
        Assert.Empty(Host.Errors);
    }

    // Cards after a first two-star win: one press, one tower, the best card is blue, back to the map.
    [Fact]
    public void AfterWin_CardPressAddsOneTower_BestCardFollowsTheStars_BackToMap()
    {
        Begin();
        // Level 2 is the newest unlocked level, now won with two stars.
        Global.Instance().UnlockLevelNum = 3;
        Global.Instance().CurrLevelNumber = 2;
        Global.Instance().SetLevelStar(2, 2);
        AfterWin w = OpenAfterWin();
        Assert.Equal("lottery", bgm.GetComponent<AudioSource>().clip.name);
        // A press before AniFinished adds no tower.
        w.CardPress(5);
        Host.Run(2.5f);
        Assert.Equal(8, Owned());

        w.AniFinished();
        int[] before = Counts();
        // After AniFinished only the first of two presses counts, adding one tower whose icon
        // shows on card 5.
        w.CardPress(5);
        w.CardPress(6);
        Host.Run(2.5f);
        int[] gained = Enumerable.Range(1, 40).Where(id => Counts()[id - 1] > before[id - 1]).ToArray();
        Assert.Equal(9, Owned());
        Assert.Equal("icon" + gained[0], w.cards[5].transform.GetChild(0).GetComponent<Image>().sprite.name);
        // Exactly one card has the blue background, and only card 5 and that card show icons;
        // Distinct covers the case where they are the same card.
        Image best = Assert.Single(w.cards, c => c.sprite == w.cardSpriteBg[(int)TowerQuality.Blue]);
        Assert.Equal(new[] { 5, System.Array.IndexOf(w.cards, best) }.Distinct().OrderBy(i => i), Enumerable.Range(0, 8).Where(i => w.cards[i].transform.childCount > 0));
        // The best-card mark sits 10 to the right of the best card.
        Assert.Equal(best.transform.position.x + 10, w.bestSybol.transform.position.x, 2);

        w.BtnBack();
        Host.Step(0.02f);
        Assert.Equal("MapRoom", Scene());
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void AfterWin_OneStarGivesGreenThreeOrange_AClickSkipsTheDeal_LeavingUnrewardedAsksFirst()
    {
        // A replay of level 2: its stars count, not those of the newest level 4.
        foreach ((int stars, TowerQuality best) in new[] { (1, TowerQuality.Green), (3, TowerQuality.Orange) })
        {
            Begin();
            Global.Instance().UnlockLevelNum = 5;
            // The newest level 4 gets the opposite star count, 3 for 1 and 1 for 3, so a wrong
            // lookup would give the wrong best quality.
            Global.Instance().SetLevelStar(4, 4 - stars);
            Global.Instance().CurrLevelNumber = 2;
            Global.Instance().SetLevelStar(2, stars);
            AfterWin w = OpenAfterWin();
            w.AniFinished();
            w.CardPress(0);
            Host.Run(2.5f);
            Assert.Single(w.cards, c => c.sprite == w.cardSpriteBg[(int)best]);
        }

        Begin();
        AfterWin win = OpenAfterWin();
        // A mouse click during the deal is expected to jump the animator to the "Canvas_kapai"
        // state at 5.6 seconds.
        Host.SetMouse(new Vector3(640, 360, 0), true, false);
        Host.Step(0.02f);
        Animator ani = win.GetComponent<Animator>();
        Assert.Equal(("Canvas_kapai", 5.6f), (ani.state, ani.stateTime));
        win.BtnBack();
        Host.Step(0.02f);
        CommonPopup popup = Find<CommonPopup>();
        // Leaving without taking a card asks first. Cancel stays in AfterWin, and OK goes to the
        // map.
        Assert.Equal("Are you sure to give up your reward ?", popup.content.text);
        popup.BtnCancelPress();
        Host.Step(0.02f);
        Assert.Equal("AfterWin", Scene());
        win.BtnBack();
        Host.Step(0.02f);
        Find<CommonPopup>().BtnOkPress();
        Host.Step(0.02f);
        Assert.Equal("MapRoom", Scene());
        Assert.Empty(Host.Errors);
    }
}
