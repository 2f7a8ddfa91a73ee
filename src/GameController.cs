/*
 * Central singleton that keeps the player's coins, crystals, level, unlocks, boosts and the
 * rockets placed in cells and launchers, and stores them as JSON in PlayerPrefs. Start sizes the
 * cameras to the safe area, loads, enters GamePlayState and checks offline earnings before
 * initializing the castle, unlocks, audio and analytics, so Load runs before anything that reads
 * restored data. Currency and level setters raise EventManager events that other objects react to.
 * FixedUpdate counts down the two timed boosts and the rocket-for-ad cooldown, and DPS combines
 * launcher damage with those boosts and booster percentages. Merging pairs same-level rockets in
 * cells and animates them with DOTween coroutines.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Facebook.Unity;
using FlurrySDK;
using DG.Tweening;
using GameAnalyticsSDK;
using UnityEngine;
using UnityEngine.SceneManagement;
using ByTheTale.StateMachine;

public class GameController : MachineBehaviour
{
    public enum States { start, play, gameover, win };

    /// <summary>
    /// Kept apart from the machine's currentState: Start sets it to start and StartGame sets it to
    /// play.
    /// </summary>
    [HideInInspector]
    public States     State;

    [Header("Game Objects")]
    public CellPlace[] cells;
    /// <summary>
    /// The save maps each launcher index to the index of the cell feeding it, or -1 when it has
    /// none.
    /// </summary>
    public Launcher[]  launchers;
    public Castle      castle;
    public LaserStrike laserStrike;

    public DialogManager           DialogManager;
    [HideInInspector]
    public int                     HighScore;
    [HideInInspector]
    public int                     CoinsLevel;
    [HideInInspector]
    public int                     cellsUnlocked;
    [HideInInspector]
    public int                     launchersUnlocked;
    [HideInInspector]
    public AudioManager            am;
    [HideInInspector]
    public SaveGame                loadedData;

    /// <summary>
    /// Set by the first Awake; any later instance destroys its own GameObject.
    /// </summary>
    public static GameController inst;

    /// <summary>
    /// Coins earned while away, set by CheckOfflineEarning and paid out and zeroed by
    /// TakeOfflineReward.
    /// </summary>
    public double offlineReward;

    /// <summary>
    /// Value before Load, which overwrites it from the save or from SaveGame defaults.
    /// </summary>
    private double _coins                     = 100;

    private int _crystals                    = 6;
    [Header("Interaction restrictions")]
    public bool allowCameraDrag;
    public bool allowRocketDrag;
    public bool allowMove;
    public bool allowLaunch;
    /// <summary>
    /// Selected UI objects in last-in, first-out order; popSelected returns null when it is empty.
    /// </summary>
    private Stack<GameObject> selectedButtonStack = new Stack<GameObject>();

    private int       score;
    /// <summary>
    /// Level only rises: an equal or lower value is ignored. Each rise raises NEW_ROCKET_LEVEL,
    /// opens the new-rocket dialog and may grant unlocks. Grants key on the exact new value, so
    /// going from 3 to 4 adds two cells and two launchers, while a jump from 3 to 5 grants nothing.
    /// Load writes _level directly, so restoring a save triggers none of this.
    /// </summary>
    public  int Level {
        get { return _level; }
        set {
            if (value > _level)
            {
                _level = value;
                EventManager.TriggerEvent(GameEvent.NEW_ROCKET_LEVEL);
                DialogManager.showDialog(DialogManager.DIALOG_ID.NewRocketDlg);
                if (_level == 2)
                    cellsUnlocked++;
                if (_level == 4)
                {
                    cellsUnlocked+= 2;
                    launchersUnlocked += 2;
                }
                if (_level == 6)
                    cellsUnlocked += 2;
                if (_level == 7)
					launchersUnlocked += 2;

                // Applies the new counts to the cell and launcher objects at once.
                UpdateUnlocks();
            }
        }
    }

    [Header("Damage boost settings")]
    public float damageBoostMaxTime;

    /// <summary>
    /// Seconds left on the damage boost. FixedUpdate counts it down, and it is saved so that a
    /// reload resumes the boost.
    /// </summary>
    [HideInInspector]
    public float dpsBoostTimer;

    /// <summary>
    /// 1 while off and 2 while the damage boost runs; DamageBoostEnabled treats any value above 1
    /// as on.
    /// </summary>
    [HideInInspector]
    public float damageMultiplier = 1;

    [Header("Launch time boost settings")]
    public float launchTimeBoostMaxTime;

    [HideInInspector]
    public float launchTimeBoostTimer;

    /// <summary>
    /// 1 while off and 2 while the launch time boost runs; DPS multiplies by it as well.
    /// </summary>
    [HideInInspector]
    public float launchTimeBoost = 1;

    [Header("Rocket for ad cooldown time")]
    public float rocketForAdCooldownTime;

    /// <summary>
    /// FixedUpdate counts it down to zero; CanGetRocketForAd is true only at zero.
    /// </summary>
    [HideInInspector]
    public float rocketForAdCooldownTimer;

    /// <summary>
    /// Unix seconds when the upgrade dialog last opened; 0 means never, and NewRocket replaces 0
    /// with the current time.
    /// </summary>
    [HideInInspector]
    public int lastTimeOpenShopWindow;

    /// <summary>
    /// Rocket index the upgrade dialog offers, set by NewRocket just before the dialog opens.
    /// </summary>
    [HideInInspector]
    public int rocketToUpgradeLevel;

    /// <summary>
    /// Seconds per launch used by BaseDPS: a rocket with damage 10 adds 5 DPS.
    /// </summary>
    public static float timeBetweenLaunches = 2;

    private CastleManager castleManager;

    private RocketManager rocketManager;

    private int            _level;

    /// <summary>
    /// DateTime.ToBinary value from the last save or load, used to measure time away.
    /// </summary>
    private long LastTimeSaved;

    public Camera uiCamera;

    [Header("Price of an upgraded rocket in crystals")]
    public int CRYSTALS_PRICE = 5;
    
    public float BASE_LASER_DAMAGE = 1.0f;

    /// <summary>
    /// Raises COINS_CHANGED only when the value actually changes, so assigning the same amount is
    /// silent.
    /// </summary>
    public double Coins {
        get { return _coins; }
        set
        {
            bool sendEvent = (_coins != value);
            _coins = value;
            if (sendEvent)
                EventManager.TriggerEvent(GameEvent.COINS_CHANGED);
        }
    }

    /// <summary>
    /// Any change raises CRYSTALS_CHANGED. A decrease also resets the interstitial counter and
    /// raises CRYSTALS_CHANGED_VIEW. Example: going from 6 to 1 fires all three, while going from 1
    /// to 6 fires only the first.
    /// </summary>
    public int Crystals
    {
        get { return _crystals; }
        set
        {
            int prevCrystals = _crystals;
            bool sendEvent = (_crystals != value);
            _crystals = value;
            if (sendEvent) 
                EventManager.TriggerEvent(GameEvent.CRYSTALS_CHANGED);

            if (prevCrystals > _crystals)
            {
                AdManager.inst.ResetInterstitialCounter();
                EventManager.TriggerEvent(GameEvent.CRYSTALS_CHANGED_VIEW);
            }     
        }
    }
    
    private bool needLevelRewarded;
    /// <summary>
    /// Every assignment saves the whole game, so the flag survives a restart.
    /// </summary>
    public bool NeedLevelRewarded
    {
        get { return needLevelRewarded; }
        set
        {
            needLevelRewarded = value;
            Save();
        }
    }

    /// <summary>
    /// Registers GamePlayState and makes it the machine's initial state.
    /// </summary>
    public override void AddStates()
    {
        Debug.Log("AddStates");
        AddState<GamePlayState>();
        SetInitialState<GamePlayState>();
    }

    /// <summary>
    /// Keeps the first instance as inst and destroys later copies. It caches the CastleManager and
    /// RocketManager on the same object, caps the frame rate at 60 and keeps the object across
    /// scene loads.
    /// </summary>
    void Awake()
    {
        if (inst == null)
        {
            inst = this;
        }
        else if (inst != this)
            Destroy(gameObject);

        castleManager = GetComponent<CastleManager>();
        rocketManager = GetComponent<RocketManager>();

        Application.targetFrameRate = 60;

        DontDestroyOnLoad(gameObject);
    }

    public override void Start()
    {
        base.Start();

        Vector2 referenceVector = new Vector2();
        Rect safeArea = Screen.safeArea;

        // With a zero reference vector this keeps only the safe area's top edge, so both cameras
        // end below any notch. Example: height 1000, safe area y 0 and height 950 gives 0.95, a
        // viewport from 0 to 0.95. The safe area's x is in pixels; the viewport's is a fraction.
        float bottomInsets =  (safeArea.height + safeArea.y - referenceVector.y) / Screen.height;

        Camera.main.rect = new Rect(safeArea.x / Screen.width, referenceVector.y / Screen.height,
                                        1f, bottomInsets);
        uiCamera.rect = new Rect(safeArea.x / Screen.width, referenceVector.y / Screen.height,
            1f, bottomInsets);

        // These callbacks resize both cameras when an ad banner appears or is hidden.
        AdManager.inst.adProvider.OnBannerShow = OnBannerShow;
        AdManager.inst.adProvider.OnBannerHide = OnBannerHide;

        // castleManager.Init, UpdateUnlocks, SwitchMute and CheckOfflineEarning all read values
        // that Load restores, so it must come before them.
        Load();
        ChangeState<GamePlayState>();
        CheckOfflineEarning();

        // The banner appears only once the tutorial has ended.
        if (Tutorial.Instance.isEnd())
            AdManager.inst.ShowBanner(true);

        castleManager.Init();       // это после LOAD

        EventManager.TriggerEvent(GameEvent.DATA_LOADED);

        UpdateUnlocks();

        State                     = States.start;
                    
        // Looked up anywhere in the scene rather than on this GameObject.
        am                        = FindObjectOfType<AudioManager>();

        // The saved mute flag is applied as Mute applies it.
        am.SwitchMute(loadedData.muted);

        GameAnalytics.Initialize();

        if (!FB.IsInitialized)
        {
            // Initialize the Facebook SDK
            FB.Init(InitCallback, null);
        }
        else
        {
            // Already initialized, signal an app activation App Event
            FB.ActivateApp();
        }

        string apiKey = null;
        new Flurry
            .Builder()
            .WithLogEnabled(true)

            .WithLogLevel(Flurry.LogLevel.VERBOSE)

            .WithCrashReporting(true)

            // Send Analytics event for backgrounded sessions
            .WithIncludeBackgroundSessionsInMetrics(true)

            // Specify millisecond sessioning timer
            // If the application spends less than this time in the background
            // it will represent a continuous session in Flurry analytics
            // Otherwise the session is completed and next time the app returns from
            // the background track as a new session
            .WithContinueSessionMillis(6000)

            .Build(apiKey);

        AnalyticsEventListener.inst.Init();
        UIController.inst.Enable3DFooter(false);
    }

    public override void Update()
    {
        base.Update();

        // The back key quits only from the play state; key-up lasts one frame, so it is read here
        // rather than in FixedUpdate, which may skip a frame.
        if (Input.GetKeyUp(KeyCode.Escape))
        {
            if (currentState is GamePlayState)
                Application.Quit();
        }

        // A reward deferred by ShowInAppPurchaseResult is shown here once play is current.
        // Clearing the flag saves first. If the dialog still can't be shown, the call sets the
        // flag again, so the check repeats on each frame.
        if (currentState is GamePlayState)
        {
            if (NeedLevelRewarded)
            {
                NeedLevelRewarded = false;
                ShowInAppPurchaseResult(InAppPurchaseResult.LEVEL_COMPLETE_REWARD);
            }
        }
    }


    /// <summary>
    /// FB.Init calls this when setup finishes; on failure it only logs.
    /// </summary>
    private void InitCallback()
    {
        if (FB.IsInitialized)
        {
            // Signal an app activation App Event
            FB.ActivateApp();
        }
        else
        {
            Debug.Log("Failed to Initialize the Facebook SDK");
        }
    }


    public void StartGame() {
        State = States.play;
    }

    /// <summary>
    /// Builds a SaveGame snapshot and writes it as JSON under the MySettings key. Nothing is
    /// written while no castle exists.
    /// </summary>
    public void Save()
    {
        Debug.Log("Save");

        if (GetCastle() == null)
            return;

        SaveGame save = new SaveGame();

        save.Coins         = Coins;
        save.Crystals      = Crystals;
        save.muted         = loadedData.muted;
        save.currLevel     = Level;
        save.cellsUnlocked = cellsUnlocked;
        save.launchersUnlocked = launchersUnlocked;
        save.castleLevel  = castleManager.buildingIndex;
        save.castlePhase  = GetCastle().currentPhase;
        save.castleHP     = GetCastle().phase.HP;
        save.rocketData   = rocketManager.rocketData;
        save.CellRocket   = new int[cells.Length];
        save.LauncherCell = new int[launchers.Length];
        save.launchTimeBoostTimer = launchTimeBoostTimer;
        save.dpsBoostTimer       = dpsBoostTimer;
        save.boostersData = GetBoosterManager().m_boostersData;

        // -1 marks a launcher with no linked cell; the cell loop below fills in the linked ones.
        for (int i = 0; i < launchers.Length; i ++)
            save.LauncherCell[i] = -1;

        for (int i = 0; i < cells.Length; i ++)
        {
            // Each cell stores its rocket level, or -1 when empty. Example: a level-3 rocket in
            // cell 2 that is linked to launcher 1 gives CellRocket[2] = 3 and LauncherCell[1] = 2.
            if (!cells[i].cell.Empty)
            {
                save.CellRocket[i] = cells[i].cell.rocketData.level;
                if (cells[i].cell.LinkedLauncher != null)
                {
                    for (int l = 0; l < launchers.Length; l++)
                    {
                        if (cells[i].cell.LinkedLauncher == launchers[l])
                        {
                            save.LauncherCell[l] = i;
                            break;
                        }
                    }
                }
            }
            else
                save.CellRocket[i] = -1;
        }

        // Local time in binary form; SecondsSinceLastSave later subtracts it from DateTime.Now.
        save.lastTimeSaved = DateTime.Now.ToBinary();
        LastTimeSaved = save.lastTimeSaved;

        save.tutorialStep = (int)Tutorial.Instance.getStep();
        save.needLevelRewarded = NeedLevelRewarded;
        
        string json = JsonUtility.ToJson(save);
        PlayerPrefs.SetString("MySettings", json);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// When a saved object is read, it restores everything and returns true. Otherwise it builds a
    /// fresh SaveGame, puts a level-0 rocket in the first cell and returns false.
    /// OnApplicationFocus also calls it on every focus gain.
    /// </summary>
    public bool Load()
    {
        Debug.Log("Load");
        String saveGameJson = PlayerPrefs.GetString("MySettings");

        loadedData = JsonUtility.FromJson<SaveGame>(saveGameJson);

        if (loadedData != null)
        {
            Coins = loadedData.Coins;
            Crystals = loadedData.Crystals;
            // Writes the field rather than Level, so the setter's event, dialog and unlock grants
            // don't fire on restore.
            _level = loadedData.currLevel;
            launchersUnlocked = loadedData.launchersUnlocked;
            cellsUnlocked = loadedData.cellsUnlocked;

            // Only the price level of each RocketManager entry is taken from the save.
            for (int i = 0; i < loadedData.rocketData.Length; i++)
                rocketManager.rocketData[i].priceLevel = loadedData.rocketData[i].priceLevel;

            // Rockets go into the cells first, so the launcher loop below can read each cell's
            // rocketData.
            for (int i = 0; i < cells.Length; i++)
            {
                if (loadedData.CellRocket[i] > -1)
                    cells[i].cell.PlaceRocket(loadedData.CellRocket[i]);
            }

            for (int i = 0; i < loadedData.LauncherCell.Length; i++)
            {
                if (loadedData.LauncherCell[i] > -1)
                {
                    // The saved cell index gives the launcher that cell's rocket data and records
                    // the link on the cell.
                    Cell cell = cells[loadedData.LauncherCell[i]].cell;
                    launchers[i].PlaceRocket(cell.rocketData);
                    cell.LinkedLauncher = launchers[i];
                    // Activation is staggered by 0.4 s per launcher: the first starts at 0.4 s and
                    // the third at 1.2 s.
                    launchers[i].Activate(0.4f * (i+1));
                }
            }

            // Booster state replaces the BoosterManager's list as saved.
            GetBoosterManager().m_boostersData = loadedData.boostersData;

            Debug.Log("loaded; coins: " + loadedData.Coins + ", currLevel: " + loadedData.currLevel + ", deltaTime(sec): " + (DateTime.Now - DateTime.FromBinary(loadedData.lastTimeSaved)).TotalSeconds);

            // Activating sets the timer to its full maximum, so the saved remainder is written
            // back afterwards; the damage boost below uses the same order.
            if (loadedData.launchTimeBoostTimer > 0)
            {
                ActivateLaunchTimeBoost();

                launchTimeBoostTimer = loadedData.launchTimeBoostTimer;
            }

            if (loadedData.dpsBoostTimer > 0)
            {
                ActivateDPSBoost();

                dpsBoostTimer = loadedData.dpsBoostTimer;
            }

            Tutorial.Instance.setStep(loadedData.tutorialStep);
            LastTimeSaved = loadedData.lastTimeSaved;
            needLevelRewarded = loadedData.needLevelRewarded;
            return true;
        } 
        // With no save, the SaveGame defaults apply: 10000 coins, 6 crystals, 10 cells and 6
        // launchers.
        loadedData = new SaveGame();
        Coins = loadedData.Coins;
        Crystals = loadedData.Crystals;
        launchersUnlocked = loadedData.launchersUnlocked;
        cellsUnlocked = loadedData.cellsUnlocked;

        cells[0].cell?.PlaceRocket(0);

        Tutorial.Instance.setStep(loadedData.tutorialStep);
        // On a first launch, time away starts counting from now.
        LastTimeSaved = DateTime.Now.ToBinary();
        needLevelRewarded = loadedData.needLevelRewarded;

        Debug.Log("first launch, coins: " + loadedData.Coins + ", currLevel: " + loadedData.currLevel);

        return false;
    }

    /// <summary>
    /// Rounds to whole seconds, so 59.6 s gives 60.
    /// </summary>
    public int SecondsSinceLastSave()
    {
        return (int)Math.Round(DateTime.Now.Subtract(DateTime.FromBinary(LastTimeSaved)).TotalSeconds);
    }

    public State GetCurrentState() {
        return currentState;
    }

    /// <summary>
    /// True only while one of the three tutorial step states is current.
    /// </summary>
    public bool IsInTutorial()
    {
        return currentState is TutorialStep01State || currentState is TutorialStep02State || currentState is TutorialStep03State;
    }

    public void GoToShop() {
        DialogManager.showDialog(DialogManager.DIALOG_ID.Shop);
        Debug.Log(Level);
    }

    public void GoToCrystalsShop()
    {
        Debug.Log("GoToCrystalsShop");
        DialogManager.showDialog(DialogManager.DIALOG_ID.CrystalsShopDlg);
    }

    public void GoToBoostersShop()
    {
        Debug.Log("GoToBoostersShop");
        DialogManager.showDialog(DialogManager.DIALOG_ID.BoosterShop);
        EventManager.TriggerEvent(GameEvent.SHOW_BOOST_SHOP);
    }

    /// <summary>
    /// Shows the result dialog at once only in play when the dialog check passes. Otherwise it
    /// defers by setting NeedLevelRewarded, which saves, and Update retries it. The retried call
    /// always passes LEVEL_COMPLETE_REWARD, whatever id was given here.
    /// </summary>
    public void ShowInAppPurchaseResult(string inAppId)
    {
        if (currentState is GamePlayState 
            && !DialogManager.isShowDialog(DialogManager.DIALOG_ID.EMPTY))
        {
            DialogsParam param = new DialogsParam();
            param.addParam("productID", inAppId);
            DialogManager.showDialog(DialogManager.DIALOG_ID.InAppPurchaseResult, param);
        }
        else
        {
            NeedLevelRewarded = true;
        }
    }

    /// <summary>
    /// Backdates the last dialog time by 61 s, so NewRocket's 60-second gap is already met.
    /// </summary>
    public void NewRocketCheat (int index)
    {
        lastTimeOpenShopWindow = currentTime() - 61;
        NewRocket(index);
    }

    /// <summary>
    /// Either offers the upgrade dialog or buys the rocket at once. The dialog needs coins at least
    /// the price, an index below Level - 4, more than 60 s since the last dialog, and crystals or a
    /// loaded rewarded video. Example: at Level 9 with index 4, the price met and 70 s passed, 5
    /// crystals open the dialog, while no crystals and no video buy the rocket directly.
    /// </summary>
    public void NewRocket(int index) {


        Debug.Log("new rocket: " +index + ", DPS: "+inst.DPS);

        // The first call only starts the 60-second clock, so it never opens the dialog.
        if (lastTimeOpenShopWindow == 0)
            lastTimeOpenShopWindow = currentTime();

        double price = GetRocketManager().GetRocketPrice(index);
        bool     upgradeAvailable = index < inst.Level - 4;

        if (Coins >= price && upgradeAvailable && currentTime() - lastTimeOpenShopWindow >60)
        {
            rocketToUpgradeLevel = index;
            if (Crystals >= CRYSTALS_PRICE || AdManager.inst.isRewardedVideoLoaded)
            {
                lastTimeOpenShopWindow = currentTime();
                DialogManager.showDialog(DialogManager.DIALOG_ID.UpgradeRocketDlg);
            } else
                inst.GetRocketManager().NewRocket(index);
        }
        else
        {
            inst.GetRocketManager().NewRocket(index);
        }
    }

    /// <summary>
    /// Whole seconds since the Unix epoch in UTC, truncated to int.
    /// </summary>
    public int currentTime ()
    {
        TimeSpan t = DateTime.UtcNow - new DateTime(1970, 1, 1);
        return (int)t.TotalSeconds;
    }

    public void GoToGame()
    {
        ChangeState<GamePlayState>();
    }
   
    private void OnApplicationQuit() {
        Save();
        Debug.Log("quit");
    }

    void OnApplicationPause(bool pause)
    {
    }


    /// <summary>
    /// On focus gain it reloads from PlayerPrefs and, after the tutorial and outside a purchase,
    /// checks offline earnings. On focus loss it pays a pending offline reward at 1x if its dialog
    /// is open, then saves through OnApplicationQuit.
    /// </summary>
    public void OnApplicationFocus(bool focus)
    {
        Debug.Log("OnApplicationFocus");
        if (focus)
        {
            Debug.Log("OnApplicationFocus: true");
            Load();
            if (Tutorial.Instance.isEnd() 
                && !GetInAppManager().isProcessPurchase())
                CheckOfflineEarning();
        } 
        else
        {
            if (DialogManager.isShowDialog(DialogManager.DIALOG_ID.OfflineEarningsDlg))
            {
                TakeOfflineReward(1.0f);
            }
            OnApplicationQuit();
        }
            
    }

    public void PayReward (double reward)
    {
        Coins += reward;
    }

    /// <summary>
    /// Adds the reward times the multiplier, plus the earnings booster's percentage of that amount.
    /// Example: reward 1000, multiplier 2 and booster 10 give 2000 + 200 = 2200. It then zeroes the
    /// reward and closes the current dialog.
    /// </summary>
    public void TakeOfflineReward (float multiplier = 1.0f)
    {
        double earnings = offlineReward*multiplier+offlineReward * multiplier*(float)IncomingEarningsBoost/100.0;
        Debug.Log("TakeOfflineReward: "+earnings);
        Coins += earnings;
        offlineReward = 0;


        DialogManager.closeDialog(null);
    }

    public void GiveMoneyCheat()
    {
        Coins += 1000000;
    }

    /// <summary>
    /// Each timer drops by the physics step and is clamped to the range 0 to its maximum. A boost
    /// switches off on the step its timer reaches zero.
    /// </summary>
    public override void FixedUpdate() {
        if (DamageBoostEnabled)
        {
            dpsBoostTimer = Mathf.Clamp(dpsBoostTimer - Time.fixedDeltaTime, 0, damageBoostMaxTime);

            if (dpsBoostTimer <= 0)
                DeactivateDamageBoost();
        }

        if (LaunchTimeBoostEnabled)
        {
            launchTimeBoostTimer = Mathf.Clamp(launchTimeBoostTimer - Time.fixedDeltaTime, 0, launchTimeBoostMaxTime);

            if (launchTimeBoostTimer <= 0)
                DeactivateLaunchTimeBoost();
        }

        if (rocketForAdCooldownTimer > 0)
        {
            rocketForAdCooldownTimer = Mathf.Clamp(rocketForAdCooldownTimer - Time.fixedDeltaTime, 0, rocketForAdCooldownTime);
        }
    }

    /// <summary>
    /// Shows the first cellsUnlocked cells and the parents of the first launchersUnlocked
    /// launchers; counts above the array lengths simply show all of them.
    /// </summary>
    public void UpdateUnlocks()
    {
        for (int i = 0; i < cells.Length; i++)
            cells[i].gameObject.SetActive(i < cellsUnlocked);

        for (int i = 0; i < launchers.Length; i++)
            launchers[i].transform.parent.gameObject.SetActive(i < launchersUnlocked);
    }

    /// <summary>
    /// Flips the saved flag, applies it, plays a sound and saves.
    /// </summary>
    public void Mute()
    {
        loadedData.muted = !loadedData.muted;
        am.SwitchMute(loadedData.muted);
        am.Play("10");
        Save();
    }

    /// <summary>
    /// Returns while the boost is already on, so a second activation doesn't refill the timer.
    /// </summary>
    public void ActivateDPSBoost() {

        if (damageMultiplier > 1)
            return;

        damageMultiplier = 2;
        dpsBoostTimer = damageBoostMaxTime;
        EventManager.TriggerEvent(GameEvent.DPS_BOOST_ACTIVATED);
    }

    /// <summary>
    /// Returns when already off, so the deactivated event fires once per boost.
    /// </summary>
    public void DeactivateDamageBoost()
    {

        if (damageMultiplier == 1)
            return;

        damageMultiplier = 1;

        EventManager.TriggerEvent(GameEvent.DPS_BOOST_DEACTIVATED);
    }

    /// <summary>
    /// Like the damage boost, a running boost is left untouched and its timer is not refilled.
    /// </summary>
    public void ActivateLaunchTimeBoost() {

        if (launchTimeBoost > 1)
            return;

        launchTimeBoost = 2;
        launchTimeBoostTimer = launchTimeBoostMaxTime;
        EventManager.TriggerEvent(GameEvent.LAUNCH_TIME_BOOST_ACTIVATED);
    }

    /// <summary>
    /// Returns when already off, so the deactivated event fires once per boost.
    /// </summary>
    public void DeactivateLaunchTimeBoost()
    {

        if (launchTimeBoost == 1)
            return;

        launchTimeBoost = 1;

        EventManager.TriggerEvent(GameEvent.LAUNCH_TIME_BOOST_DEACTIVATED);
    }

    public void ClearLaunchers ()
    {
        for (int i = 0; i < launchers.Length; i++)
        {
            
            launchers[i].pool.Clear();
        }
    }

    /// <summary>
    /// Deletes every PlayerPrefs key, reloads the active scene and destroys the persistent UI and
    /// controller objects, so the next Load takes the first-launch branch.
    /// </summary>
    public void Reset()
    {
        Debug.Log("restart");
        PlayerPrefs.DeleteAll();
        SceneManager.LoadScene(SceneManager.GetActiveScene().name);
        Destroy(UIController.inst.gameObject);
        Destroy(gameObject);
    }

    public Castle GetCastle() {
        return castleManager.castle;
    }

    /// <summary>
    /// Looks the component up on each call instead of using the cached rocketManager.
    /// </summary>
    public RocketManager GetRocketManager() {
        return GetComponent<RocketManager>();
    }

    public CastleManager GetCastleManager() {
        return castleManager;
    }

    /// <summary>
    /// Level minus 8, never below 0: level 11 gives 3.
    /// </summary>
    public int GetDefaultRocketIndex ()
    {
        return Mathf.Max(0 , Level - 8);
    }

    /// <summary>
    /// Starts the full cooldown; CanGetRocketForAd stays false until FixedUpdate brings it to zero.
    /// </summary>
    public void StartRocketForAdCooldown()
    {
        rocketForAdCooldownTimer = rocketForAdCooldownTime;
    }

    public bool CanGetRocketForAd {
        get {
            return rocketForAdCooldownTimer <= 0;
        }
    }

    /// <summary>
    /// Sums damage / timeBetweenLaunches over the launchers that hold a rocket with positive
    /// damage, storing the running sum in dps. Example: damages 10 and 6 give 5 + 3 = 8.
    /// </summary>
    public double BaseDPS
    {
        get
        {
            dps = 0;

            for (int i = 0; i < launchers.Length; i++)
            {

                if (launchers[i].rocketData != null && launchers[i].rocketData.damage > 0)
                    dps = dps + launchers[i].rocketData.damage / timeBetweenLaunches;
            }

            return dps;
        }
    }

    private double dps;

    /// <summary>
    /// Example: base 8, damage boost 2, launch boost 2 and rocket booster 25 give 32 + 8 = 40.
    /// </summary>
    public double DPS
    {
        get
        {
            double dps_ = BaseDPS * damageMultiplier * launchTimeBoost;

            // RocketDamageBoost is the percentage added by the rocket booster.
            return dps_ + dps_ * RocketDamageBoost/100f;
        }
    }

    public double RocketDamageBoost
    {
        get {
            return GetBoosterManager().getBoosterMultiplier(BoostersType.Rocket);
        }
    }
    
    /// <summary>
    /// A booster value of 0 becomes 1; any other value is returned unchanged.
    /// </summary>
    public double LaserDamageBoost
    {
        get {
            double boost = GetBoosterManager().getBoosterMultiplier(BoostersType.Laser);
            boost = boost == 0 ? 1 : boost;
            return boost;
        }
    }

    public double IncomingEarningsBoost
    {
        get
        {
            return GetBoosterManager().getBoosterMultiplier(BoostersType.Earning);
        }
    }

    public bool DamageBoostEnabled {
        get {
            return damageMultiplier > 1;
        }
    }

    public bool LaunchTimeBoostEnabled {
        get {
            return launchTimeBoost > 1;
        }
    }

    public InAppManager GetInAppManager()
    {
        return GetComponent<InAppManager>();
    }

    public BoosterManager GetBoosterManager()
    {
        return GetComponent <BoosterManager>();
    }

    void checkRateMe ()
    {
        ChangeState<GamePlayState>();
    }

    private void OnBannerShow ()
    {
        Debug.Log("OnBannerShow: ");
        // Waits one second, presumably so the banner size is available, then shrinks the cameras
        // from the bottom by the banner height, up to the safe area's top edge.
        StartCoroutine(WaitAndDo(1.0f, () => {
            Vector2 bannerSize = AdManager.inst.getBannerSize();
            Rect safeArea = Screen.safeArea;
            Debug.Log("Safe area: " + safeArea.x + " " + safeArea.y + " " + safeArea.width + " " + safeArea.height);
            Debug.Log("BannerSize: " + bannerSize.x + " x " + bannerSize.y);
            // Example: height 1000, safe area y 0 and height 950, and a banner 100 tall give a
            // viewport starting at 0.1 with height 0.85, ending at 0.95.
            float bottomInsets = (safeArea.height + safeArea.y - bannerSize.y) / Screen.height;

            Camera.main.rect = new Rect(safeArea.x / Screen.width, bannerSize.y / Screen.height,
                1f, bottomInsets);
            uiCamera.rect = new Rect(safeArea.x / Screen.width, bannerSize.y / Screen.height,
                1f, bottomInsets);
        }));

        
    }

    /// <summary>
    /// Runs the action once after the given number of seconds of scaled time.
    /// </summary>
    private IEnumerator WaitAndDo(float time, Action action)
    {
        yield return new WaitForSeconds(time);
        action();
    }

    /// <summary>
    /// Restores full-screen viewports, which also drops the safe-area inset that Start set.
    /// </summary>
    private void OnBannerHide()
    {
        Camera.main.rect        = new Rect(0, 0,
                                        1f, 1f);
        uiCamera.rect   =new Rect(0, 0,
            1f, 1f);
    }

    public void CheckShowRateMe () {
         
            ChangeState<GamePlayState>();        
    }

    /// <summary>
    /// Pays only after at least 60 s away with launchers dealing damage; otherwise offlineReward is
    /// left unchanged.
    /// </summary>
    private void CheckOfflineEarning() {
        Debug.Log("***** CheckOfflineEarning  ******");
        int seconds = SecondsSinceLastSave();
        Debug.Log("SECONDS " + seconds);
        if (BaseDPS > 0 && seconds>=60)
        {
            // Time away is capped at 8 hours (maxSeconds) and pays one eighth of the base DPS.
            // Example: 8 hours at 10 DPS gives 36000.
            offlineReward = BaseDPS * Mathf.Clamp(seconds,0,OfflineEarningsWindow.maxSeconds) / 8;
            DialogManager.showDialog(DialogManager.DIALOG_ID.OfflineEarningsDlg);
            
            // Saving resets LastTimeSaved, so the same time away isn't counted again on the next
            // focus.
            inst.Save();
        }
    }

    /// <summary>
    /// Purchase callback: on success it adds the product's crystal amount, may turn off
    /// non-rewarded ads, saves, and swaps the open dialog for the result dialog. Any other result
    /// only hides the wait indicator.
    /// </summary>
    public void onPurchase (string productID, string receipt, InAppManager.PURCHASE_ERROR err)
    {
        Debug.Log("CrystalsShop:onPurchase: " + productID);
        DialogManager.ShowWait(false);
        if (err == InAppManager.PURCHASE_ERROR.SUCCESS)
        {
            int amount = GetInAppManager().getInAppAmount(productID);
            Crystals += amount;
            if (GetInAppManager().getInAppData(productID).m_disableAd)
                AdManager.inst.DisableNonRewardedAd = true;
            Save();
            DialogManager.closeDialog(null);
            DialogsParam param = new DialogsParam();
            param.addParam("productID", productID);
            inst.DialogManager.showDialog(DialogManager.DIALOG_ID.InAppPurchaseResult, param);
        }
    }

    /// <summary>
    /// Tries levels from Level down to 0 and stops at the first that yields a merge or a launcher
    /// placement, so higher-level rockets go first.
    /// </summary>
    public void onMergeRocket()
    {
        for (int i = Level; i >= 0; i--)
            if (tryMerge(i))
                break;

    }

    /// <summary>
    /// Prefers merging two unlinked rockets, then an unlinked one with a linked one, then putting a
    /// lone unlinked rocket on a free launcher. With no unlinked rocket at that level, it merges
    /// two linked ones. Returns true when it started a coroutine.
    /// </summary>
    private bool tryMerge (int level)
    {
        bool merged = false;

        Launcher freeLauncher = findFreeLauncher();

        int rocket1 = findRocketInCells(-1, level, false);
        if (rocket1 > -1)
        {
            int rocket2 = findRocketInCells(rocket1, level, false);
            if (rocket2 > -1)
            {
                StartCoroutine(mergeRocket(rocket1, rocket2));
                merged = true;
            }
            else
            {
                rocket2 = findRocketInCells(rocket1, level, true);
                if (rocket2 > -1)
                {
                    StartCoroutine(mergeRocket(rocket1, rocket2));
                    merged = true;
                }
                else if (cells[rocket1].cell.LinkedLauncher == null && freeLauncher)
                {

                    StartCoroutine(putRocketToLauncher(rocket1, freeLauncher));
                    merged = true;
                }
            }
        } else
        {
            rocket1 = findRocketInCells(-1, level, true);
            if (rocket1 > -1)
            {
                int rocket2 = findRocketInCells(rocket1, level, true);
                if (rocket2 > -1)
                {
                    StartCoroutine(mergeRocket(rocket1, rocket2));
                    merged = true;
                }
            }
        }
         
        return merged;
    }

    /// <summary>
    /// Tweens the cell toward the launcher for 0.25 s, waits 0.3 s, returns the cell to its place
    /// and links it to the launcher.
    /// </summary>
    private IEnumerator putRocketToLauncher (int index, Launcher launcher)
    {
        
        Cell cell = cells[index].cell;

        Vector3 startPos = cell.transform.position;

        cell.transform.DOMove(launcher.transform.position, 0.25f)
            .SetEase(Ease.OutBack);

        yield return new WaitForSeconds(0.3f);

        cell.transform.position = startPos;

        cell.LinkedLauncher = launcher;

    }

    /// <summary>
    /// Unlinks each rocket from its launcher first, waiting 0.4 s after each unlink. It then tweens
    /// cell1 onto cell2, returns cell1 to its place and calls cell1.Merge with cell2.
    /// </summary>
    private IEnumerator mergeRocket (int index1, int index2)
    {
        Cell cell1 = cells[index1].cell;
        Cell cell2 = cells[index2].cell;

        if (cells[index1].cell.LinkedLauncher)
        {
            cells[index1].cell.LinkedLauncher = null;
            yield return new WaitForSeconds(0.4f);
        }

        if (cells[index2].cell.LinkedLauncher)
        {
            cells[index2].cell.LinkedLauncher = null;
            yield return new WaitForSeconds(0.4f);
        }

        Vector3 startPos = cell1.transform.position;

        cell1.transform.DOMove(cell2.transform.position, 0.3f)
            .SetEase(Ease.OutBack);

        yield return new WaitForSeconds(0.4f);

        cell1.transform.position = startPos;

        cell1.Merge (cell2);
    }

    /// <summary>
    /// Scans only the first launchersUnlocked launchers and returns the first free one, or null.
    /// </summary>
    private Launcher findFreeLauncher()
    {
        Launcher res = null;
        for (int i = 0; i < launchersUnlocked; i++)
        {
            // An unlocked launcher counts as free if it has no rocket or a zero-damage one.
            if ((launchers[i].rocketData == null) || (launchers[i].rocketData != null && launchers[i].rocketData.damage == 0))
            { 
                res = launchers[i];
                break;
            }
        }
        return res;
    }

    /// <summary>
    /// With launchedOnly false, returns the first other cell of that level with no launcher. With
    /// true, returns the first other cell of that level, linked or not, since an unlinked match
    /// also passes the second check. Returns -1 when none is found.
    /// </summary>
    public int findRocketInCells (int ignoreIndex, int needLevel, bool launchedOnly)
    {
        int res = -1;

        for (int i = 0; i < cells.Length; i++)
        {
            if (ignoreIndex != i && !cells[i].cell.Empty && cells[i].cell.rocketData.level == needLevel)
            {
                if (launchedOnly)
                {
                    if (cells[i].cell.LinkedLauncher != null)
                    {
                        res = i;
                        break;
                    }
                }
                if (cells[i].cell.LinkedLauncher == null)
                { 
                    res = i;
                    break;
                }
            }
        }

        return res;
    }

    public void onLaserShot()
    {
        laserStrike.Shoot();
    }

    public void pushSelected (GameObject g)
    {
        selectedButtonStack.Push(g);
    }
    public GameObject popSelected ()
    {
        if (selectedButtonStack.Count > 0)
            return selectedButtonStack.Pop();
        return null;
    }

}
