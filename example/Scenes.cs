// The host's part: the scenes "PreLoad" and "Main" and the prefabs, built with the game's components and
// wired as a scene's inspector would wire them. No art: graphics are blank components.
using System;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.Playables;
using UnityEngine.Timeline;
using UnityEngine.UI;

/// <summary>
/// Builds the "PreLoad" and "Main" scenes and their prefabs in code. Each builder creates
/// GameObjects, adds the game's components and assigns their fields directly. Prefab-building
/// functions are handed to EngineHost.Prefab, and the fields store whatever that call returns.
/// </summary>
public static class Scenes
{
    /// <summary>
    /// The two names are the keys under which EngineHost keeps the builders, so a scene loaded by
    /// either name runs the matching Build method.
    /// </summary>
    public static void Register()
    {
        EngineHost.RegisterScene("PreLoad", BuildPreLoad);
        EngineHost.RegisterScene("Main", BuildMain);
    }

    // ---- helpers -------------------------------------------------------------------------------

    public static GameObject Make(string name, Transform parent, float x = 0, float y = 0)
    {
        // The object starts at the scene root. With a parent it is reparented with
        // worldPositionStays false, so its transform values are kept as local values.
        GameObject go = new GameObject(name);
        if (parent != null)
        {
            go.transform.SetParent(parent, false);
        }
        // The position is written as local, so x and y are offsets from the parent, or world
        // coordinates when parent is null; z is always 0.
        go.transform.localPosition = new Vector3(x, y, 0);
        return go;
    }

    static Text Label(string name, Transform parent, string text = "")
    {
        // A legacy UI Text on a fresh child object. The text defaults to empty, and most callers
        // pass none and only keep the object.
        Text label = Make(name, parent).AddComponent<Text>();
        label.text = text;
        return label;
    }

    static TextMeshProUGUI LabelPro(string name, Transform parent, string text = "")
    {
        // Same as Label but with a TextMeshPro UI text, used wherever the receiving field is typed
        // TextMeshProUGUI.
        TextMeshProUGUI label = Make(name, parent).AddComponent<TextMeshProUGUI>();
        label.text = text;
        return label;
    }

    static Button MakeButton(string name, Transform parent, params UnityAction[] actions)
    {
        GameObject go = Make(name, parent);
        // The Image gives the button a graphic that UI raycasts can hit.
        go.AddComponent<Image>();
        Button button = go.AddComponent<Button>();
        // Listeners are added in argument order, and onClick calls them in that order. With no
        // actions the button gets no click listener here, as with the options buttons and the two
        // camera buttons.
        foreach (UnityAction action in actions)
        {
            button.onClick.AddListener(action);
        }
        return button;
    }

    /// <summary>An EventTrigger on the button: pressing it calls down, releasing it calls up.</summary>
    static void Hold(Button button, UnityAction down, UnityAction up)
    {
        // PointerDown maps to down and PointerUp to up. The Button's own onClick still fires on a
        // click, independently of these entries.
        EventTrigger trigger = button.gameObject.AddComponent<EventTrigger>();
        foreach ((EventTriggerType id, UnityAction call) in new[] { (EventTriggerType.PointerDown, down), (EventTriggerType.PointerUp, up) })
        {
            EventTrigger.Entry entry = new EventTrigger.Entry { eventID = id };
            entry.callback.AddListener(call);
            trigger.triggers.Add(entry);
        }
    }

