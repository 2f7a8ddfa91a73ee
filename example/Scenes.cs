/*
 * Builds every scene object in code and registers the builders with Host as Main and
 * Level0..Level7. BuildMain creates the managers, cameras, ground, cells and launchers, then hands
 * off to BuildUi, which builds the HUD, header, boost buttons and tutorial, and through
 * BuildDialogs the dialog windows. BuildLevel builds one castle. Small helpers create objects at
 * local positions and add components, and Apply overwrites a component's fields from an embedded
 * JSON resource. Many fields point at objects made earlier, so the order of steps matters: Enviro
 * must exist before BuildUi runs, and the dialogs before the tutorial looks up the boosters shop.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json.Nodes;
using Cinemachine;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Builds the game's scenes as the editor would hold them: the main scene with every component
/// wired, and the castle levels Level0..Level7. Art is blank: a model is an object with a
/// MeshRenderer and no mesh. Inspector values come from src/Settings.
/// </summary>
public static class Scenes
{
    /// <summary>
    /// Cells and Launchers size the arrays given to GameController. Levels is the number of castle
    /// scenes registered.
    /// </summary>
    public const int Cells = 15, Launchers = 10, Levels = 8;
    /// <summary>
    /// Ground is put on this layer, and the cells and CameraDrag get the mask 1 &lt;&lt; 8 = 256
    /// built from it.
    /// </summary>
    const int PlaneLayer = 8;

    public static void Register()
    {
        Host.RegisterScene("Main", BuildMain);
        for (int i = 0; i < Levels; i++)
        {
            // A C# for-loop variable is shared by all iterations. Capturing i directly would make
            // every lambda build level 8; the per-iteration copy gives Level3 the value 3.
            int level = i;
            Host.RegisterScene("Level" + level, () => BuildLevel(level));
        }
    }

    /// <summary>Applies the inspector values kept in src/Settings/TYPE.json under the object's key.</summary>
    static void Apply(Component c, string key = null)
    {
        // Loads the resource "Settings/<component type name>.json" from GameController's assembly
        // and takes the property named by key, or by the object's name when key is null. That
        // property is re-serialised and written over the component's fields. For example,
        // Apply(gc) reads GameController.json under "GameController". A key such as
        // "Level2/Phase0" is looked up as one literal property name, not as a path.
        using (Stream s = typeof(GameController).Assembly.GetManifestResourceStream("Settings/" + c.GetType().Name + ".json"))
        using (StreamReader reader = new StreamReader(s))
            JsonUtility.FromJsonOverwrite(JsonNode.Parse(reader.ReadToEnd())[key ?? c.name].ToJsonString(), c);
    }

    /// <summary>
    /// SetParent with worldPositionStays false keeps the local values, so position is relative to
    /// the parent. A null parent makes a root object.
    /// </summary>
    static GameObject Obj(string name, Transform parent, Vector3 position = default(Vector3), bool active = true)
    {
        GameObject go = new GameObject(name);
        go.transform.SetParent(parent, false);
        go.transform.localPosition = position;
        go.SetActive(active);
        return go;
    }

    /// <summary>
    /// Same as Obj but with a RectTransform, for UI elements. x and y are local offsets from the
    /// parent.
    /// </summary>
    static GameObject Ui(string name, Transform parent, float x = 0, float y = 0, bool active = true)
    {
        GameObject go = new GameObject(name, typeof(RectTransform));
        go.transform.SetParent(parent, false);
        go.transform.localPosition = new Vector3(x, y, 0);
        go.SetActive(active);
        return go;
    }

    static T Add<T>(GameObject go) where T : Component { return go.AddComponent<T>(); }

    static Text Label(string name, Transform parent, string text = "", float x = 0, float y = 0, bool active = true)
    {
        // The label is its own UI object, so its name is what ConsolePlayer's text report shows.
        Text t = Add<Text>(Ui(name, parent, x, y, active));
        t.text = text;
        return t;
    }

    static Image Picture(string name, Transform parent, float x = 0, float y = 0, bool active = true)
    {
        return Add<Image>(Ui(name, parent, x, y, active));
    }

    /// <summary>
    /// The Image is added before the Button. The persistent listener is only wired when a target is
    /// given; callers that pass null wire it later or leave the button without one. A caption
    /// becomes a child label named name + "Label".
    /// </summary>
    static Button Btn(string name, Transform parent, UnityEngine.Object target, string method, float x = 0, float y = 0, string caption = null)
    {
        GameObject go = Ui(name, parent, x, y);
        Add<Image>(go);
        Button b = Add<Button>(go);
        if (target != null)
            b.onClick.AddPersistentListener(target, method);
        if (caption != null)
            Label(name + "Label", go.transform, caption);
        return b;
    }

    static UIBar Bar(string name, Transform parent, string prefix, float x, float y, bool anim = false)
    {
        GameObject go = Ui(name, parent, x, y);
        // UIBarAnim must convert to UIBar for this to compile. BuildDialogs later casts the
        // crystals bar back to UIBarAnim, so that bar has to be built with anim true.
        UIBar bar = anim ? Add<UIBarAnim>(go) : Add<UIBar>(go);
        bar.label = Label(name + "Label", go.transform);
        bar.prefix = prefix;
        return bar;
    }

    static GameObject Model(string name, Transform parent, Vector3 position = default(Vector3))
    {
        GameObject go = Obj(name, parent, position);
        // A MeshRenderer with no mesh, so the object renders nothing.
        Add<MeshRenderer>(go);
        return go;
    }

    static BoxCollider Box(GameObject go, Vector3 center, Vector3 size)
    {
        // center and size are local to the object. For example, a centre y of 0.5 with a height of
        // 1 spans local y 0 to 1.
        BoxCollider box = Add<BoxCollider>(go);
        box.center = center;
        box.size = size;
        return box;
    }

    static void BuildMain()
    {
        Add<EventManager>(new GameObject("EventManager"));
        Add<EventSystem>(new GameObject("EventSystem"));

        // Blank art kept as prefabs under an inactive holder, as assets are.
        Transform prefabs = new GameObject("Prefabs").transform;
        // Objects under this inactive holder are never active in the hierarchy, so ConsolePlayer's
        // walks never reach them.
        prefabs.gameObject.SetActive(false);

        GameObject gcObject = new GameObject("GameController");
        // GameController, CastleManager, RocketManager, BoosterManager and InAppManager share one
        // object. Later steps fetch CastleManager back with GetComponent.
        GameController gc = Add<GameController>(gcObject);
        CastleManager castleManager = Add<CastleManager>(gcObject);
        RocketManager rocketManager = Add<RocketManager>(gcObject);
        BoosterManager boosterManager = Add<BoosterManager>(gcObject);
        InAppManager inAppManager = Add<InAppManager>(gcObject);
        Apply(gc);
        Apply(rocketManager);
        Apply(boosterManager);
        Apply(inAppManager);
        // rocketData is only filled by the Apply call above, so the loop must come after it. Each
        // entry gets its own prefab named "Rocket" plus its level.
        foreach (RocketData data in rocketManager.rocketData)
        {
            GameObject model = Obj("Rocket" + data.level, prefabs);
            Add<Rocket>(model).body = Model("Body", model.transform);
            data.model = model;
        }
        foreach (BoostersType type in Enum.GetValues(typeof(BoostersType)))
            boosterManager.m_boostersIcon.Add(new Sprite { name = type + "Icon" });
        foreach (InAppData data in inAppManager.inAppsData)
            data.icon = new Sprite { name = data.id };

        GameObject adObject = new GameObject("AdManager");
        // The ad manager and its provider live on the same object.
        Add<AdManager>(adObject).adProvider = Add<AdInCubeAdProvider>(adObject);
        Add<AnalyticsEventListener>(new GameObject("AnalyticsEventListener"));

        AudioManager audioManager = Add<AudioManager>(new GameObject("AudioManager"));
        Apply(audioManager);
        foreach (Sound sound in audioManager.sounds)
            sound.clip = new AudioClip { name = sound.name };

        // Cameras: the main camera follows the live virtual camera, which rides a dolly.
        GameObject mainCamera = Obj("Main Camera", null, new Vector3(0, 14, -16));
        // Camera.main finds the camera by this tag, and ConsolePlayer relies on it for screen
        // points and the camera report.
        mainCamera.tag = "MainCamera";
        Add<Camera>(mainCamera);
        Add<CinemachineBrain>(mainCamera);
        Add<FOVFixer>(mainCamera);
        // The UI camera is a separate root object with no position set.
        gc.uiCamera = Add<Camera>(new GameObject("UICamera"));
        CinemachineSmoothPath path = Add<CinemachineSmoothPath>(new GameObject("Dolly"));
        // The first waypoint equals the main camera's start position. The path climbs 6 up and 6
        // back at each step.
        path.m_Waypoints = new[] { new Vector3(0, 14, -16), new Vector3(0, 20, -22), new Vector3(0, 26, -28) };
        GameObject vcam = Obj("CM vcam", new GameObject("CameraRig").transform);
        // This is the field of view the camera report starts from.
        Add<CinemachineVirtualCamera>(vcam).m_Lens.FieldOfView = 60;
        Add<CinemachineTrackedDolly>(vcam).m_Path = path;
        Add<CameraManager>(vcam);

        // The world: castles turn in on Enviro; cells and launchers stand on the ground.
        castleManager.enviro = Obj("Enviro", null, new Vector3(0, 0, 60)).transform;
        GameObject ground = Obj("Ground", null);
        ground.layer = PlaneLayer;
        // The collider's top face is at y 0 and it covers x -8..8 and z 0..32, which holds every
        // cell and launcher position below.
        Box(ground, new Vector3(0, -0.5f, 16), new Vector3(16, 1, 32));
        GameObject background = Obj("Background", null);
        // A wide collider far behind the castle, 400 × 200 at z 110.
        Box(background, new Vector3(0, 40, 110), new Vector3(400, 200, 1));
        Add<CameraDrag>(background).planeLayer = 1 << PlaneLayer;
        GameObject light = Obj("Directional Light", null);
        GameObject platform = Model("Platform", null, new Vector3(0, -1, 14));
        Add<ShakePlatform>(platform);
        Flicker flicker = Add<Flicker>(Obj("Beacon", null, new Vector3(8, 2, 24)));
        flicker.targetColor = Color.red;
        flicker.time = 0.5f;

        Transform cellsRoot = Obj("Cells", null).transform;
        gc.cells = new CellPlace[Cells];
        for (int i = 0; i < Cells; i++)
        {
            // Three columns at x -3, 0, 3 and five rows from z 16 down to 4. For example, i = 7
            // gives x (1 - 1) * 3 = 0 and z 16 - 2 * 3 = 10.
            GameObject place = Obj("Cell" + i, cellsRoot, new Vector3((i % 3 - 1) * 3, 0, 16 - i / 3 * 3));
            gc.cells[i] = Add<CellPlace>(place);
            GameObject pad = Obj("Pad", place.transform);
            Cell cell = Add<Cell>(pad);
            // The Pad collider is what taps and drags on "CellN" aim at, and its centre sits 0.5
            // above the ground.
            Box(pad, new Vector3(0, 0.5f, 0), new Vector3(2, 1, 2));
            Obj("Rocket", pad.transform, new Vector3(0, 1, 0));
            cell.capsule = Model("Capsule", pad.transform, Vector3.zero);
            // The capsule starts hidden.
            cell.capsule.SetActive(false);
            cell.PSMerge = Add<ParticleSystem>(Obj("MergeParticles", pad.transform));
            // The empty effect is parented to the place, not to the pad like the merge effect.
            cell.PSEmpty = Add<ParticleSystem>(Obj("EmptyParticles", place.transform));
            cell.planeLayer = 1 << PlaneLayer;
            gc.cells[i].cell = cell;
        }

        Transform launchersRoot = Obj("Launchers", null).transform;
        gc.launchers = new Launcher[Launchers];
        for (int i = 0; i < Launchers; i++)
        {
            // Two rows of five at x -7, -3.5, 0, 3.5, 7 and z 22 or 28. For example, i = 6 gives x
            // (1 - 2) * 3.5 = -3.5 and z 22 + 6 = 28.
            GameObject launcherPlatform = Obj("LauncherPlatform" + i, launchersRoot, new Vector3((i % 5 - 2) * 3.5f, 0, 22 + i / 5 * 6));
            GameObject launcherObject = Model("Launcher" + i, launcherPlatform.transform);
            Box(launcherObject, new Vector3(0, 0.5f, 0), new Vector3(1.5f, 1, 1.5f));
            gc.launchers[i] = Add<Launcher>(launcherObject);
            // The pool sits on the platform, one level above the Launcher component on its model
            // child.
            gc.launchers[i].pool = Add<RocketPool>(launcherPlatform);
        }
        gc.laserStrike = Add<LaserStrike>(new GameObject("Laser"));

        // BuildUi needs Enviro, the cells and the light already built, so it runs last.
        BuildUi(gc, rocketManager, light, platform, prefabs);
    }

    static void BuildUi(GameController gc, RocketManager rocketManager, GameObject light, GameObject platform, Transform prefabs)
    {
        GameObject ui = new GameObject("UI", typeof(RectTransform));
        ((RectTransform)ui.transform).sizeDelta = new Vector2(Screen.width, Screen.height);
        Add<Canvas>(ui);
        UIController uic = Add<UIController>(ui);
        DialogManager dm = Add<DialogManager>(ui);
        gc.DialogManager = dm;
        uic.alertColor = new Color(1, 0.3f, 0.3f, 0.6f);
        uic.alertColorDisable = new Color(0.5f, 0.5f, 0.5f, 0.6f);
        uic.buyButtonColor = Color.white;

        Transform layout = Ui("PortraitLayout", ui.transform).transform;
        uic.portraitLayout = Add<Layout>(layout.gameObject);
        // The landscape layout starts inactive, so the portrait layout is the one shown.
        uic.landscapeLayout = Add<Layout>(Ui("LandscapeLayout", ui.transform, 0, 0, false));

        // HUD: footer, HP bar, boost buttons, hidden under a dialog (m_UI); the header with the
        // coins and crystals bars stays shown beside it, locked as the HUD is.
        GameObject hud = Ui("HUD", layout);
        InGameUI inGameUI = Add<InGameUI>(hud);
        dm.m_UI = hud;
        dm.m_light = light;
        dm.m_platform = platform;
        // The HUD's canvas group goes into the dialog manager's disabled list.
        dm.m_needDisabled.Add(Add<CanvasGroup>(hud));

        Transform header = Ui("Header", layout, 0, 880).transform;
        dm.m_needDisabled.Add(Add<CanvasGroup>(header.gameObject));
        uic.inGameUIHeader = header.gameObject;
        UIPosition headerPosition = Add<UIPosition>(header.gameObject);
        // Both header anchors sit in the HUD: the default one at y 880 and the notch one 60 lower
        // at 820.
        headerPosition.def = (RectTransform)Ui("HeaderPosition", hud.transform, 0, 880).transform;
        headerPosition.iphoneX = (RectTransform)Ui("HeaderPositionNotch", hud.transform, 0, 820).transform;
        inGameUI.coinsBar = Bar("CoinsBar", header, "Coins: ", -300, 0);
        Add<Animator>(inGameUI.coinsBar.gameObject);
        // Only the crystals bar is built as an animated bar, which InAppPurchaseResult needs when
        // it casts m_crystalBar.
        inGameUI.crystalBar = Bar("CrystalsBar", header, "Crystals: ", 300, 0, true);
        // Persistent listeners name their method as a string, so "GoToCrystalsShop" must match a
        // GameController method exactly.
        UIButton crystalsShopButton = Add<UIButton>(Btn("btnCrystalsShop", header, gc, "GoToCrystalsShop", 450, 0, "+").gameObject);
        // The level display is a plain Text label, not a UIBar.
        inGameUI.levelBar = Label("LevelLabel", header, "", 0, 0);
        inGameUI.dpsBar = Bar("DpsBar", header, "DPS: ", 0, -80);
        Btn("btnMute", header, gc, "Mute", -450, -80, "Sound");
        BoosterCheker boostChecker = Add<BoosterCheker>(Ui("DamageBoostState", header, 300, -80));
        boostChecker.icon = Picture("BoostIcon", boostChecker.transform);
        boostChecker.label = Label("BoostLabel", boostChecker.transform, "Damage x2");
        Button boostPanel = Btn("BoostPanel", header, gc, "GoToBoostersShop", 0, -160);
        // The suffix array is indexed by the enum value, so each BoostersType must be 0, 1 or 2.
        // Those values also set the x offsets of -200, 0 and 200.
        string[] panelSuffix = { "", " %", " %" };
        foreach (BoostersType type in Enum.GetValues(typeof(BoostersType)))
        {
            BoosterPanel panel = Add<BoosterPanel>(Ui(type + "Booster", boostPanel.transform, ((int)type - 1) * 200, 0));
            panel.m_type = type;
            panel.sufix = panelSuffix[(int)type];
            panel.m_label = Label(type + "BoosterLabel", panel.transform);
        }

        GameObject hpObject = Ui("BuildingHP", hud.transform, 0, 700);
        uic.buildingHP = hpObject;
        inGameUI.hpBar = Bar("HpBar", hpObject.transform, "HP: ", 0, 0);
        // The HP bar is set to show its maximum value.
        inGameUI.hpBar.showMaxValue = true;
        inGameUI.hpBar.progressBar = Picture("HpFill", hpObject.transform);
        FollowObject follow = Add<FollowObject>(Ui("BuildingMarker", hud.transform));
        // Reading Enviro here is why BuildMain sets castleManager.enviro before calling BuildUi.
        follow.target = gc.GetComponent<CastleManager>().enviro.gameObject;
        follow.damp = 5;
        ModelHider hider = Add<ModelHider>(Ui("ShopSign", hud.transform, 0, 600));
        hider.model = Picture("ShopSignImage", hider.transform).gameObject;
        hider.topBorder = Ui("ShopSignTop", hud.transform, 0, -900);
        // The two shop-sign borders sit 60 apart at y -900 and -960.
        hider.bottomBorder = Ui("ShopSignBottom", hud.transform, 0, -960);

        Transform footer = Ui("Footer", hud.transform, 0, -850).transform;
        uic.inGameUIFooter = footer.gameObject;
        // The 3D footer starts hidden at the same height as the footer.
        uic.inGameUIFooter3D = Ui("Footer3D", hud.transform, 0, -850, false);
        Button buy = Btn("btnBuyRocket", footer, rocketManager, "NewDefaultRocket", 0, 0);
        UIButton buyButton = Add<UIButton>(buy.gameObject);
        inGameUI.rocketPriceLabel = Label("RocketPrice", buy.transform);
        // The buy button is the UI's first selected object.
        uic.firstSelected = buy.gameObject;
        Button shop = Btn("btnShop", footer, gc, "GoToShop", -300, 0, "Shop");
        inGameUI.rocketForAdAvailableBadge = Ui("AdRocketBadge", shop.transform, 60, 60);
        Label("AdRocketBadgeLabel", inGameUI.rocketForAdAvailableBadge.transform, "Free rocket!");
        Button upgrade = Btn("btnUpgrade", footer, gc, "GoToBoostersShop", 300, 0, "Upgrade");
        Btn("btnMerge", footer, gc, "onMergeRocket", -450, 150, "Merge");
        Btn("btnLaser", footer, gc, "onLaserShot", 450, 150, "Laser");

        // Btn is given no target because the DamageBoostForAd component does not exist yet. Its
        // listener is added two steps below, once the component is on the button.
        Button damageBoost = Btn("btnDamageBoost", hud.transform, null, null, -450, 400);
        DamageBoostForAd damageBoostForAd = Add<DamageBoostForAd>(damageBoost.gameObject);
        Add<CanvasGroup>(damageBoost.gameObject);
        damageBoost.onClick.AddPersistentListener(damageBoostForAd, "ShowAd");
        damageBoostForAd.icon = Label("DamageBoostCaption", damageBoost.transform, "x2 damage for a video").gameObject;
        // The timer and fill start hidden, while the caption is visible.
        damageBoostForAd.timer = Label("DamageBoostTimer", damageBoost.transform, "", 0, 0, false);
        damageBoostForAd.BoostIndicator = Picture("DamageBoostFill", damageBoost.transform, 0, 0, false);
        damageBoostForAd.Bkg = damageBoost.GetComponent<Image>();
        damageBoostForAd.NormalsSprite = new Sprite { name = "BoostNormal" };
        damageBoostForAd.ActivatedSprite = new Sprite { name = "BoostActive" };

        Button launchBoost = Btn("btnLaunchBoost", hud.transform, null, null, 540, 250);
        Add<CanvasGroup>(launchBoost.gameObject);
        LaunchTimeBoostForAd launchBoostForAd = Add<LaunchTimeBoostForAd>(launchBoost.gameObject);
        // The launch boost reads its settings from JSON; the damage boost does not.
        Apply(launchBoostForAd);
        launchBoost.onClick.AddPersistentListener(launchBoostForAd, "ShowAd");
        launchBoostForAd.icon = Label("LaunchBoostCaption", launchBoost.transform, "x2 launches for a video").gameObject;
        launchBoostForAd.timerText = Label("LaunchBoostTimer", launchBoost.transform, "", 0, 0, false);
        launchBoostForAd.BoostIndicator = Picture("LaunchBoostFill", launchBoost.transform, 0, 0, false);
        launchBoostForAd.Bkg = launchBoost.GetComponent<Image>();
        // Both ad-boost buttons share the same two sprite objects.
        launchBoostForAd.NormalsSprite = damageBoostForAd.NormalsSprite;
        launchBoostForAd.ActivatedSprite = damageBoostForAd.ActivatedSprite;

        // The debug panel and cheats, hidden in a release.
        GameObject debugPanel = Ui("DebugPanel", hud.transform);
        DebugUtils debug = Add<DebugUtils>(debugPanel);
        debug.fps = Label("FpsLabel", debugPanel.transform);
        debug.trL_t = Label("BlurLabel", debugPanel.transform);
        debug.light = light;
        debug.platform = platform;
        debug.building = gc.GetComponent<CastleManager>().enviro.gameObject;
        Cheats cheats = Add<Cheats>(debugPanel);
        cheats.moneyButton = Btn("btnGiveMoney", debugPanel.transform, cheats, "GiveMoney").gameObject;
        cheats.resetButton = Btn("btnReset", debugPanel.transform, cheats, "Reset").gameObject;
        // The debug panel is the only object listed for hiding in a release build.
        inGameUI.hideInRelease = new[] { debugPanel };

        // The "No more slots" warning starts hidden.
        GameObject warning = Ui("NoMoreSlots", layout, 0, 0, false);
        Add<CanvasGroup>(warning);
        Apply(Add<TimerHider>(warning));
        Label("NoMoreSlotsLabel", warning.transform, "No more slots!");
        uic.noMoreRocketSlotsWarning = warning;

        GameObject popUps = Ui("DamagePopUps", layout);
        DamagePopUpsController popUpsController = Add<DamagePopUpsController>(popUps);
        // One inactive pop-up serves as the single entry in the pool.
        GameObject popUp = Ui("Popup", popUps.transform, 0, 0, false);
        DamagePopUp damagePopUp = Add<DamagePopUp>(popUp);
        damagePopUp.label = Add<TextMeshProUGUI>(popUp);
        damagePopUp.velocity = new Vector3(0, 3, 0);
        Apply(Add<Disabler>(popUp));
        popUpsController.popUpPool.Add(damagePopUp);
        uic.portraitLayout.damagePopUps = popUpsController;

        Transform dialogs = Ui("Dialogs", layout).transform;
        Add<DialogList>(dialogs.gameObject);
        dm.m_dialogsPortrait = dialogs.GetComponent<DialogList>();
        // The landscape dialog list is a component added to the landscape layout itself, with no
        // dialogs built under it.
        dm.m_dialogsLandscape = uic.landscapeLayout.gameObject.AddComponent<DialogList>();
        // The wait screen starts hidden. ConsolePlayer reports it when it is active.
        dm.m_waitScreen = Ui("WaitScreen", layout, 0, 0, false);
        Label("WaitLabel", dm.m_waitScreen.transform, "Please wait...");
        // The dialogs must exist before the tutorial looks up the boosters shop below.
        BuildDialogs(gc, dialogs, inGameUI, prefabs);

        GameObject tutorialObject = Ui("Tutorial", layout);
        Tutorial tutorial = Add<Tutorial>(tutorialObject);
        uic.tutorial = tutorialObject;
        // ConsolePlayer's report finds the tutorial finger by this exact name.
        GameObject finger = Ui("Finger", tutorialObject.transform);
        Add<Image>(finger);
        Add<Animator>(finger);
        tutorial.finger = finger;
        tutorial.buyButton = buyButton;
        tutorial.shopButton = Add<UIButton>(shop.gameObject);
        tutorial.upgradeButton = Add<UIButton>(upgrade.gameObject);
        tutorial.boostPanel = boostPanel;
        tutorial.crystalsShopButton = crystalsShopButton;
        // These markers repeat the buy button's (0, 0) and the upgrade button's (300, 0) footer
        // positions.
        tutorial.buyButtonPos = Ui("BuyButtonPos", footer, 0, 0);
        tutorial.upgradeButtonPos = Ui("UpgradeButtonPos", footer, 300, 0);
        tutorial.laserTutorial = Ui("LaserTutorial", tutorialObject.transform, 450, -700, false);
        Label("LaserTutorialLabel", tutorial.laserTutorial.transform, "Tap the laser!");
        // Passing true includes inactive objects; every dialog starts inactive, so without it the
        // search finds nothing.
        tutorial.boosterShop = dialogs.GetComponentInChildren<BoostersShopWindow>(true);
    }

    static T Dialog<T>(Transform dialogs) where T : BaseDialog
    {
        // Each dialog object is named after its type and starts inactive. ConsolePlayer's
        // "dialog:" line therefore shows names such as ShopWindow.
        GameObject go = Ui(typeof(T).Name, dialogs, 0, 0, false);
        T dialog = Add<T>(go);
        dialog.m_blurImg = Picture("Blur", go.transform);
        return dialog;
    }

    static void BuildDialogs(GameController gc, Transform dialogs, InGameUI inGameUI, Transform prefabs)
    {
        OfflineEarningsWindow offline = Dialog<OfflineEarningsWindow>(dialogs);
        offline.coinsLabel = Label("OfflineLabel", offline.transform);
        Btn("btnOfflineTake", offline.transform, offline, "TakeReward", 0, -300, "Take");
        // The 2x and 3x offer buttons also get canvas groups, which the window keeps.
        Button offline2x = Btn("btnOffline2x", offline.transform, offline, "ShowAd", -250, -150);
        offline.button2xCanvasGroup = Add<CanvasGroup>(offline2x.gameObject);
        offline.adButtonText = Label("Offline2xLabel", offline2x.transform);
        Button offline3x = Btn("btnOffline3x", offline.transform, offline, "TakeRewardForCrystals", 250, -150);
        offline.button3xCanvasGroup = Add<CanvasGroup>(offline3x.gameObject);
        offline.crystalButtonText = Label("Offline3xLabel", offline3x.transform);

        CrystalsShop crystals = Dialog<CrystalsShop>(dialogs);
        crystals.scrollRect = Add<ScrollRect>(Ui("CrystalsScroll", crystals.transform));
        crystals.container = Ui("CrystalsContent", crystals.scrollRect.transform);
        GridLayoutGroup crystalsGrid = Add<GridLayoutGroup>(crystals.container);
        crystalsGrid.cellSize = new Vector2(450, 450);
        // The crystal shop lays out 450 × 450 cells in 2 columns.
        crystalsGrid.constraintCount = 2;
        crystals.RestoreButtonSprite = new Sprite { name = "Restore" };
        Btn("btnCrystalsClose", crystals.transform, crystals, "Close", 450, 850, "X");
        // The pack is an inactive template that the shop keeps as itemTemplate.
        GameObject pack = Ui("CrystalPack", crystals.transform, 0, 0, false);
        CrystalsShopItem packItem = Add<CrystalsShopItem>(pack);
        packItem.m_icon = Picture("PackIcon", pack.transform);
        packItem.m_iconAds = Picture("PackNoAdsIcon", pack.transform);
        packItem.m_name = Label("PackName", pack.transform);
        packItem.m_amountLabel = Label("PackAmount", pack.transform);
        packItem.m_amountIcon = Picture("PackAmountIcon", pack.transform);
        packItem.m_discount = Label("PackDiscount", pack.transform);
        packItem.m_hotIcon = Picture("PackHot", pack.transform);
        packItem.m_buyButton = Btn("btnBuyPack", pack.transform, null, null);
        packItem.m_priceText = Label("PackPrice", packItem.m_buyButton.transform);
        crystals.itemTemplate = pack;

        InAppPurchaseResult result = Dialog<InAppPurchaseResult>(dialogs);
        result.title = Label("ResultTitle", result.transform);
        result.rewardIcon = Picture("ResultIcon", result.transform);
        result.m_crystalsLabel = Label("ResultCrystals", result.transform);
        // The result window's fly target is the crystals bar in the header.
        result.m_target = inGameUI.crystalBar.gameObject;
        result.m_startPos = result.rewardIcon.gameObject;
        result.m_parent = Ui("FlyingCrystals", result.transform).transform;
        result.crystalFly = new List<Sprite> { new Sprite(), new Sprite(), new Sprite() };
        // The flying-crystal prefab is kept under the inactive Prefabs holder.
        result.pref = Obj("FlyingCrystal", prefabs);
        Add<SpriteRenderer>(result.pref);
        // This cast only succeeds because the crystals bar was built with anim true.
        result.m_crystalBar = (UIBarAnim)inGameUI.crystalBar;
        result.m_defaultIcon = new Sprite { name = "Crystals" };
        Btn("btnResultClose", result.transform, result, "OnClose", 0, -400, "OK");

        NewRocketUnlockedWindow newRocket = Dialog<NewRocketUnlockedWindow>(dialogs);
        Label("NewRocketTitle", newRocket.transform, "New rocket!");
        newRocket.nameLabel = Label("NewRocketName", newRocket.transform);
        newRocket.modelContainer = Ui("NewRocketModel", newRocket.transform).transform;
        // The damage line is a UIBar with a "Damage: " prefix.
        newRocket.damageLabel = Bar("NewRocketDamage", newRocket.transform, "Damage: ", 0, -100);
        Btn("btnTakeRocket", newRocket.transform, newRocket, "TakeNewRocket", 0, -400, "Take");

        UpgradeRocketWindow upgrade = Dialog<UpgradeRocketWindow>(dialogs);
        Label("UpgradeTitle", upgrade.transform, "Upgrade your rocket?");
        upgrade.nameLabelCurrentRocket = Label("UpgradeFrom", upgrade.transform);
        upgrade.modelContainerCurrentRocket = Ui("UpgradeFromModel", upgrade.transform).transform;
        upgrade.nameLabelUpgradeRocket = Label("UpgradeTo", upgrade.transform);
        upgrade.modelUpgradeCurrentRocket = Ui("UpgradeToModel", upgrade.transform).transform;
        Button upgradeAd = Btn("btnUpgradeAd", upgrade.transform, upgrade, "UpgradeForAd", -250, -300, "Video");
        // The video and crystal buttons are kept as canvas groups rather than buttons.
        upgrade.adBtn = Add<CanvasGroup>(upgradeAd.gameObject);
        Button upgradeCrystals = Btn("btnUpgradeCrystals", upgrade.transform, upgrade, "UpgradeForCrystals", 250, -300);
        upgrade.crystalsBtn = Add<CanvasGroup>(upgradeCrystals.gameObject);
        upgrade.priceInCrystals = Label("UpgradePrice", upgradeCrystals.transform);
        Btn("btnUpgradeClose", upgrade.transform, upgrade, "Close", 450, 850, "X");

        ShopWindow shop = Dialog<ShopWindow>(dialogs);
        GameObject scroll = Ui("ShopScroll", shop.transform);
        shop.scrollRect = Add<ScrollRect>(scroll);
        ((RectTransform)scroll.transform).sizeDelta = new Vector2(1000, 1500);
        shop.container = Ui("ShopContent", Ui("ShopViewport", scroll.transform).transform);
        shop.topMargin = shop.bottomMargin = 100;
        // The method name is lowercase "close" here, while other dialogs use "Close" or
        // "onCloseClick". Each must match its own class exactly.
        Btn("btnShopClose", shop.transform, shop, "close", 450, 850, "X");
        GameObject card = Ui("ShopCard", shop.container.transform, 0, 0, false);
        ShopItem item = Add<ShopItem>(card);
        item.modelContainer = Ui("CardModel", Ui("CardBottom", Ui("CardTop", card.transform).transform).transform).transform;
        item.rocketName = Label("CardName", card.transform);
        item.desc = Label("CardDesc", card.transform);
        item.damage = Bar("CardDamage", card.transform, "Damage: ", 0, -50);
        // Four alternative buttons and the locked message share the spot (200, -150). Of these,
        // only the buy button is built without a listener.
        item.buyButton = Btn("btnShopBuy", card.transform, null, null, 200, -150);
        item.priceText = Label("CardPrice", item.buyButton.transform);
        item.buyButtonIcon = Picture("CardCoin", item.buyButton.transform);
        item.rocketForAdButton = Btn("btnShopAd", card.transform, item, "ShowAd", 200, -150, "Free for a video");
        item.rocketForCrystalButton = Btn("btnShopCrystals", card.transform, item, "BuyRocketForCrystal", 200, -150);
        item.crystalPriceText = Label("CardCrystalPrice", item.rocketForCrystalButton.transform);
        item.crystalButtonIcon = Picture("CardCrystal", item.rocketForCrystalButton.transform);
        item.rocketForCrystalButtonDis = Btn("btnShopCrystalsDis", card.transform, item, "BuyRocketForCrystal", 200, -150);
        item.crystalPriceTextDis = Label("CardCrystalPriceDis", item.rocketForCrystalButtonDis.transform);
        item.lockedMessage = Ui("CardLocked", card.transform, 200, -150);
        item.lockedItemText = Bar("CardUnlock", item.lockedMessage.transform, "Unlocks at level ", 0, 0);
        item.lockedRocketImage = Picture("CardLockedImage", card.transform);
        Add<GridLayout>(shop.container);
        // The card is an inactive template under the content; the layout is added to the content
        // after it.
        shop.itemTemplate = card;

        BoostersShopWindow boosters = Dialog<BoostersShopWindow>(dialogs);
        Label("BoostersTitle", boosters.transform, "Upgrades");
        boosters.container = Ui("BoostersContent", Ui("BoostersViewport", boosters.transform).transform);
        // Booster rows are laid out as 1000 × 300 grid cells.
        Add<GridLayoutGroup>(boosters.container).cellSize = new Vector2(1000, 300);
        boosters.tutorialPos = Ui("BoostersTutorialPos", boosters.transform);
        Btn("btnBoostersClose", boosters.transform, boosters, "onCloseClick", 450, 850, "X");
        GameObject row = Ui("BoosterRow", boosters.transform, 0, 0, false);
        BoosterItem booster = Add<BoosterItem>(row);
        booster.m_desc = Label("BoosterDesc", row.transform);
        booster.m_level = Label("BoosterLevel", row.transform);
        booster.m_icon = Picture("BoosterIcon", row.transform);
        booster.m_mulCurr = Label("BoosterNow", row.transform);
        booster.m_mulNext = Label("BoosterNext", row.transform);
        booster.m_buyButton = Btn("btnBuyBooster", row.transform, null, null, 300, 0);
        Add<CanvasGroup>(booster.m_buyButton.gameObject);
        booster.m_price = Label("BoosterPrice", booster.m_buyButton.transform);
        // The tutorial position for a booster row is its buy button's own transform.
        booster.tutorialPos = booster.m_buyButton.transform;
        boosters.itemTemplate = row;
    }

    /// <summary>A castle level: CylinderBase > Building with its phases, camera target, rocket targets and monument.</summary>
    static void BuildLevel(int level)
    {
        // The level's root sits at z 60, the same spot as Enviro in the main scene.
        GameObject cylinder = Obj("CylinderBase", null, new Vector3(0, 0, 60));
        GameObject building = Obj("Building", cylinder.transform);
        Castle castle = Add<Castle>(building);
        // The collider spans local y 0 to 20 and 12 units across.
        Box(building, new Vector3(0, 10, 0), new Vector3(12, 20, 12));
        castle.phases = new CastlePhase[3];
        for (int i = 0; i < castle.phases.Length; i++)
        {
            castle.phases[i] = Add<CastlePhase>(Obj("Phase" + i, building.transform));
            // Each phase reads CastlePhase.json under a key such as "Level2/Phase0", so each level
            // and phase pair needs its own entry.
            Apply(castle.phases[i], "Level" + level + "/Phase" + i);
            castle.phases[i].model = Model("Tower" + i, castle.phases[i].transform);
        }
        // The camera target sits 6 above the building's base.
        castle.cameraTarget = Obj("CameraTarget", building.transform, new Vector3(0, 6, 0)).transform;
        castle.rocketTargets = Obj("RocketTargets", building.transform);
        for (int i = 0; i < 3; i++)
            Add<RocketTarget>(Obj("Target" + i, castle.rocketTargets.transform, new Vector3((i - 1) * 3, 5 + i * 3, -6)));
        castle.monument = Model("Monument", building.transform);
        // The monument starts hidden.
        castle.monument.SetActive(false);
        castle.PSExplode = Add<ParticleSystem>(Obj("Explosion", building.transform));
    }
}
