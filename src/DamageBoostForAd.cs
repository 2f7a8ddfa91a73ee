/*
 * Drives the damage-boost button. Pressing it while no boost runs and a rewarded video is ready
 * installs this object's success and failure handlers on the ad provider and shows the ad. Success
 * starts the boost in GameController; the activation events then switch the button's look, and
 * Update shows the countdown.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class DamageBoostForAd : MonoBehaviour
{
    public Image BoostIndicator;
    public GameObject icon;
    public Text       timer;
    public Image      Bkg;

    public Sprite     NormalsSprite;
    public Sprite     ActivatedSprite;

    private CanvasGroup buttonCanvasGroup;
    void Awake()
    {
        EventManager.StartListening(GameEvent.DPS_BOOST_ACTIVATED, OnBoostActivated);
        EventManager.StartListening(GameEvent.DPS_BOOST_DEACTIVATED, OnBoostDeactivated);
        buttonCanvasGroup = GetComponent<CanvasGroup>();
    }

    void Update()
    {
        // Dimmed to half when no ad is ready and no boost is running.
        buttonCanvasGroup.alpha = AdManager.inst.isRewardedVideoLoaded || GameController.inst.DamageBoostEnabled ? 1 : 0.5f;

        if (GameController.inst.DamageBoostEnabled)
        {
            // Timer seconds shown as mm:ss, so 125.7 becomes 02:05.
            timer.text = ((int)GameController.inst.dpsBoostTimer / 60).ToString("00") + ":" +
                                    ((int)GameController.inst.dpsBoostTimer % 60).ToString("00");
            // The fill is one minus the timer's share of the maximum: 30 of 120 gives 0.75.
            BoostIndicator.fillAmount = 1 - (GameController.inst.dpsBoostTimer / GameController.inst.damageBoostMaxTime);
        }
    }

    public void ShowAd()
    {
        if (GameController.inst.DamageBoostEnabled)
        {
            return;
        }

        if (AdManager.inst.isRewardedVideoLoaded)
        {
            EventManager.TriggerEvent(GameEvent.DPS_BOOST_FOR_AD_PRESSED);
            // The handlers are set before showing, because a completed ad runs the provider's
            // success callback and then clears it.
            AdManager.inst.adProvider.OnRewardedVideoSuccess = OnAdSuccess;
            AdManager.inst.adProvider.OnRewardedVideoFail = OnAdFail;
            AdManager.inst.ShowRewardedVideo();
        }
    }

    public void OnAdSuccess()
    {
        GameController.inst.ActivateDPSBoost();
        EventManager.TriggerEvent(GameEvent.DPS_BOOST_FOR_AD_SUCCESS);
    }

    public void OnAdFail()
    {
        EventManager.TriggerEvent(GameEvent.DPS_BOOST_FOR_AD_FAIL);
    }

    public void OnBoostActivated()
    {
        Bkg.sprite     = ActivatedSprite;
        icon.SetActive(false);
        timer.gameObject.SetActive(true);
        BoostIndicator.gameObject.SetActive(true);
    }

    public void OnBoostDeactivated()
    {
        BoostIndicator.gameObject.SetActive(false);
        Bkg.sprite     = NormalsSprite;
        icon.SetActive(true);
        timer.gameObject.SetActive(false);
    }
}
