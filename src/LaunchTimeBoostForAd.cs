/*
 * Drives the launch-time boost button, which slides in and out on a timer while no boost runs.
 * Update counts the timer down and, at zero, flips hidden, alternating showTime on screen with
 * hideTime off it, and the button is not interactable while hidden. Pressing it with a rewarded
 * video ready installs this object's ad handlers and shows the ad. Success starts the boost, whose
 * activation event pins the button on screen with a countdown; deactivation sends it off screen
 * for hideTime.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class LaunchTimeBoostForAd : MonoBehaviour
{
    public Image BoostIndicator;
    public float showTime;
    public float hideTime;
    public GameObject icon;
    public Text       timerText;
    public Image      Bkg;

    public Sprite     NormalsSprite;
    public Sprite     ActivatedSprite;

    private CanvasGroup buttonCanvasGroup;
    private Button button;

    private bool hidden = false;
    private float timer;

    void Awake()
    {
        hidden = false;
        // It starts visible, so the first slide out comes after showTime seconds.
        timer = showTime;
        button = GetComponent<Button>();
        buttonCanvasGroup = GetComponent<CanvasGroup>();
        EventManager.StartListening(GameEvent.LAUNCH_TIME_BOOST_ACTIVATED, OnLaunchTimeBoostActivated);
        EventManager.StartListening(GameEvent.LAUNCH_TIME_BOOST_DEACTIVATED, OnLaunchTimeBoostDeactivated);
        ShowButton();
    }

    // A destroyed button stops listening, so the boost events never reach it.
    void OnDestroy()
    {
        EventManager.StopListening(GameEvent.LAUNCH_TIME_BOOST_ACTIVATED, OnLaunchTimeBoostActivated);
        EventManager.StopListening(GameEvent.LAUNCH_TIME_BOOST_DEACTIVATED, OnLaunchTimeBoostDeactivated);
    }

    void Update()
    {
        buttonCanvasGroup.alpha = AdManager.inst.isRewardedVideoLoaded || GameController.inst.LaunchTimeBoostEnabled ? 1 : 0.5f;
        // The slide cycle pauses while the boost runs, keeping the countdown on screen.
        if (!GameController.inst.LaunchTimeBoostEnabled)
        {
            timer = timer - Time.deltaTime;
            if (timer <= 0)
            {
                hidden = !hidden;
                button.interactable = !hidden;
                // With showTime 10 and hideTime 5, the button stays in for 10 s, then out for 5 s,
                // and so on.
                timer = hidden ? hideTime : showTime;

                if (hidden)
                {
                    HideButton();
                }
                else
                {
                    ShowButton();
                }
            }
        }


        if (GameController.inst.LaunchTimeBoostEnabled)
        {
            // Timer seconds shown as mm:ss, so 65.2 becomes 01:05.
            timerText.text = ((int) GameController.inst.launchTimeBoostTimer / 60).ToString("00") + ":" +
                                    ((int)GameController.inst.launchTimeBoostTimer % 60).ToString("00");
            // The fill is one minus the timer's share of the maximum: 15 of 60 gives 0.75.
            BoostIndicator.fillAmount = 1 - (GameController.inst.launchTimeBoostTimer / GameController.inst.launchTimeBoostMaxTime);
        }
    }

    private void ShowButton()
    {
        // Anchored x of -250 is the shown position and 0 the hidden one; each slide takes half a
        // second.
        GetComponent<RectTransform>().DOAnchorPosX(-250, 0.5f).SetEase(Ease.OutCubic);
    }

    private void HideButton()
    {
        GetComponent<RectTransform>().DOAnchorPosX(0, 0.5f).SetEase(Ease.InCubic);
    }

    public void ShowAd()
    {
        if (GameController.inst.LaunchTimeBoostEnabled)
        {
            return;
        }

        if (AdManager.inst.isRewardedVideoLoaded)
        {
            EventManager.TriggerEvent(GameEvent.LAUNCH_TIME_BOOST_FOR_AD_PRESSED);
            AdManager.inst.adProvider.OnRewardedVideoSuccess = OnAdSuccess;
            AdManager.inst.adProvider.OnRewardedVideoFail = OnAdFail;
            AdManager.inst.ShowRewardedVideo();
        }
    }

    public void OnAdSuccess()
    {
        EventManager.TriggerEvent(GameEvent.LAUNCH_TIME_BOOST_FOR_AD_SUCCESS);
        GameController.inst.ActivateLaunchTimeBoost();
    }

    public void OnAdFail()
    {
        EventManager.TriggerEvent(GameEvent.LAUNCH_TIME_BOOST_FOR_AD_FAIL);
    }

    public void OnLaunchTimeBoostActivated()
    {
        // The button, and its boost timer, shows while the boost runs, even if it had slid off
        // while the ad played.
        hidden         = false;
        button.interactable = true;
        ShowButton();
        Bkg.sprite     = ActivatedSprite;
        icon.SetActive(false);
        timerText.gameObject.SetActive(true);
        BoostIndicator.gameObject.SetActive(true);
    }

    public void OnLaunchTimeBoostDeactivated()
    {
        BoostIndicator.gameObject.SetActive(false);
        Bkg.sprite     = NormalsSprite;
        icon.SetActive(true);
        timerText.gameObject.SetActive(false);
        hidden = true;
        button.interactable = false;
        // Restarting at hideTime keeps the button off screen for a full hide period before the
        // cycle resumes.
        timer = hideTime;
        HideButton();
    }
}
