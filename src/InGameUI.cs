/*
 * Keeps the in-game HUD in step with game state. Awake subscribes a refresh method to each
 * relevant game event and switches off the hideInRelease objects. Start pulls every value once,
 * and Update only toggles the rewarded-rocket badge. Each refresh reads its value straight from
 * GameController.
 */
using UnityEngine;
using UnityEngine.UI;

public class InGameUI : MonoBehaviour
{
    public UIBar crystalBar;
    public UIBar hpBar;
    public UIBar coinsBar;
    public UIBar dpsBar;
    public Text rocketPriceLabel;
    public Text levelBar;
    public GameObject rocketForAdAvailableBadge;
    public GameObject[] hideInRelease;

    private Animator coinsBarAnimator;
    
    void Awake()
    {
        coinsBarAnimator = coinsBar.GetComponent<Animator>();
        // Several events share one handler; for example, every launcher and boost change just
        // recalculates DPS.
        EventManager.StartListening(GameEvent.CASTLE_IMPACT, UpdateHpBar);                
        EventManager.StartListening(GameEvent.CASTLE_MANAGER_INIT, UpdateHpBar);
        EventManager.StartListening(GameEvent.BUY_ROCKET, UpdateRocketPrice);
        EventManager.StartListening(GameEvent.ROCKET_IMPACT, UpdateRocketPrice);
        EventManager.StartListening(GameEvent.DATA_LOADED, UpdateAll);
        EventManager.StartListening(GameEvent.COINS_CHANGED, UpdateCoinsBar);
        EventManager.StartListening(GameEvent.NEW_CASTLE, OnCastleSwitch);
        EventManager.StartListening(GameEvent.NOT_ENOUGH_MONEY, OnNotEnoughMoney);        
        EventManager.StartListening(GameEvent.ROCKET_PLACED_TO_LAUNCHER, UpdateDPS);
        EventManager.StartListening(GameEvent.ROCKET_RETURNED_FROM_LAUNCHER, UpdateDPS);
        EventManager.StartListening(GameEvent.DPS_BOOST_ACTIVATED, UpdateDPS);
        EventManager.StartListening(GameEvent.DPS_BOOST_DEACTIVATED, UpdateDPS);
        EventManager.StartListening(GameEvent.ROCKET_DAMAGE_BOOST_INCREASE, UpdateDPS);
        EventManager.StartListening(GameEvent.LAUNCH_TIME_BOOST_ACTIVATED, UpdateDPS);
        EventManager.StartListening(GameEvent.LAUNCH_TIME_BOOST_DEACTIVATED, UpdateDPS);
        EventManager.StartListening(GameEvent.NEW_ROCKET_LEVEL, UpdateLevel);
        EventManager.StartListening(GameEvent.CRYSTALS_CHANGED, UpdateCrystalsBar);

        // Every hideInRelease object is switched off at startup, whatever the build.
        foreach (var obj in hideInRelease)
        {
            obj.SetActive(false);
        }
    }

    private void Start()
    {
        // Start follows every Awake in the scene, so this first pull does not depend on which
        // events have already fired.
        UpdateAll();
        OnCastleSwitch();
    }

    private void Update()
    {
        // The badge needs all three conditions: a rocket available for an ad, a level above 5, and
        // a loaded rewarded video. It is re-checked every frame.
        if(rocketForAdAvailableBadge)
        {
            rocketForAdAvailableBadge.SetActive(GameController.inst.CanGetRocketForAd 
                                                && GameController.inst.Level > 5 
                                                && AdManager.inst.isRewardedVideoLoaded);
        }
    }

    private void UpdateHpBar()
    {
        // Without a castle the bar keeps its old values.
        if (GameController.inst.GetCastle() == null)
            return;

        if (hpBar != null)
        {
            hpBar.SetValue(GameController.inst.GetCastle().GetHP());
            hpBar.SetMaxValue(GameController.inst.GetCastle().GetMaxHP());
        }
    }

    private void UpdateCoinsBar()
    {
        if (coinsBar != null)
        {
            coinsBar.SetValue(GameController.inst.Coins);
        }
    }

    private void UpdateRocketPrice()
    {
        var price = GameController.inst.GetRocketManager().GetRocketPrice(GameController.inst.GetDefaultRocketIndex());
        rocketPriceLabel.text = price.ToShortenedString();
        // The price takes the alert colour when coins fall short, for example 90 coins against a
        // price of 100.
        rocketPriceLabel.color = GameController.inst.Coins < price ? UIController.inst.alertColor : Color.white;
    }

    private void UpdateAll()
    {
        UpdateHpBar();
        UpdateCoinsBar();
        UpdateRocketPrice();
        UpdateDPS();
        UpdateLevel();
        UpdateCrystalsBar();
    }

    private void OnCastleSwitch()
    {
        if (GameController.inst.GetCastleManager().castle == null)
            return;
    }

    void OnNotEnoughMoney()
    {
        if (coinsBarAnimator != null)
        {
            // Fires the "NotEnoughMoney" trigger on the coins bar's Animator, if it has one.
            coinsBarAnimator.SetTrigger("NotEnoughMoney");
        }
    }

    void UpdateDPS()
    {
        dpsBar.SetValue(GameController.inst.DPS);
    }

    void UpdateLevel()
    {
        // Displays Level plus one, so Level 0 shows as 1.
        levelBar.text = (GameController.inst.Level + 1).ToString();
    }
    
    void UpdateCrystalsBar()
    {
        if (crystalBar != null)
        {
            crystalBar.SetValue(GameController.inst.Crystals);
        }
    }
}
