// The host's part: each scene as its Unity scene file would hold it (objects, components and
// inspector values), and the prefabs.
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public static class Scenes
{
    /// <summary>
    /// Both colours are parsed once and reused by ItemPrefab for every fusion item.
    /// </summary>
    static readonly Color Red = Hex("#ff0052"), Blue = Hex("#2c00ff");

    public static void RegisterAll()
    {
        // The monster prefab is filled in before registration, so every copy made from
        // "prefab/bugMonster" already carries the bug sprite.
        var monster = Engine.Prefab("bugMonster", typeof(SpriteRenderer));
        monster.GetComponent<SpriteRenderer>().sprite = Resources.Load<Sprite>("tablelink/bug");
        Engine.RegisterPrefab("prefab/bugMonster", monster);

        // These names are the keys LoadScene resolves; RootPlayer's back button and the host's
        // default both load "GameMenu", so that entry must keep its name.
        Engine.RegisterScene("GameMenu", GameMenu);
        Engine.RegisterScene("MainMenu", MainMenuScene);
        Engine.RegisterScene("FruitScene", () => Fusion<FruitPlayer>());
        Engine.RegisterScene("TrafficScene", TrafficScene);
        Engine.RegisterScene("WordScene", WordScene);
        Engine.RegisterScene("AssemblyScene", AssemblyScene);
        Engine.RegisterScene("LinkScene", LinkScene);
        Engine.RegisterScene("BallScene", BallScene);
        Engine.RegisterScene("JingXiScene", JingXiScene);
        // Short scenes are inline lambdas that create only a camera and the single component under
        // test.
        Engine.RegisterScene("GridScene", () => { Camera(); new GameObject("SelectableGridRenderer", typeof(SelectableGridRenderer)); });
        Engine.RegisterScene("SelectionScene", SelectionScene);
        Engine.RegisterScene("NativePluginScene", () => { Camera(); new GameObject("NativePluginTest", typeof(NativePluginTest)); });
    }

    // ---- helpers ----
    static Color Hex(string html) { ColorUtility.TryParseHtmlString(html, out var c); return c; }

    static void Camera()
    {
        // Unity's Camera.main finds the camera by its "MainCamera" tag. The z of -10 puts it in
        // front of sprites placed at z 0.
        var cam = new GameObject("Main Camera", typeof(Camera)) { tag = "MainCamera" };
        cam.transform.position = new Vector3(0, 0, -10);
    }

    static Transform Canvas()
    {
        // A single 1920x1080 canvas per scene. RootPlayer.CreateUi attaches runtime UI to the
        // first Canvas it finds, so dialogs and texts land here.
        var canvas = new GameObject("Canvas", typeof(RectTransform), typeof(Canvas));
        canvas.GetComponent<RectTransform>().sizeDelta = new Vector2(1920, 1080);
        return canvas.transform;
    }

    static GameObject Child(Transform parent, string name, params Type[] types)
    {
        var go = new GameObject(name, types);
        // Passing false keeps the child's local values, so positions set afterwards are relative
        // to the parent.
        go.transform.SetParent(parent, false);
        return go;
    }

    /// <summary>
    /// Without a parent the object is a scene root, and its local position is then its world
    /// position.
    /// </summary>
    static GameObject SpriteObject(string name, string sprite, Vector3 position, Transform parent = null)
    {
        // A null sprite path leaves the renderer empty, as the link cell's bkg child needs.
        var go = parent == null ? new GameObject(name, typeof(SpriteRenderer)) : Child(parent, name, typeof(SpriteRenderer));
        if (sprite != null) go.GetComponent<SpriteRenderer>().sprite = Resources.Load<Sprite>(sprite);
        go.transform.localPosition = position;
        return go;
    }

    static Button UiButton(Transform parent, string name, Vector2 position, Vector2 size)
    {
        var go = Child(parent, name, typeof(RectTransform), typeof(Image), typeof(Button));
        var rt = go.GetComponent<RectTransform>();
        // anchoredPosition and sizeDelta are set after parenting, so they are measured against the
        // parent's anchors.
        rt.anchoredPosition = position;
        rt.sizeDelta = size;
        return go.GetComponent<Button>();
    }

    /// <summary>The two-layer item of the fusion games: a red top layer over a blue bottom layer.</summary>
    static GameObject ItemPrefab()
    {
        // The prefab holds two child renderers. RongHeItem moves only topLayer, so the red layer
        // drifts over the blue one.
        var item = Engine.Prefab("item", typeof(RongHeItem));
        var rh = item.GetComponent<RongHeItem>();
        rh.topLayer = Child(item.transform, "top", typeof(SpriteRenderer)).GetComponent<SpriteRenderer>();
        rh.bottomLayer = Child(item.transform, "bottom", typeof(SpriteRenderer)).GetComponent<SpriteRenderer>();
        rh.topLayer.color = Red;
        rh.bottomLayer.color = Blue;
        return item;
    }

    /// <summary>
    /// Only GameMenu calls this. Through KeptSingleton the audio, data and cursor managers stay
    /// alive across later scene loads. A scene loaded first without GameMenu has no DataManager,
    /// and RootPlayer then skips saving play time. Reloading GameMenu makes duplicates, which
    /// destroy themselves in Awake.
    /// </summary>
    static void Singletons()
    {
        new GameObject("NetWorkManager", typeof(NetWorkManager));
        new GameObject("AudioManager", typeof(AudioManager));
        new GameObject("DataManager", typeof(DataManager));
        new GameObject("CursorIdleManager", typeof(CursorIdleManager));
    }

    // ---- menus ----
    static void GameMenu()
    {
        Camera();
        var canvas = Canvas();
        Singletons();
        var tabs = new Button[3];
        for (int i = 0; i < tabs.Length; i++)
        {
            // The tabs sit 400 apart and grow 20 wider each: tab0 is at x -400 and 300 wide, tab1
            // at 0 and 320 wide, tab2 at 400 and 340 wide.
            tabs[i] = UiButton(canvas, "tab" + i, new Vector2(-400 + 400 * i, 460), new Vector2(300 + 20 * i, 80));
            Child(tabs[i].transform, "Text", typeof(RectTransform), typeof(TextMeshProUGUI));
        }
        var indicator = Child(canvas, "indicator", typeof(RectTransform), typeof(Image)).GetComponent<RectTransform>();
        // The indicator starts under tab0, at the same x and width, just below the tab row.
        indicator.anchoredPosition = new Vector2(-400, 410);
        indicator.sizeDelta = new Vector2(300, 8);
        var scroll = Child(canvas, "ScrollView", typeof(RectTransform), typeof(ScrollRect)).GetComponent<ScrollRect>();
        // viewport and content are created in this chain because ScrollRect needs both references.
        scroll.viewport = Child(scroll.transform, "Viewport", typeof(RectTransform)).GetComponent<RectTransform>();
        scroll.viewport.sizeDelta = new Vector2(1920, 800);
        scroll.content = Child(scroll.viewport, "Content", typeof(RectTransform)).GetComponent<RectTransform>();

        // The icon's child image carries the "icon" tag, so it can be found by tag rather than by
        // name.
        var icon = Engine.Prefab("GameIcon", typeof(RectTransform), typeof(Image), typeof(Button));
        Child(icon.transform, "Image", typeof(RectTransform), typeof(Image)).tag = "icon";
        // These are nested prefabs: each page prefab points at the icon prefab, and the menu
        // manager points at the page prefab.
        var page = Engine.Prefab("Page", typeof(RectTransform), typeof(Image), typeof(MenuPanelItemManager));
        var panel = page.GetComponent<MenuPanelItemManager>();
        panel.content = page.GetComponent<RectTransform>();
        panel.itemPrefab = icon;

        var menu = new GameObject("GameMenuManager", typeof(GameMenuManager)).GetComponent<GameMenuManager>();
        menu.content = scroll.content;
        menu.scrollRect = scroll;
        menu.tabButtons = tabs;
        menu.itemPrefab = page;
        menu.indicator = indicator;
    }

    /// <summary>
    /// The order here is the order of the buttons array and the grid layout below.
    /// </summary>
    static readonly string[] MainMenuButtons =
    {
        "DragonRed", "DragonBlue", "DragonTwo", "bee", "HumanRed", "HumanBlue", "HumanTwo", "VisionRed", "VisionBlue",
        "Assembly", "Traffic", "word", "anim", "tank", "tword", "clothes", "pingpang", "setting", "quit",
    };

    static void MainMenuScene()
    {
        Camera();
        var canvas = Canvas();
        var scroll = Child(canvas, "ScrollView", typeof(RectTransform), typeof(ScrollRect)).GetComponent<ScrollRect>();
        scroll.viewport = Child(scroll.transform, "Viewport", typeof(RectTransform)).GetComponent<RectTransform>();
        scroll.content = Child(scroll.viewport, "Content", typeof(RectTransform)).GetComponent<RectTransform>();
        var buttons = new List<Button>();
        // The buttons form five columns: i % 5 picks the column and i / 5 the row. For i = 7 that
        // is column 2, row 1, so x 0 and y 150. The 19 names fill four rows.
        for (int i = 0; i < MainMenuButtons.Length; i++)
            buttons.Add(UiButton(scroll.content, MainMenuButtons[i], new Vector2(-600 + 300 * (i % 5), 300 - 150 * (i / 5)), new Vector2(260, 120)));
        // The settings dialog is a plain child of the canvas, and the menu only receives a
        // reference to it.
        var dialog = Child(canvas, "SettingDialog", typeof(RectTransform), typeof(Image));
        var close = UiButton(dialog.transform, "close", new Vector2(300, 200), new Vector2(80, 80));

        var menu = new GameObject("MainMenu", typeof(MainMenu)).GetComponent<MainMenu>();
        menu.buttons = buttons.ToArray();
        menu.scrollRect = scroll;
        menu.mSettingDialog = dialog;
        // The close listener is added after the MainMenu component exists, because it calls that
        // component's method.
        close.onClick.AddListener(menu.hideSettting);
    }

    // ---- fusion games ----
    static T Fusion<T>() where T : RootPlayer
    {
        // Builds a fusion scene for T and returns its player so a caller can set more fields.
        Camera();
        Canvas();
        var player = new GameObject(typeof(T).Name, typeof(T)).GetComponent<T>();
        var prefab = ItemPrefab();
        // Two empty anchors sit symmetrically at x -3 and x 3.
        var left = new GameObject("leftCircle");
        left.transform.position = new Vector3(-3, 0, 0);
        var right = new GameObject("rightCircle");
        right.transform.position = new Vector3(3, 0, 0);
        // A FruitPlayer gets each anchor in two fields, while a WordPlayer gets only the
        // GameObject fields. Any other RootPlayer type gets neither the prefab nor the anchors.
        if (player is FruitPlayer fruit)
        {
            fruit.itemPrefab = prefab;
            fruit.leftCircleGameObject = fruit.leftCircle = left;
            fruit.rightCircleGameObject = fruit.rightCircle = right;
        }
        else if (player is WordPlayer word)
        {
            word.itemPrefab = prefab;
            word.leftCircleGameObject = left;
            word.rightCircleGameObject = right;
        }
        return player;
    }

    static void WordScene()
    {
        var word = Fusion<WordPlayer>();
        // radiusPoints and scaleArray both have seven entries, so they line up index by index.
        word.pointsCount = 8;
        word.radiusPoints = new[] { 4.6f, 4f, 3.4f, 2.8f, 2.2f, 1.6f, 1f };
        word.scaleArray = new[] { 0.05f, 0.045f, 0.04f, 0.035f, 0.03f, 0.025f, 0.02f };
    }

    static void TrafficScene()
    {
        Camera();
        Canvas();
        var player = new GameObject("TrafficPlayer", typeof(TrafficPlayer)).GetComponent<TrafficPlayer>();
        player.itemPrefab = ItemPrefab();
        player.spritesList = new GameObject[4];
        // The four signs are stacked at y 3, 1, -1 and -3, and spritesList index i holds traffic
        // item i.
        for (int i = 0; i < 4; i++)
            player.spritesList[i] = SpriteObject("sign_" + i, "treffic/traffic_item_" + i, new Vector3(0, 3 - 2 * i, 0));
    }

    // ---- other games ----
    static void AssemblyScene()
    {
        Camera();
        var canvas = Canvas();
        var manager = new GameObject("AssemblyManager", typeof(AssemblyManager)).GetComponent<AssemblyManager>();
        // The left and right objects sit 0.5 apart around the centre, with the bug 2 units above.
        manager.leftObject = SpriteObject("leftObject", "fruit/fruit_type_0", new Vector3(-0.25f, 0, 0));
        manager.rightObject = SpriteObject("rightObject", "fruit/fruit_type_1", new Vector3(0.25f, 0, 0));
        manager.bugObject = SpriteObject("bug", "game/circle_bug_red", new Vector3(0, 2, 0));
        manager.tabButtons = new[] { UiButton(canvas, "tab0", new Vector2(-100, -460), new Vector2(160, 80)), UiButton(canvas, "tab1", new Vector2(100, -460), new Vector2(160, 80)) };
        // ConvertAll keeps the order, so spritesArray[i] is fruit type i.
        manager.spritesArray = Array.ConvertAll(new[] { "fruit/fruit_type_0", "fruit/fruit_type_1", "fruit/fruit_type_2", "fruit/fruit_type_3" },
            path => Resources.Load<Sprite>(path));
    }

    static void LinkScene()
    {
        Camera();
        Canvas();
        var cell = Engine.Prefab("Cell", typeof(LCell));
        var bkg = SpriteObject("bkg", null, Vector3.zero, cell.transform);
        // The cell's bkg child starts inactive; LCell receives the reference and can switch it on.
        bkg.SetActive(false);
        cell.GetComponent<LCell>().bkg = bkg;
        var line = Engine.Prefab("PathLine", typeof(LineRenderer));
        var particle = new GameObject("particle", typeof(ParticleSystem));
        // The particle object starts inactive; the manager receives its ParticleSystem.
        particle.SetActive(false);
        var manager = new GameObject("LGridGameManager", typeof(LGridGameManager)).GetComponent<LGridGameManager>();
        manager.cellPrefab = cell;
        manager.itemPrefab = ItemPrefab();
        // The manager keeps the LineRenderer component of the PathLine prefab rather than its
        // GameObject.
        manager.pathLinePrefab = line.GetComponent<LineRenderer>();
        manager.particleItem = particle.GetComponent<ParticleSystem>();
    }

    static void BallScene()
    {
        Camera();
        Canvas();
        // The ball prefab already has its sprite, its 0.25 collider radius and its physics script,
        // so copies need no further setup.
        var ball = Engine.Prefab("ball", typeof(SpriteRenderer), typeof(CircleCollider2D), typeof(PBallPhysics2D));
        ball.GetComponent<SpriteRenderer>().sprite = Resources.Load<Sprite>("game/ball");
        ball.GetComponent<CircleCollider2D>().radius = 0.25f;
        GameObject Paddle(string name, float y)
        {
            // Each paddle has a 2 by 0.3 box collider and a PaddleController, placed at y 4 or y
            // -4.
            var p = SpriteObject(name, "game/paddle", new Vector3(0, y, 0));
            p.AddComponent<BoxCollider2D>().size = new Vector2(2f, 0.3f);
            p.AddComponent<PaddleController>();
            return p;
        }
        GameObject Box(string name, Vector3 position, Vector2 size, bool trigger)
        {
            var b = new GameObject(name, typeof(BoxCollider2D));
            b.transform.position = position;
            b.GetComponent<BoxCollider2D>().size = size;
            // trigger selects a trigger volume instead of a solid collider.
            b.GetComponent<BoxCollider2D>().isTrigger = trigger;
            return b;
        }
        var manager = new GameObject("PGameManager", typeof(PGameManager)).GetComponent<PGameManager>();
        manager.ballPrefab = ball;
        manager.spawnPoint = new GameObject("spawnPoint").transform;
        manager.topPaddle = Paddle("top_paddle", 4f);
        manager.bottomPaddle = Paddle("bottom_paddle", -4f);
        // Both walls are created at the origin as 1 by 12 solid boxes and are then tagged with
        // Wall2D.
        manager.leftWall = Box("leftWall", Vector3.zero, new Vector2(1, 12), false);
        manager.rightWall = Box("rightWall", Vector3.zero, new Vector2(1, 12), false);
        manager.leftWall.AddComponent<Wall2D>();
        manager.rightWall.AddComponent<Wall2D>();
        // The dead zones are 20-wide triggers at y 5.5 and -5.5, just past the paddles at y 4 and
        // -4.
        Box("deadZoneUp", new Vector3(0, 5.5f, 0), new Vector2(20, 1), true);
        Box("deadZoneDown", new Vector3(0, -5.5f, 0), new Vector2(20, 1), true);
    }

    static void JingXiScene()
    {
        Camera();
        Canvas();
        // A z of 1 puts the background farther from the camera than objects at z 0. The scale of
        // 10 enlarges the sprite tenfold on both axes.
        var bkg = SpriteObject("bkg", "game/bkg", new Vector3(0, 0, 1));
        bkg.transform.localScale = new Vector3(10, 10, 1);
        var player = new GameObject("JingXiPlayer", typeof(DrawLineBetweenPoints)).GetComponent<DrawLineBetweenPoints>();
        // The runner is a separate root object, and the player component receives it with the
        // background.
        player.playGameObject = SpriteObject("runner", "game/runner", Vector3.zero);
        player.bkg = bkg;
    }

    static void SelectionScene()
    {
        Camera();
        var manager = new GameObject("SelectionManager", typeof(SelectionManager)).GetComponent<SelectionManager>();
        manager.candidates = new List<GameObject>();
        string[] sprites = { "fruit/fruit_type_0", "game/circle_bug_red", "game/ball" };
        for (int i = 0; i < 3; i++)
        {
            // The candidates sit at x -4, 0 and 4 with scales 1, 2 and 3, so each one differs in
            // both place and size.
            var c = SpriteObject("candidate_" + i, sprites[i], new Vector3(-4 + 4 * i, 0, 0));
            c.transform.localScale = Vector3.one * (1 + i);
            manager.candidates.Add(c);
        }
        // The ring object gets a LineRenderer next to SmoothCircle.
        manager.currentCircle = new GameObject("ring", typeof(LineRenderer), typeof(SmoothCircle));
    }
}
