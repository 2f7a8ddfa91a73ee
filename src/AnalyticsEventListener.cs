/*
 * Maps game events to analytics calls. Init needs GameController.inst to exist and subscribes
 * handlers through EventManager. Most events are logged by a fixed name through RegisterEvent.
 * Castle, rocket and rewarded-ad success events also, or instead, run handlers that build names
 * from game state or log Facebook app events. Each call to Init creates and passes a new set of
 * handlers.
 */
using UnityEngine;
using UnityEngine.Events;
using Firebase.Analytics;
using FlurrySDK;

public class AnalyticsEventListener : MonoBehaviour
{
    private CastleManager castleManager;

    private UnityAction newCastlePhaseListener;
    private UnityAction newRocketLevelListener;
    private UnityAction dpsBoostPressedListener;
    private UnityAction dpsBoostSuccessListener;
    private UnityAction dpsBoostFailListener;
    private UnityAction launchTimeBoostPressedListener;
    private UnityAction launchTimeBoostSuccessListener;
    private UnityAction launchTimeBoostFailListener;
    private UnityAction doubleOfflineRewardPressedListener;
    private UnityAction doubleOfflineRewardSuccessListener;
    private UnityAction doubleOfflineRewardFailListener;
    private UnityAction rocketForAdPressedListener;
    private UnityAction rocketForAdSuccessListener;
    private UnityAction rocketForAdFailListener;

    public static AnalyticsEventListener inst;

    void Awake()
    {
        if (inst == null)
        {
            inst = this;
        }
        else if (inst != this)
        {
            // Duplicates remove their whole game object, so only the first instance remains as
            // inst.
            Destroy(gameObject);
        }

        DontDestroyOnLoad(gameObject);
    }

    public void Init()
    {
        // Phase names need the castle manager on the game controller object; it is read once here.
        castleManager = GameController.inst.GetComponent<CastleManager>();

        Listen(newCastlePhaseListener, GameEvent.CASTLE_NEW_PHASE, RegisterNewPhase);
        // A new castle is reported only as a Facebook level event, not as a named analytics event.
        Listen(newCastlePhaseListener, GameEvent.NEW_CASTLE, RegisterNewCastle);
        
        Listen(newRocketLevelListener, GameEvent.NEW_ROCKET_LEVEL, RegisterNewRocketLevel);
        
        Listen(dpsBoostPressedListener, GameEvent.DPS_BOOST_FOR_AD_PRESSED, "dps_boost_for_ad_pressed");
        Listen(dpsBoostSuccessListener, GameEvent.DPS_BOOST_FOR_AD_SUCCESS, "dps_boost_for_ad_success");
        // Success events are subscribed twice: once for the named analytics event and once for the
        // Facebook rewarded-ad event.
        Listen(dpsBoostSuccessListener, GameEvent.DPS_BOOST_FOR_AD_SUCCESS, RegisterAdSuccess);
        Listen(dpsBoostFailListener, GameEvent.DPS_BOOST_FOR_AD_FAIL,  "dps_boost_for_ad_fail");
        
        Listen(launchTimeBoostPressedListener, GameEvent.LAUNCH_TIME_BOOST_FOR_AD_PRESSED, "launch_time_boost_for_ad_pressed");
        Listen(launchTimeBoostSuccessListener, GameEvent.LAUNCH_TIME_BOOST_FOR_AD_SUCCESS, "launch_time_boost_for_ad_success");
        Listen(launchTimeBoostSuccessListener, GameEvent.LAUNCH_TIME_BOOST_FOR_AD_SUCCESS, RegisterAdSuccess);
        Listen(launchTimeBoostFailListener, GameEvent.LAUNCH_TIME_BOOST_FOR_AD_FAIL, "launch_time_boost_for_ad_fail");
        
        Listen(doubleOfflineRewardPressedListener, GameEvent.DOUBLE_OFFLINE_REWARD_FOR_AD_PRESSED, "double_offline_reward_pressed");
        Listen(doubleOfflineRewardSuccessListener, GameEvent.DOUBLE_OFFLINE_REWARD_FOR_AD_SUCCESS, "double_offline_reward_success");
        Listen(doubleOfflineRewardSuccessListener, GameEvent.DOUBLE_OFFLINE_REWARD_FOR_AD_SUCCESS, RegisterAdSuccess);
        Listen(doubleOfflineRewardFailListener,  GameEvent.DOUBLE_OFFLINE_REWARD_FOR_AD_FAIL, "double_offline_reward_fail");
        
        Listen(rocketForAdPressedListener, GameEvent.ROCKET_FOR_AD_PRESSED, "rocket_for_ad_pressed");
        Listen(rocketForAdSuccessListener, GameEvent.ROCKET_FOR_AD_SUCCESS, "rocket_for_ad_success");
        Listen(rocketForAdSuccessListener, GameEvent.ROCKET_FOR_AD_SUCCESS, RegisterAdSuccess);
        Listen(rocketForAdFailListener, GameEvent.ROCKET_FOR_AD_FAIL, "rocket_for_ad_fail");
    }

    public void RegisterEvent(string eventName)
    {
        Debug.Log("REGISTERED: " + eventName);
        // The same name goes to GameAnalytics as a design event and to Unity Analytics, Firebase
        // and Flurry, so each back end counts it under one name.
        GameAnalyticsSDK.GameAnalytics.NewDesignEvent(eventName);
        UnityEngine.Analytics.Analytics.CustomEvent(eventName);	
        FirebaseAnalytics.LogEvent(eventName);	
        Flurry.LogEvent(eventName);
    }

    private void Listen(UnityAction action, GameEvent gameEvent, string eventString)
    {
        // The lambda captures eventString, so each subscription logs its own name.
        action = () =>
        {
            RegisterEvent(eventString);
        };
        EventManager.StartListening(gameEvent, action);
    }

    private void Listen(UnityAction action, GameEvent gameEvent, System.Action callback)
    {
        action = () =>
        {
            callback();
        };
        EventManager.StartListening(gameEvent, action);
    }

    private void RegisterNewPhase()
    {
        // Castle.Hit raises the phase event after SetPhase has advanced, so this names the phase
        // just reached, for example castle_2_phase_1.
        RegisterEvent("castle_" + castleManager.buildingIndex + "_phase_" + castleManager.castle.currentPhase);
        
    }

    private void RegisterNewCastle()
    {
        Facebook.Unity.FB.LogAppEvent("level_achieved");
    }

    private void RegisterAdSuccess()
    {
        Facebook.Unity.FB.LogAppEvent("rewarded_shown");
    }

    private void RegisterNewRocketLevel()
    {
        // Named from GameController's current Level, for example rocket_5.
        RegisterEvent("rocket_" + GameController.inst.Level);
        Facebook.Unity.FB.LogAppEvent("unlocked_unit");
    }
}