    /// <summary>Sets a private [SerializeField] field, as the inspector does.</summary>
    static void Set(object target, string field, object value)
    {
        // Only the runtime type's instance fields are searched. A misspelled name makes GetField
        // return null, and SetValue then throws, so a wrong name fails while the scene is being
        // built.
        target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).SetValue(target, value);
    }

    static AudioClip Clip(string name, float seconds = 1)
    {
        // 44100 samples per second, one channel, not streamed: one second gives 44100 samples, and
        // 0.5 seconds would give 22050 after the cast. No samples are written, so each clip is
        // only a name and a length.
        return AudioClip.Create(name, (int)(seconds * 44100), 1, 44100, false);
    }

    static Sound[] Sounds(params string[] names)
    {
        // Each name becomes a Sound with a one-second clip of that name and its other fields at
        // their defaults. Music entries are built directly instead, so that loop can be set.
        return Array.ConvertAll(names, n => new Sound { clip = Clip(n) });
    }

    static TimelineAsset Timeline(string name, float seconds)
    {
        // A timeline with no tracks. Only its name and fixedDuration are set.
        TimelineAsset asset = ScriptableObject.CreateInstance<TimelineAsset>();
        asset.name = name;
        asset.fixedDuration = seconds;
        return asset;
    }

    static BoxCollider2D Box(GameObject go, float width, float height, bool trigger = false)
    {
        // Size is in the object's local units. Pass trigger true for sensing volumes such as the
        // soldier's sight box and the guardian's checker, and leave it false for solid boxes.
        BoxCollider2D box = go.AddComponent<BoxCollider2D>();
        box.size = new Vector2(width, height);
        box.isTrigger = trigger;
        return box;
    }

    // ---- PreLoad ---------------------------------------------------------------------------------

    static void BuildPreLoad()
    {
        // The tag lets Camera.main find this camera. PreLoad builds its own camera and canvas,
        // separate from those in Main.
        Camera camera = Make("Main Camera", null).AddComponent<Camera>();
        camera.tag = "MainCamera";
        Transform ui = Make("UI", null).transform;
        ui.gameObject.AddComponent<Canvas>();

        // PreLoad receives all its references by direct assignment before its first frame.
        // NewsPanel is passed as a factory, so the news panel exists as a prefab rather than as an
        // object in this scene.
        PreLoad preLoad = Make("PreLoad", null).AddComponent<PreLoad>();
        preLoad.ui = ui;
        preLoad.privacyPolicyURL = "https://example.com/privacy";
        preLoad.panelNewsPrefab = EngineHost.Prefab(NewsPanel);

        preLoad.panelLoading = Make("PanelLoading", ui);
        preLoad.textTitleLoading = Label("TextTitleLoading", preLoad.panelLoading.transform);
        // loadingImages holds a single child, and the Image is added through the array element.
        preLoad.loadingImages = new GameObject[] { Make("LoadingImage", preLoad.panelLoading.transform) };
        preLoad.loadingImages[0].AddComponent<Image>();

        preLoad.panelOptions = Make("PanelOptions", ui);
        preLoad.textOptionContainerTitle = Label("TextOptionContainerTitle", preLoad.panelOptions.transform);
        // The yes and no buttons have no click listeners. buttons keeps them in yes, no order,
        // each with a label child.
        Button yes = MakeButton("ButtonOptionsYes", preLoad.panelOptions.transform);
        Label("TextOptionsYes", yes.transform);
        Button no = MakeButton("ButtonOptionsNo", preLoad.panelOptions.transform);
        Label("TextOptionsNo", no.transform);
        preLoad.buttons = new GameObject[] { yes.gameObject, no.gameObject };
        preLoad.panelOptions.SetActive(false);

        preLoad.privacyPolicy = Make("PanelPrivacyPolicy", ui);
        Transform privacy = preLoad.privacyPolicy.transform;
        LanguageChangeItems privacyTexts = preLoad.privacyPolicy.AddComponent<LanguageChangeItems>();
        preLoad.accept = Make("ToggleAccept", privacy).AddComponent<Toggle>();
        // onToggleSelected takes no argument, so the lambda drops the toggle's bool and only
        // forwards the change.
        preLoad.accept.onValueChanged.AddListener(on => preLoad.onToggleSelected());
        preLoad.infoText = Label("TextPrivacyPolicyInfo", privacy);
        // The two buttons call the PreLoad methods LoadUrl and buttonContinuePrivacyPolicy
        // directly when clicked.
        preLoad.buttonGoToSite = MakeButton("ButtonGoToSite", privacy, preLoad.LoadUrl);
        preLoad.buttonContinue = MakeButton("ButtonContinue", privacy, preLoad.buttonContinuePrivacyPolicy);
        // The title and accept labels sit on the panel, and the other two sit inside the buttons
        // they name. infoText is kept out of this array and held only in its own field.
        privacyTexts.allText = new Text[] { Label("TextPrivacyPolicyTitle", privacy), Label("TextPrivacyPolicyAccept", privacy),
            Label("TextPrivacyPolicyGoToSite", preLoad.buttonGoToSite.transform), Label("TextPrivacyPolicyContinue", preLoad.buttonContinue.transform) };
        // The options and privacy panels both start inactive, so of the three panels only the
        // loading panel is active when the scene starts.
        preLoad.privacyPolicy.SetActive(false);
    }

    static GameObject NewsPanel()
    {
        // The root has no parent because this object is a prefab source. Its Animator gets no
        // controller.
        GameObject panel = Make("PanelNews", null);
        panel.AddComponent<Animator>();
        LoadImage news = panel.AddComponent<LoadImage>();
        news.textTitle = Label("TextTitle", panel.transform);
        news.imagePrimary = Make("ImagePrimary", panel.transform).AddComponent<Image>();
        news.imageSecondary = Make("ImageSecondary", panel.transform).AddComponent<Image>();
        GameObject cover = Make("CoverImage", panel.transform);
        news.coverImage = cover.AddComponent<RawImage>();
        news.coverFitter = cover.AddComponent<AspectRatioFitter>();
        // ButtonNext and ButtonRead call the LoadImage methods directly and are the only children
        // not stored in a field.
        MakeButton("ButtonNext", panel.transform, news.nextNews);
        MakeButton("ButtonRead", panel.transform, news.readNews);
        // The source is inactive, so copies made from it start hidden.
        panel.SetActive(false);
        return panel;
    }

    // ---- Main ------------------------------------------------------------------------------------

    static void BuildMain()
    {
        // The level is built once as a prefab and is the only entry in levelsPrefabs, so the index
        // 0 that ButtonPlay passes to playLevel refers to it.
        GameObject level = EngineHost.Prefab(Level);

        GameObject managers = Make("GameManager", null);
        GameManager gameManager = managers.AddComponent<GameManager>();
        gameManager.levelsPrefabs = new GameObject[] { level };
        gameManager.useAds = true;
        // The ads component shares the GameManager's object.
        AdvertisementsManager ads = managers.AddComponent<AdvertisementsManager>();
        ads.gameId = "0000000";

        AudioManager audio = Make("AudioManager", null).AddComponent<AudioManager>();
        // audioBundles is private, so it is set by reflection. The bundle names are the strings
        // the level configuration stores, and every sound name that the level, player and soldier
        // refer to appears in one of these bundles. LEVEL_01_ENEMIES has an empty music array
        // rather than null.
        Set(audio, "audioBundles", new AudioBundle[] {
            new AudioBundle { bundleName = "MAIN_MENU", sounds = Sounds("Button_Click"), music = new[] { new Sound { clip = Clip("Menu_Music"), loop = true } } },
            new AudioBundle { bundleName = "LEVEL_01", sounds = Sounds("Shoot_1", "Shoot_2", "Shoot_Denied_1", "Shoot_Denied_2", "Ship_Bell", "Enemy_Approaching", "Level_Completed", "Game_Over", "Finish_Level"), music = new[] { new Sound { clip = Clip("Level_01_Music"), loop = true } } },
            new AudioBundle { bundleName = "LEVEL_01_ENEMIES", sounds = Sounds("Enemy_Damage", "Enemy_Dead", "Enemy_Talk_1", "Enemy_Talk_2"), music = new Sound[0] } });

        Camera camera = Make("Main Camera", null).AddComponent<Camera>();
        camera.tag = "MainCamera";
        // Only the size and position are set here; the canvas below is given this camera.
        camera.orthographicSize = 100;
        camera.transform.position = new Vector3(0, 0, -35.8f);

        GameObject ui = Make("UI", null);
        ui.AddComponent<Canvas>().worldCamera = camera;
        UIController uiController = ui.AddComponent<UIController>();
        ui.AddComponent<OnEnableInvisible>();
        // Both stats views come from StatsView and start hidden.
        uiController.levelCompleteView = StatsView("LevelCompleteView", ui.transform, "TextLevelCompleted");
        uiController.gameOverView = StatsView("GameOverView", ui.transform, "TextGameOver");

        GameObject menu = Make("Menu", ui.transform);
        // The highscores panel must exist before the menu buttons, because the ButtonHighscores
        // lambda captures it.
        GameObject highscores = Highscores(ui.transform);
        // Play runs two listeners in order: it starts level 0 through the GameManager singleton,
        // then hides the menu. The lambdas read GameManager.instance and AudioManager.instance at
        // click time, not at build time.
        MakeButton("ButtonPlay", menu.transform, () => GameManager.instance.playLevel(0), () => menu.SetActive(false));
        MakeButton("ButtonHighscores", menu.transform, () => highscores.SetActive(true));
        // Passes the inverse of the current flag together with the menu track's name, so each
        // click flips music on or off.
        MakeButton("ButtonMusic", menu.transform, () => AudioManager.instance.setMusicEnabled(!AudioManager.instance.musicEnabled, "Menu_Music"));
        LanguageChangeItems menuTexts = menu.AddComponent<LanguageChangeItems>();
        // Only Play and Highscores get labels. The music button has none.
        menuTexts.allText = new Text[] { Label("TextPlay", menu.transform), Label("TextHighscores", menu.transform) };

        GameObject ticker = Make("Ticker", menu.transform);
        RectTransform tickerRect = ticker.AddComponent<RectTransform>();
        // The ticker area is 400 by 30 and its text 300 by 30, so the text is narrower than the
        // strip it scrolls across, at speed 200.
        tickerRect.sizeDelta = new Vector2(400, 30);
        TextMeshProUGUI tickerText = LabelPro("TextTicker", ticker.transform);
        tickerText.gameObject.AddComponent<RectTransform>().sizeDelta = new Vector2(300, 30);
        ScrollingText scrolling = ticker.AddComponent<ScrollingText>();
        scrolling.textMeshProComponent = tickerText;
        scrolling.scrollSpeed = 200;
    }

    static GameObject StatsView(string name, Transform parent, string title)
    {
        GameObject view = Make(name, parent);
        LanguageChangeItems texts = view.AddComponent<LanguageChangeItems>();
        // The title is the only text in the localization array. The six stat labels below are
        // created as children but stored in no field.
        texts.allText = new Text[] { Label(title, view.transform) };
        foreach (string stat in new string[] { "TextScore", "TextBestScore", "TextEnemiesKilled", "TextShots", "TextTotalTime", "TextWaves" })
        {
            Label(stat, view.transform);
        }
        // Views start hidden.
        view.SetActive(false);
        return view;
    }

    static GameObject Highscores(Transform parent)
    {
        GameObject panel = Make("PanelHighscores", parent);
        highscoresManager board = panel.AddComponent<highscoresManager>();
        board.LoadingContainer = Make("LoadingContainer", panel.transform);
        board.EmptyContainer = Make("EmptyContainer", panel.transform);
        board.scrolllistContentHighscore = Make("ContentHighscore", panel.transform);
        board.scrolllistContentLevels = Make("ContentLevels", panel.transform);
        board.TextHighscoreCurrentDate = LabelPro("TextHighscoreCurrentDate", panel.transform);
        // Each place row is its own prefab built by Row, and the four differ only in object name.
        board.buttonFirstPlace = EngineHost.Prefab(() => Row("ButtonFirstPlace"));
        board.buttonSecondPlace = EngineHost.Prefab(() => Row("ButtonSecondPlace"));
        board.buttonThirdPlace = EngineHost.Prefab(() => Row("ButtonThirdPlace"));
        board.buttonXPlace = EngineHost.Prefab(() => Row("ButtonXPlace"));
        board.buttonLevel = EngineHost.Prefab(() =>
        {
            // The level button prefab has a white Text child named "Text".
            Button button = MakeButton("ButtonLevel", null);
            Label("Text", button.transform).color = Color.white;
            return button.gameObject;
        });
        // An empty array, not null, so no level is excluded.
        board.levelsExcluded = new GameObject[0];
        board.selectedHighlightColor = Color.yellow;
        board.selectedTextColor = Color.black;
        // Closing only hides the panel. ButtonHighscores in the menu shows it again.
        MakeButton("ButtonCloseHighscores", panel.transform, () => panel.SetActive(false));
        panel.SetActive(false);
        return panel;
    }

    static GameObject Row(string name)
    {
        // A row has three TextMeshPro labels, for position, name and score, held by no field.
        GameObject row = Make(name, null);
        LabelPro("TextPosition", row.transform);
        LabelPro("TextName", row.transform);
        LabelPro("TextScore", row.transform);
        return row;
    }

    // ---- the level prefab ------------------------------------------------------------------------

    static GameObject Level()
    {
        GameObject level = Make("Level01", null);
        // The root is tagged "Level". The configuration's bundle and music names are the keys used
        // in the AudioManager bundles in BuildMain.
        level.tag = "Level";
        LevelConfiguration config = level.AddComponent<LevelConfiguration>();
        config.levelName = new LevelName { English = "The Border", Español = "La Frontera", Deutsch = "Die Grenze" };
        config.levelBundleName = "LEVEL_01";
        config.levelEnemiesBundleName = "LEVEL_01_ENEMIES";
        config.levelMusicName = "Level_01_Music";
        config.initialMessageTextName = "TextLevelInitialMessage";
        LevelController controller = level.AddComponent<LevelController>();
        // Level time is 1 minute and 0 seconds.
        controller.levelTimeMinutes = 1;
        controller.levelTimeSeconds = 0;
        controller.bannerShowAtStartHideAtGameOver = true;
        controller.levelCompletedSoundName = "Level_Completed";
        controller.gameOverSoundName = "Game_Over";
        controller.buttonFinishLevelSoundName = "Finish_Level";
        // Every position below is local to this root.
        Transform root = level.transform;

        // The ground box is 400 wide and 2 high, centred at y −1, so its top edge lies at y 0, one
        // unit under the barricades' centres at y 2 minus their half height of 3.
        Box(Make("Ground", root, 0, -1), 400, 2).gameObject.tag = "Ground";
        // Player assigns controller.player itself.
        GameObject player = Player(root, controller);

        // The rig sits at (10, 15), and its child camera sits 10 units behind it at local z −10
        // with orthographic size 20.
        GameObject levelCamera = Make("LevelCamera", root, 10, 15);
        levelCamera.AddComponent<CameraHandler>();
        levelCamera.AddComponent<cameraShake>();
        Camera camera = Make("Camera", levelCamera.transform).AddComponent<Camera>();
        camera.orthographicSize = 20;
        camera.transform.localPosition = new Vector3(0, 0, -10);
        controller.theCamera = levelCamera;

        // UI_Level/Panel with the timer, score, waves, stamina and buttons.
        Transform uiPanel = Make("Panel", Make("UI_Level", root).transform).transform;
        // Timer shares the object of the TMP label created for it.
        Timer timer = LabelPro("Timer", uiPanel).gameObject.AddComponent<Timer>();
        timer.textCountdownColor = Color.white;
        timer.textChronometerColor = Color.yellow;
        controller.textScore = LabelPro("TextScore", uiPanel, "0");
        controller.textWaves = LabelPro("TextWaves", uiPanel, "Wave");
        // staminaFuelFill is private, so reflection sets it; the fill object gets a RectTransform
        // for it.
        Set(controller, "staminaFuelFill", Make("StaminaFill", uiPanel).AddComponent<RectTransform>());
        controller.textLevelInitialMessage = Label("TextLevelInitialMessage", uiPanel);
        // The finish button ends the level on click. The camera buttons get no click listener and
        // act only through Hold below: pressing disables actions, releasing enables them again.
        controller.buttonFinishLevel = MakeButton("ButtonFinishLevel", uiPanel, controller.EndLevel);
        controller.buttonMoveCameraLeft = MakeButton("ButtonMoveCameraLeft", uiPanel);
        controller.buttonMoveCameraRight = MakeButton("ButtonMoveCameraRight", uiPanel);
        Hold(controller.buttonMoveCameraLeft, controller.disableActionsWhenButtonLeft, controller.enableActionsWhenButtonsReleasedLeft);
        Hold(controller.buttonMoveCameraRight, controller.disableActionsWhenButtonRight, controller.enableActionsWhenButtonsReleasedRight);
        GameObject banner = Make("WavesBanner", uiPanel);
        Animator bannerAnimator = banner.AddComponent<Animator>();
        // The banner holds both the Animator and the AutoTypeText. The spawner later receives
        // both, the animator as wavesAnimationInPanel and the typed text as wavesAnimationText.
        AutoTypeText typing = banner.AddComponent<AutoTypeText>();
        typing.textComponent = LabelPro("TextWavesBanner", banner.transform);
        banner.SetActive(false);

        GameObject timelines = Make("Timelines", root);
        TimelineController timeline = timelines.AddComponent<TimelineController>();
        timeline.director = timelines.AddComponent<PlayableDirector>();
        // The array order is start, win, lose, lasting 3, 2 and 2 seconds.
        timeline.timelines = new TimelineAsset[] { Timeline("Level01_Start", 3), Timeline("Level01_Win", 2), Timeline("Level01_Lose", 2) };
        controller.timeline = timeline;

        GameObject points = Make("MovePoints", root);
        movePoints move = points.AddComponent<movePoints>();
        // The points sit at x −15 and 15, y 2, each with a solid circle collider of radius 2.
        move._movePoints = new GameObject[] { Make("MovePointLeft", points.transform, -15, 2), Make("MovePointRight", points.transform, 15, 2) };
        foreach (GameObject point in move._movePoints)
        {
            point.AddComponent<CircleCollider2D>().radius = 2;
        }
        controller.movePoints = move;

        LoseManager lose = Make("LoseManager", root).AddComponent<LoseManager>();
        // The barricades stand at x 20 and 35 and the trees at x 45 and 50, all between the player
        // at x 0 and the spawn points at x 70.
        lose.objectsToLose = new GameObject[] { Barricade(root, "Barricade", 20), Barricade(root, "Barricade (1)", 35) };
        lose.trees = new GameObject[] { Make("Tree", root, 45, 3), Make("Tree (1)", root, 50, 3) };
        controller.loseManager = lose;

        SpawnController spawner = Make("Spawner", root).AddComponent<SpawnController>();
        spawner.LevelParent = level;
        // The spawner and the controller share one LoseManager.
        spawner.loseManager = lose;
        spawner.TextWavesTitle = "TextWavesTitle";
        spawner.wavesAnimationInPanel = bannerAnimator;
        spawner.wavesAnimationText = typing.textComponent;
        spawner.spawnPointsGround = new GameObject[] { Make("SpawnPointGround", root, 70, 3) };
        // Both spawn points are at x 70. The air point is 22 units above the ground point.
        spawner.spawnPointsAir = new GameObject[] { Make("SpawnPointAir", root, 70, 25) };
        // The soldier prefab is built once, so enemyPrefabs and the configuration entry hold the
        // same object.
        GameObject soldier = EngineHost.Prefab(Soldier);
        spawner.enemyPrefabs = new GameObject[] { soldier };
        spawner.enemiesPrefabsConfigurations = new SpawnEnemiesConfig[] {
            new SpawnEnemiesConfig { enemyPrefab = soldier, showInWave = 1, initialConfig = new EnemyInitialConfig { health = 50, speedRange = new MinMaxRange { rangeStart = 2, rangeEnd = 4 }, fearProbability = 30 } } };
        // With autoStart off, the run is 3 waves of 2 enemies each, spawned 2 seconds apart after
        // a 2-second initial delay, with no bosses.
        spawner.autoStart = false;
        spawner.totalWaves = 3;
        spawner.noBosses = true;
        spawner.initialStartDelay = 2;
        spawner.enemiesPerWave = 2;
        spawner.enemyWaveSpawnInterval = 2;
        controller.spawnController = spawner;

        // Guardian returns its minimap camera object, not the guardian. These two objects, at x
        // −30 and 50, are what the tutorial receives.
        GameObject minimapLeft = Guardian(root, "GuardianLeft", -30);
        GameObject minimapRight = Guardian(root, "GuardianRight", 50);

        GameObject tutorialObject = Make("Tutorial", uiPanel);
        tutorialObject.AddComponent<Image>();
        TutorialScript tutorial = tutorialObject.AddComponent<TutorialScript>();
        tutorial.graphicRaycaster = tutorialObject.AddComponent<GraphicRaycaster>();
        tutorial.levelController = controller;
        tutorial.spawnController = spawner;
        tutorial.loseManager = lose;
        tutorial.minimapLeft = minimapLeft;
        tutorial.minimapRight = minimapRight;
        // The tutorial holds the controller, spawner, lose manager and both minimaps, and
        // stopTimeScale is set on it.
        tutorial.stopTimeScale = true;
        tutorial.panels = new GameObject[7];
        Text[] tutorialTexts = new Text[7];
        // Seven panels, numbered from 1 in their names, each with a text and a close button. Every
        // close button calls the same ButtonClosePanelTutorial.
        for (int i = 0; i < 7; i++)
        {
            tutorial.panels[i] = Make("PanelTutorial" + (i + 1), tutorialObject.transform);
            tutorialTexts[i] = Label("TextTutorial" + (i + 1), tutorial.panels[i].transform);
            MakeButton("ButtonCloseTutorial" + (i + 1), tutorial.panels[i].transform, tutorial.ButtonClosePanelTutorial);
        }
        // The texts keep panel order in the localization array.
        tutorialObject.AddComponent<LanguageChangeItems>().allText = tutorialTexts;
        return level;
    }

    static GameObject Player(Transform root, LevelController controller)
    {
        // The player stands at (0, 3) with a solid box of 6 by 4. The controller's reference is
        // set before the children exist.
        GameObject player = Make("Player", root, 0, 3);
        player.tag = "Player";
        player.AddComponent<Animator>();
        Box(player, 6, 4);
        Player script = player.AddComponent<Player>();
        controller.player = player;

        // The graphics children are empty transforms that only give the hierarchy its names.
        Transform graphics = Make("graphics", player.transform).transform;
        Make("detail", Make("head", graphics, 0, 1).transform);
        Make("body", graphics);

        GameObject arm = Make("PlayerArmRotation", player.transform, 0, 1);
        Make("graphics", arm.transform);
        // The fire point sits 1 unit along the arm's local x and is turned −90 degrees about z, so
        // it rotates with PlayerArmRotation.
        GameObject firePoint = Make("PlayerWeaponFirePoint", arm.transform, 1, 0);
        firePoint.transform.localRotation = Quaternion.Euler(0, 0, -90);

        GameObject hook = Make("Hook", player.transform, 0, 3);
        Rigidbody2D rbHook = hook.AddComponent<Rigidbody2D>();
        // The hook is a kinematic body at the same local spot, (0, 3), as the pointer.
        rbHook.isKinematic = true;

        GameObject pointer = Make("PlayerPointer", player.transform, 0, 3);
        pointer.AddComponent<SpriteRenderer>();
        // The pointer's circle collider has radius 1.5, and drag is limited to 4 units with force
        // 30.
        pointer.AddComponent<CircleCollider2D>().radius = 1.5f;
        PointingController pointing = pointer.AddComponent<PointingController>();
        pointing.rbHook = rbHook;
        pointing.firepoint = firePoint.transform;
        pointing.WeaponRotation = arm;
        pointing.force = 30;
        pointing.maxDragDistance = 4;
        pointing.ammoPrefab = EngineHost.Prefab(Ammo);
        // The shoot and denied sounds are all in the LEVEL_01 bundle.
        pointing.shootAudioNames = new string[] { "Shoot_1", "Shoot_2" };
        pointing.shootDeniedAudioNames = new string[] { "Shoot_Denied_1", "Shoot_Denied_2" };
        pointing.cameraShakeAmount = 0.5f;
        pointing.cameraShakeLenght = 0.2f;
        pointing.wasteSpeed = 0.34f;

        // The Player script is given the same three objects the PointingController uses.
        script.PlayerArmRotation = arm;
        script.PlayerPointer = pointer;
        script.PlayerWeaponFirePoint = firePoint;
        return player;
    }

    static GameObject Barricade(Transform root, string name, float x)
    {
        // The barricade is centred at y 2 with a solid 6 by 6 box.
        GameObject barricade = Make(name, root, x, 2);
        Box(barricade, 6, 6);
        // Two hits: the first wave's two soldiers break through a player who does not shoot.
        barricade.AddComponent<Barricade>().hitsToEliminate = 2;
        return barricade;
    }

    static GameObject Guardian(Transform root, string name, float x)
    {
        GameObject guardianObject = Make(name, root, x, 0);
        // The checker is a 20 by 20 trigger box centred 5 units above the guardian.
        GameObject checker = Make("checker", guardianObject.transform, 0, 5);
        Box(checker, 20, 20, true);
        GameObject minimap = Make("MiniMapCamera", guardianObject.transform);
        // The minimap camera starts disabled.
        minimap.AddComponent<Camera>().enabled = false;
        Guardian guardian = guardianObject.AddComponent<Guardian>();
        guardian.checker = checker;
        guardian.cameraMiniMap = minimap;
        return minimap;
    }

    static GameObject Ammo()
    {
        GameObject ammo = Make("Ammo", null);
        ammo.tag = "Ammo";
        // Ammo is tagged "Ammo" with damage 25, a body left at default settings and a circle
        // collider of radius 0.5.
        ammo.AddComponent<Ammo>().damage = 25;
        ammo.AddComponent<Rigidbody2D>();
        ammo.AddComponent<CircleCollider2D>().radius = 0.5f;
        return ammo;
    }

    static GameObject Soldier()
    {
        GameObject soldier = Make("Soldier", null);
        // The soldier is tagged "Enemy", with a body at default settings and a solid 2 by 4 box.
        soldier.tag = "Enemy";
        soldier.AddComponent<Rigidbody2D>();
        Box(soldier, 2, 4);
        soldier.AddComponent<Animator>();
        SpriteRenderer sprite = soldier.AddComponent<SpriteRenderer>();

        enemy stats = soldier.AddComponent<enemy>();
        // name here is the enemy component's own field, of type GameCharacterNameEnum, not the
        // object's name.
        stats.name = GameCharacterNameEnum.Soldier;
        stats.category = EnemyCategoryEnum.Ground;
        stats.speedRange = new MinMaxRange { rangeStart = 2, rangeEnd = 4 };
        // topSpeed 3 lies inside the 2 to 4 speed range, and talk frequency runs from 5 to 15.
        stats.topSpeed = 3;
        stats.fearProbability = 30;
        stats.damageSoundsNames = new string[] { "Enemy_Damage" };
        stats.deadSoundsNames = new string[] { "Enemy_Dead" };
        stats.talksSoundNames = new string[] { "Enemy_Talk_1", "Enemy_Talk_2" };
        stats.talkMinFrequency = 5;
        stats.talkMaxFrequency = 15;
        stats.textColor = Color.yellow;
        stats.scoreAnim = EngineHost.Prefab(() =>
        {
            GameObject popup = Make("ScorePopup", null);
            Label("Text", Make("Panel", popup.transform).transform);
            return popup;
        });

        GameObject sight = Make("Sight", soldier.transform);
        // The sight trigger box is 40 by 20. LineOfSightEnd sits 20 units ahead, at the box's
        // right edge.
        Box(sight, 40, 20, true);
        EnemySenses senses = sight.AddComponent<EnemySenses>();
        senses.areaX = Make("AreaX", sight.transform).transform;
        senses.areaY = Make("AreaY", sight.transform).transform;
        senses.areaXY = Make("AreaXY", sight.transform).transform;
        // spr and lineOfSightEnd are private and set by reflection. spr is the soldier root's
        // SpriteRenderer, not one on Sight.
        Set(senses, "spr", sprite);
        Set(senses, "lineOfSightEnd", Make("LineOfSightEnd", sight.transform, 20, 0).transform);

        // The ragdoll parts rest until death: kinematic, their joint and collider off.
        GameObject head = Make("head", soldier.transform, 0, 1.5f);
        head.AddComponent<SpriteRenderer>();
        head.AddComponent<Rigidbody2D>().isKinematic = true;
        head.AddComponent<CircleCollider2D>().enabled = false;
        head.AddComponent<HingeJoint2D>().enabled = false;
        GameObject body = Make("body", soldier.transform);
        body.AddComponent<SpriteRenderer>();
        body.AddComponent<Rigidbody2D>().isKinematic = true;
        // Box returns the collider, and it is disabled immediately.
        Box(body, 2, 3).enabled = false;

        // bodyParts lists the head first, then the body.
        soldier.AddComponent<Soldier>().bodyParts = new GameObject[] { head, body };
        return soldier;
    }
}
