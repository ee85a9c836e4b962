/*
 * Registers four scene builders with the host by name and, when a scene loads, creates its objects
 * and fills the component fields the game scripts read. Parts come from Make's builders, imported
 * statically, and from the Prefabs fields, so Prefabs' Build must have run before MainScene or
 * Examples is built. Menu pages are made inactive and handed to MenuStateMachine as arrays, and
 * each button callback is bound to the component it drives. MainScene fills the Nodes and Objects
 * pools before adding the game objects and two runners made by one shared routine. Moving is
 * replaced by the menu and by Examples, and Commands.Screen reports its active entries.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using static Example.Make;

namespace Example;

// The scenes as Unity would load them: objects with the fields the scripts read.
public static class Scenes
{
    /// <summary>
    /// Both runners start here, 40 above the origin; the middle start rock, centred at (0, -60),
    /// lies below.
    /// </summary>
    public static readonly Vector3 StartPosition = new Vector3(0f, 40f, 0f);
    // What moves in the scene for the screen to show: the examples, the menu's wobbling cube holder.
    public static Transform[] Moving;

    public static void Register()
    {
        // Each name maps to a builder that runs when that scene is loaded; Program.Main starts in
        // Splash unless its first argument names another scene.
        Host.RegisterScene("Splash", Splash);
        Host.RegisterScene("MainMenu", MainMenu);
        Host.RegisterScene("MainScene", MainScene);
        Host.RegisterScene("Examples", Examples);
    }

    // Slow in, slow out from 0 to 1.
    static AnimationCurve Ease()
    {
        // Two keys at (0, 0) and (1, 1) with default tangents; each call returns a new curve, so
        // the wobbler, the cube and the runners do not share one.
        return new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(1f, 1f));
    }

    static void Common(float cameraDistance)
    {
        // Splash, MainMenu and MainScene start here; Examples gets no camera or FadeManager. The
        // camera sits at (0, 0, -cameraDistance), with 10 for the menus and
        // GameSettings.MaxCameraDistance in game.
        GameObject cam = Go("Main Camera");
        cam.tag = "MainCamera";
        cam.AddComponent<Camera>();
        cam.transform.position = new Vector3(0f, 0f, -cameraDistance);
        GameObject fade = Go("FadeManager");
        fade.AddComponent<FadeManager>().Overlay = Go("Overlay", fade.transform).AddComponent<CanvasGroup>();
    }

    static void Splash()
    {
        Common(10f);
        // The splash script receives a bare prefab from Prefabs.
        Go("SplashScreen").AddComponent<SplashScreen>().Chartboost = Prefabs.Chartboost;
    }

    static void MainMenu()
    {
        Common(10f);
        GameObject menu = Go("Menu");
        var m = menu.AddComponent<MenuStateMachine>();
        var sound = menu.AddComponent<MenuSoundTrigger>();
        // VariablePlayerShading comes through Resources.Load, while BasePlayerShading is the
        // texture object Prefabs holds directly.
        m.Version = Game.VersionNumber;
        m.VariablePlayerShading = Resources.Load<Texture2D>("skins/VariablePlayerShading");
        m.BasePlayerShading = Prefabs.BaseShading;
        Transform canvas = Ui("Canvas").transform;
        canvas.gameObject.AddComponent<Canvas>();
        // As a button's event list: the click sound, a short delay, then the page change.
        UnityEngine.Events.UnityAction Open(MenuState s) => () => { sound.Click(); m.SetChangeDelay(0.1f); m.ChangeStateDelayed((int)s); };
        // Open builds a new action per target page: click sound, a 0.1 delay, then
        // ChangeStateDelayed with the page's enum value; back uses the Back sound and always
        // returns to Intro.
        UnityEngine.Events.UnityAction back = () => { sound.Back(); m.SetChangeDelay(0.1f); m.ChangeStateDelayed((int)MenuState.Intro); };

        // Pages start hidden; MenuStateMachine.Start shows the first one. Each but Intro has Back.
        GameObject Page(string name)
        {
            // Created inactive under the canvas.
            GameObject g = Ui(name, canvas, false);
            // Every page but IntroPage gets a Back button labelled with the key back and bound to
            // Escape.
            if (name != "IntroPage") Button("Back", g.transform, back, "back", KeyCode.Escape);
            return g;
        }
        GameObject intro = Page("IntroPage");
        // Start opens ModeSelect with Return as its hotkey; Settings, Apparel and Credits have
        // none.
        Button("Start", intro.transform, Open(MenuState.ModeSelect), "play", KeyCode.Return);
        Button("Settings", intro.transform, Open(MenuState.Settings), "settings");
        Button("Apparel", intro.transform, Open(MenuState.Apparel), "apparel");
        Button("Credits", intro.transform, Open(MenuState.Credits), "credits");
        // NamePrompt reopens Settings and ApparelPrompt reopens Apparel; both are hidden here, and
        // the menu holds them to show later.
        m.SetUsernamePrompt = Button("NamePrompt", intro.transform, Open(MenuState.Settings), "enter_name");
        m.ApparelPrompt = Button("ApparelPrompt", intro.transform, Open(MenuState.Apparel), "apparel");
        m.SetUsernamePrompt.SetActive(false);
        m.ApparelPrompt.SetActive(false);
        m.IntroObjects = new[] { intro };

        // ModeSelect puts its components on the page object and returns that same page.
        m.ModeSelectObjects = new[] { ModeSelect(Page("ModeSelectPage"), m) };
        GameObject settings = Page("SettingsPage");
        // The page object itself carries the SettingsPanel the menu keeps.
        m.SettingsPanel = SettingsPage(settings.transform);
        m.SettingsObjects = new[] { settings };
        GameObject apparel = Page("ApparelPage");
        ApparelPage(apparel.transform);
        m.ApparelObjects = new[] { apparel };
        GameObject credits = Page("CreditsPage");
        Label("CreditsTitle", credits.transform, "credits", true);
        m.CreditsObjects = new[] { credits };
    }

    static GameObject ModeSelect(GameObject page, MenuStateMachine m)
    {
        // The ModeSelectCube and a Canvas go on the page itself; below them are a wobbling holder,
        // a cube with its own Wobble, a target transform and four faces.
        var cube = page.AddComponent<ModeSelectCube>();
        cube.canvas = page.AddComponent<Canvas>();
        GameObject holder = Go("CubeHolder", page.transform);
        holder.AddComponent<Wobbler>().wobbleCurve = Ease();
        // After the menu is built, the screen report shows CubeHolder's position.
        Moving = new[] { holder.transform };
        GameObject box = Go("Cube", holder.transform);
        box.AddComponent<MeshFilter>().mesh = new Mesh { name = "Cube", vertices = new[] { -Vector3.one, Vector3.one, Vector3.up, Vector3.right } };
        box.AddComponent<Wobble>().curve = Ease();
        cube.CubeTransform = box.transform;
        cube.TargetTransform = Go("CubeTarget", page.transform).transform;
        cube.curve = Ease();
        cube.Canvases = new ModeSelectCanvas[4];
        // Face i is turned -90 times i degrees about y: Face1 at -90, Face3 at -270, one per side.
        for (int i = 0; i < 4; i++)
            cube.Canvases[i] = Face(i, box.transform);
        // Each badge base is a single image inside its own holder object.
        cube.DeathImageBase = Img("DeathBadge", Ui("DeathBadges", page.transform).transform);
        cube.AchievementBase = Img("NodeBadge", Ui("NodeBadges", page.transform).transform);

        // The scroll buttons have no label, only arrow-key hotkeys.
        Button("ScrollLeft", page.transform, cube.ScrollLeft, null, KeyCode.LeftArrow);
        Button("ScrollRight", page.transform, cube.ScrollRight, null, KeyCode.RightArrow);
        // Play, with Return as hotkey, and the unlabelled Purchase button are kept on the cube.
        cube.PlayButton = Button("Play", page.transform, () => cube.StartGame(), "play", KeyCode.Return);
        cube.PurchaseButton = Button("Purchase", page.transform, cube.OnBtnPurchase);
        // Declared null before the Highscores button because its click lambda captures it; it is
        // assigned on the next line, before any click can run, so the handler finds the label's
        // ToggleHighscoreLocalText.
        Text toggleLabel = null;
        GameObject highscores = Button("Highscores", page.transform, () => { cube.ToggleGlobalhighscores(); toggleLabel.GetComponent<ToggleHighscoreLocalText>().SetText(); });
        toggleLabel = Label("HighscoresLabel", highscores.transform);
        toggleLabel.gameObject.AddComponent<ToggleHighscoreLocalText>().MyText = toggleLabel;
        // RemoveAds is bound to the menu, not the cube, and starts hidden.
        m.TurnOffAdsButton = Button("RemoveAds", page.transform, m.RemoveAds, "remove_ads");
        m.TurnOffAdsButton.SetActive(false);
        // The prompt image is built inactive and kept as a GameObject.
        m.SelectGameModePrompt = Img("SelectModePrompt", page.transform, false).gameObject;
        return page;
    }

    // A face of the cube: the mode's texts and badges, or its highscore list.
    static ModeSelectCanvas Face(int index, Transform cube)
    {
        GameObject face = Ui("Face" + index, cube);
        face.transform.localEulerAngles = new Vector3(0f, -90f * index, 0f);
        face.AddComponent<CanvasGroup>();
        var c = face.AddComponent<ModeSelectCanvas>();
        c.BGGradient = Go("BGGradient", face.transform).AddComponent<SpriteRenderer>();
        // The normal panel holds the mode's title, description, best and average times, a
        // Challenge button and a badge; the highscore panel below is the face's other view.
        Transform normal = Ui("NormalPanel", face.transform).transform;
        c.NormalPanel = normal.gameObject;
        c.title = Label("ModeName", normal);
        c.description = Label("ModeDescription", normal);
        c.greatestTime = Label("BestTime", normal);
        c.avarageTime = Label("AverageTime", normal);
        c.ChallengeButton = Button("Challenge", normal, c.StartGameFromHighscore);
        c.AchievementImage = Img("Badge", Ui("Badges", normal).transform);

        GameObject list = Ui("HighscorePanel", face.transform);
        c.HighscorePanel = list;
        var panel = list.AddComponent<HighscorePanel>();
        panel.Entries = new List<HighscorePanelEntry>();
        panel.LoadingIcon = Label("Loading", list.transform, "...").gameObject;
        // One row, built under Rows, becomes the panel's Prefab, next to an empty Entries list;
        // its Challenge and View buttons call that entry.
        GameObject row = Ui("Entry", Ui("Rows", list.transform).transform);
        var entry = row.AddComponent<HighscorePanelEntry>();
        // Each row points back to the face it belongs to.
        entry.ParentCanvas = c;
        entry.Number = Label("Number", row.transform);
        entry.UserID = Label("RowName", row.transform);
        entry.Score = Label("RowScore", row.transform);
        entry.IsLocalPlayer = Label("You", row.transform, "(you)").gameObject;
        entry.FacebookImage = Img("Picture", row.transform).GetComponent<Image>();
        Button("RowChallenge", row.transform, entry.Challenge);
        Button("RowView", row.transform, entry.View);
        panel.Prefab = entry;
        c.FacebookButton = Button("Facebook", list.transform, c.FacebookOn);
        c.FacebookBackbutton = Button("FacebookBack", list.transform, c.FacebookOff, "back");
        return c;
    }

    static SettingsPanel SettingsPage(Transform page)
    {
        // SettingsPanel holds the controls and their handlers, SettingsLocalizing the labels; each
        // label is created just before the control it names.
        var p = page.gameObject.AddComponent<SettingsPanel>();
        var l = page.gameObject.AddComponent<SettingsLocalizing>();
        l.Title = Label("SettingsTitle", page);
        // A slider with its range and one onValueChanged listener; no starting value is set here.
        Slider Slide(string name, float min, float max, UnityEngine.Events.UnityAction<float> set)
        {
            var s = Ui(name, page).AddComponent<Slider>();
            s.minValue = min;
            s.maxValue = max;
            s.onValueChanged.AddListener(set);
            return s;
        }
        Toggle Check(string name, Transform parent, UnityEngine.Events.UnityAction<bool> set)
        {
            var t = Ui(name, parent).AddComponent<Toggle>();
            t.onValueChanged.AddListener(set);
            return t;
        }
        l.Sound = Label("SoundLabel", page);
        // The sound slider both sets the volume and plays SoundExample, so each change is audible.
        p.AudioSlider = Slide("Sound", 0f, 1f, v => { p.SetAudio(v); p.SoundExample(); });
        l.Music = Label("MusicLabel", page);
        p.MusicSlider = Slide("Music", 0f, 1f, p.SetMusic);
        l.TargetFPS = Label("FpsLabel", page);
        // The frame rate spans 30 to 120, and its value shows in FrameRateValue.
        p.FrameRateSlider = Slide("FrameRate", 30f, 120f, p.SetApplicationFrameRate);
        p.FrameRateText = Label("FrameRateValue", page);
        l.IngameTimer = Label("TimerLabel", page);
        p.TimerToggle = Check("Timer", page, p.ToggleTimer);
        l.CameraShakes = Label("ShakesLabel", page);
        p.ShakeToggle = Check("CameraShakes", page, p.ToggleCameraShake);
        l.BoostDirectionPrompt = Label("JumpDirLabel", page);
        p.JumpDirToggle = Check("JumpDir", page, p.ToggleJumpDir);
        // The lights label and toggle are children of LightsRow rather than of the page.
        Transform lights = Ui("LightsRow", page).transform;
        l.Lights = Label("LightsLabel", lights);
        p.LightToggle = Check("Lights", lights, p.ToggleLights);
        l.EnterName = Label("NameLabel", page);
        var field = Ui("Name", page).AddComponent<InputField>();
        // OnNameChange runs when editing ends, not per keystroke; Commands.Set invokes onEndEdit
        // itself after setting the text.
        field.onEndEdit.AddListener(p.OnNameChange);
        // The placeholder label is a child of the field.
        p.DefaultNameText = Label("NamePlaceholder", field.transform);
        p.VersionAndUserID = Label("Version", page);
        // Two materials loaded by resource path: the astronaut and the standard rocket.
        p.ingameMats = new[] { Resources.Load<Material>("skins/materials/astronaut"), Resources.Load<Material>("skins/materials/rocket_standard") };
        Button("Save", page, p.Save, "save");
        p.RestorePuchasesIOSButton = Button("RestorePurchases", page, p.RestorePurchases, "restore_purchases");
        return p;
    }

    static void ApparelPage(Transform page)
    {
        // The SkinHandler on the page gets the visor material, MeshFilters for the menu suit and
        // rocket models, a name, two scroll buttons and a buy button for each, and one save
        // button.
        var s = page.gameObject.AddComponent<SkinHandler>();
        s.VisorMaterial = Resources.Load<Material>("skins/materials/standard_visor");
        s.MenuSuitMesh = Mesh<MeshRenderer>("SuitModel", page).GetComponent<MeshFilter>();
        s.MenuRocketMesh = Mesh<MeshRenderer>("RocketModel", page).GetComponent<MeshFilter>();
        s.SuitName = Label("SuitName", page);
        Button("SuitLeft", page, s.SuitScrollLeft);
        Button("SuitRight", page, s.SuitScrollRight);
        s.PurchaseButtonSuit = Button("BuySuit", page, s.PurchaseSuit);
        s.RocketName = Label("RocketName", page);
        Button("RocketLeft", page, s.RocketScrollLeft);
        Button("RocketRight", page, s.RocketScrollRight);
        s.PurchaseButtonRocket = Button("BuyRocket", page, s.PurchaseRocket);
        Button("SaveApparel", page, s.Save, "save");
    }

    static void MainScene()
    {
        Common(GameSettings.MaxCameraDistance);
        // Pools are made before the objects that spawn from them; each prefab is stored under its
        // object name, such as rock40 or DangerAreaWide.
        SpawnPool nodes = PoolManager.Pools.Create("Nodes");
        foreach (Transform t in Prefabs.Nodes) nodes.prefabs[t.name] = t;
        SpawnPool objects = PoolManager.Pools.Create("Objects");
        // The Objects pool holds TimeCapsule, DeathPiece, BoundCircle, LaserEnemy and the three
        // danger areas; Boulder and LaserLine are not pooled here but reach GameLibrary directly.
        foreach (Transform t in new[] { Prefabs.TimeCapsule, Prefabs.DeathPiece.transform, Prefabs.BoundCircle, Prefabs.LaserEnemy })
            objects.prefabs[t.name] = t;
        foreach (Transform t in Prefabs.DangerAreas) objects.prefabs[t.name] = t;

        var library = Go("GameLibrary").AddComponent<GameLibrary>();
        library.deathObj = Prefabs.DeathPiece;
        library.DangerAreas = Prefabs.DangerAreas;
        library.Boulder = Prefabs.Boulder;
        library.LaserLine = Prefabs.LaserLine;
        library.LaserEnemy = Prefabs.LaserEnemy;
        Go("GameEventHandler").AddComponent<GameEventHandler>();
        Go("OffScreenBoulderSpawner").AddComponent<OffScreenBoulderSpawner>();
        // The Spawner gets BoundCircle as well, though it is also in the Objects pool.
        Go("Spawner").AddComponent<Spawner>().BoundCirclePrefab = Prefabs.BoundCircle;

        Transform canvas = Ui("Canvas").transform;
        canvas.gameObject.AddComponent<Canvas>();
        GameObject game = Go("Game");
        var g = game.AddComponent<Game>();
        // The InputHandler sits on the Game object itself.
        g.Input = game.AddComponent<InputHandler>();
        g.Timer = Label("Timer", canvas, "0.00");
        g.EndgameMenu = EndGame(canvas);
        // Tutorial reads GameSettings.CurrentMode when the scene is built.
        Tutorial(canvas);

        // The start rocks: rock10 under the runner, two beside it.
        Transform start = Go("StartNodes").transform;
        // Each row is x, y, radius: the middle rock at (0, -60) with radius 40 tops out at y -20,
        // 60 below StartPosition; the side rocks at x ±150, y -110 have radius 30.
        float[,] rocks = { { 0f, -60f, 40f }, { -150f, -110f, 30f }, { 150f, -110f, 30f } };
        for (int i = 0; i < 3; i++)
        {
            // Names follow the index, rock10 to rock12; Round makes each a node scaled to its
            // radius, and StartNode keeps the index.
            GameObject rock = Go("rock1" + i, start);
            rock.transform.position = new Vector3(rocks[i, 0], rocks[i, 1], 0f);
            Prefabs.Round(rock, rocks[i, 2]);
            rock.AddComponent<StartNode>().Index = i;
        }

        GameObject pool = Go("ThePool");
        // ThePool sits 450 below the origin, well under the start rocks.
        pool.transform.position = new Vector3(0f, -450f, 0f);
        var thePool = pool.AddComponent<ThePool>();
        // The looping AudioSource is on the pool object itself.
        pool.AddComponent<AudioSource>().loop = true;
        thePool.frontRenderer = Mesh<MeshRenderer>("PoolFront", pool.transform);
        thePool.BGGradient = Mesh<MeshRenderer>("PoolGradient", pool.transform);
        // Only the gradient renderer is given a material here.
        thePool.BGGradient.sharedMaterial = new Material { name = "PoolGradient" };

        GameObject ambient = Go("AmbientManager");
        var am = ambient.AddComponent<AmbientManager>();
        am.AmbientClip = Clip("Ambience", 60f);
        // Three random-event clips of 4, 3 and 2 seconds next to a 60-second ambience.
        am.RandomEventClips = new[] { Clip("Distant Rumble", 4f), Clip("Wind Gust", 3f), Clip("Far Cry", 2f) };
        Go("Source", ambient.transform).AddComponent<AudioSource>();

        // Both runners start at StartPosition; the local one is built first.
        Runner("LocalPlayer", true);
        Runner("GhostPlayer", false);
    }

    static EndGameCanvas EndGame(Transform canvas)
    {
        // Built inactive; Retry uses R and Return uses Escape.
        GameObject end = Ui("EndGameCanvas", canvas, false);
        var e = end.AddComponent<EndGameCanvas>();
        end.AddComponent<Animator>();
        e.DescriptionText = Label("DeathDescription", end.transform);
        GameObject score = Ui("ScorePanel", end.transform);
        score.AddComponent<Animator>();
        e.TimeText = Label("Score", score.transform);
        e.SurvivalTimeText = Label("SurvivalTime", end.transform);
        // The label is kept as RetryText, while the button's GameObject serves only as its parent.
        e.RetryText = Label("RetryLabel", Button("Retry", end.transform, e.Retry, null, KeyCode.R).transform);
        e.ReturnText = Label("ReturnLabel", Button("Return", end.transform, e.ReturnToMainMenu, null, KeyCode.Escape).transform);
        return e;
    }

    // Shown in the tutorial only; one panel per platform.
    static void Tutorial(Transform canvas)
    {
        // Active only if the mode is Tutorial when the scene is built.
        GameObject tutorial = Ui("TutorialCanvas", canvas, GameSettings.CurrentMode == GameMode.Tutorial);
        var t = tutorial.AddComponent<TutorialCanvas>();
        TutorialPlatformPanel Panel(string name)
        {
            GameObject g = Ui(name, tutorial.transform);
            var p = g.AddComponent<TutorialPlatformPanel>();
            p.TipsText = Label("Tips", g.transform);
            // White at 30% alpha.
            p.FadedColor = new Color(1f, 1f, 1f, 0.3f);
            p.JumpCanvasGroup = Ui("JumpHint", g.transform).AddComponent<CanvasGroup>();
            p.FlipCanvasGroup = Ui("FlipHint", g.transform).AddComponent<CanvasGroup>();
            // Each hint group has one glow image in its list.
            p.JumpGlows = new List<Graphic> { Img("JumpGlow", p.JumpCanvasGroup.transform).GetComponent<Image>() };
            p.FlipGlows = new List<Graphic> { Img("FlipGlow", p.FlipCanvasGroup.transform).GetComponent<Image>() };
            return p;
        }
        t.PcPanel = Panel("PcPanel");
        t.MobilePanel = Panel("MobilePanel");
        Button("TutorialNext", tutorial.transform, t.LoadNext);
    }

    // The local runner or its ghost: body, graphics, facing and aim, and what each one adds.
    static void Runner(string name, bool local)
    {
        GameObject root = Go(name);
        root.tag = "Player";
        root.transform.position = StartPosition;
        root.AddComponent<Rigidbody2D>().gravityScale = 0f;
        // Added as a BasePlayer, so the shared fields below are filled the same way for both
        // kinds.
        BasePlayer p = local ? root.AddComponent<LocalPlayer>() : root.AddComponent<GhostPlayer>();
        var audio = root.AddComponent<AudioSource>();
        audio.clip = Clip("Jetpack", 2f);
        audio.loop = true;
        p.jumpFallof = Ease();

        Transform graphics = Go("Graphics", root.transform).transform;
        p.AllGraphicsParent = graphics;
        Transform mesh = Go("Mesh", graphics).transform;
        p.MeshParent = mesh;
        p.MeshAnimator = mesh.gameObject.AddComponent<Animator>();
        p.SuitRenderer = Mesh<SkinnedMeshRenderer>("Suit", mesh);
        // RocketMount sits at (0, 1, -1) under Mesh; the rocket and its look-at target are its
        // children, and the jet pack hangs under the rocket.
        Transform mount = At("RocketMount", mesh, 0f, 1f, -1f);
        p.RocketTransform = Go("Rocket", mount).transform;
        p.RocketMesh = p.RocketTransform.gameObject.AddComponent<MeshFilter>();
        p.RocketTransform.gameObject.AddComponent<MeshRenderer>();
        p.RocketLookAtTransform = Go("RocketLookAt", mount).transform;
        GameObject jet = Go("JetPack", p.RocketTransform);
        p.jetPack = jet.AddComponent<JetPackHandler>();
        p.jetPack.Flame = jet.AddComponent<LineRenderer>();

        // LookAt at (3, 1, 5) has the same offset as LookAtRunning, but it sits under the root,
        // the other under Facing.
        p.LookAtTransform = At("LookAt", root.transform, 3f, 1f, 5f);
        Transform facing = Go("Facing", root.transform).transform;
        var th = facing.gameObject.AddComponent<PlayerTargetTransformHandler>();
        th.Right = Go("Right", facing).transform;
        th.Left = Go("Left", facing).transform;
        // Left is turned 180 degrees about y, so it faces the opposite way from Right.
        th.Left.localEulerAngles = new Vector3(0f, 180f, 0f);
        th.LookAtBoosting = At("LookAtBoosting", facing, 0f, 6f, 5f);
        th.LookAtFalling = At("LookAtFalling", facing, 2f, -4f, 5f);
        th.LookAtRunning = At("LookAtRunning", facing, 3f, 1f, 5f);
        p.TransformHandler = th;
        // The angle handler, its line and JumpDirStart all live on the one JumpAngle object, and
        // the handler holds the player.
        GameObject aim = Go("JumpAngle", root.transform);
        p.playerAngleHandler = aim.AddComponent<PlayerAngleHandler>();
        p.playerAngleHandler.player = p;
        p.playerAngleHandler.jumpAngleRotationSpeed = 12f;
        p.playerAngleHandler.lineRenderer = aim.AddComponent<LineRenderer>();
        p.playerAngleHandler.JumpDirStart = aim.transform;

        if (local)
        {
            // Only the local runner records and gets a speed helper, graphics and colliders; the
            // cast holds because local chose LocalPlayer.
            var lp = (LocalPlayer)p;
            lp.Recorder = root.AddComponent<Recorder>();
            // ClosestPos is 3.45 below the root.
            lp.ClosestPosTransform = At("ClosestPos", root.transform, 0f, -3.45f);
            p.speedHelper = root.AddComponent<PlayerSpeedHelper>();
            p.speedHelper.player = lp;
            graphics.gameObject.AddComponent<PlayerGraphics>();
            // The landing circle reaches just past the 3.45 the runner keeps off the ground.
            GameObject landing = Go("Landing", root.transform);
            // 3.6 is 0.15 beyond that 3.45.
            landing.AddComponent<CircleCollider2D>().radius = 3.6f;
            landing.AddComponent<PlayerLanding>();
            GameObject body = Go("Body", root.transform);
            // A 2 by 5 box centred on the root; Head and Feet, at ±2.5, mark its top and bottom
            // edges.
            body.AddComponent<BoxCollider2D>().size = new Vector2(2f, 5f);
            body.AddComponent<PlayerVul>();
            var line = body.AddComponent<PlayerLineIntersection>();
            line.AdditionalPointA = At("Head", body.transform, 0f, 2.5f);
            line.AdditionalPointB = At("Feet", body.transform, 0f, -2.5f);
        }
        else
        {
            var ghost = (GhostPlayer)p;
            // A Playback on the same root drives the ghost; its jetpack audio and aim line are the
            // objects listed for turning off.
            root.AddComponent<Playback>().Ghost = ghost;
            ghost.TurnOffUnlessViewMode = new Object[] { audio, p.playerAngleHandler.lineRenderer };
        }
    }

    // The spline library's example scripts on straight splines, and the line burst (Space, as
    // Unity's Jump, reloads the scene).
    static void Examples()
    {
        // Each example lives on its own root object, and Add returns the new component.
        T Add<T>(string name) where T : Component => Go(name).AddComponent<T>();
        // Three nodes, from start by step, with custom values 0, 1, 2.
        Spline Line(string name, Vector3 start, Vector3 step)
        {
            // Line("Line", zero, (10, 0, 0)) gives nodes at x 0, 10 and 20.
            Spline s = Add<Spline>(name);
            for (int i = 0; i < 3; i++)
            {
                SplineNode n = Go("SplineNode", s.transform).AddComponent<SplineNode>();
                n.transform.position = start + step * i;
                n.customValue = i;
            }
            return s;
        }

        // Most of the examples share this one line along x.
        Spline line = Line("Line", Vector3.zero, new Vector3(10f, 0f, 0f));
        var anim = Add<SplineAnimator>("Animator");
        anim.spline = line;
        anim.wrapMode = WrapMode.Loop;
        anim.offSet = 0.25f;
        var follow = Add<SplineAnimatorClosestPoint>("Follower");
        follow.spline = line;
        // The follower's target is a root object at (7, 5, 0).
        follow.target = At("Target", null, 7f, 5f);
        follow.offset = 0.1f;
        var colored = Add<SplineAnimatorCustomValue>("Colored");
        colored.spline = line;
        colored.speed = 0.25f;
        colored.gameObject.AddComponent<MeshRenderer>().sharedMaterial = new Material();
        var car = Add<CarAnimator>("Car");
        car.spline = line;
        car.speed = 0.25f;
        var body = Add<Rigidbody>("Body");
        body.position = new Vector3(10f, 5f, 0f);
        body.mass = 2f;
        body.gameObject.AddComponent<SplineGravitySimulator>().spline = line;

        var creator = Add<NodeCreator>("Creator");
        // The creator's path runs along z, with nodes at 0, 5 and 10.
        creator.spline = Line("Path", Vector3.zero, new Vector3(0f, 0f, 5f));
        creator.splineMesh = Add<MeshFilter>("PathMesh").gameObject.AddComponent<SplineMesh>();
        creator.splineMesh.segmentCount = 6;
        var walker = Add<BranchingSplineDemo>("Walker");
        walker.bSpline = Add<BranchingSpline>("Branches");
        // A runs x 0 to 20; B starts at (20, 0, 0) and rises to y 20, so A's last node coincides
        // with B's first.
        walker.bSpline.splines.Add(Line("A", Vector3.zero, new Vector3(10f, 0f, 0f)));
        walker.bSpline.splines.Add(Line("B", new Vector3(20f, 0f, 0f), new Vector3(0f, 10f, 0f)));
        var sine = Add<SplineSineScaleModifier>("Sine");
        // Each Alter component points at the modifier on its own object.
        sine.gameObject.AddComponent<AlterSineMeshModifier>().meshModifier = sine;
        var twist = Add<SplineTwistModifier>("Twist");
        twist.gameObject.AddComponent<AlterTwistMeshModifier>().meshModifier = twist;
        var vectors = Add<VectorArrayInterpolation>("Vectors");
        // Five points one unit apart along x.
        vectors.vectorData = new[] { Vector3.zero, Vector3.right, Vector3.right * 2f, Vector3.right * 3f, Vector3.right * 4f };
        vectors.animatedObject = Go("Animated").transform;

        // Imagefill gets the Beam prefab, so Build must have run first.
        Add<Imagefill>("Imagefill").LineRenderer = Prefabs.Beam;
        // Replaces the menu's entry with this scene's eight moving objects; the screen lists those
        // still active.
        Moving = new[] { anim.transform, follow.transform, colored.transform, car.transform, body.transform, creator.transform, walker.transform, vectors.animatedObject };
    }
}
