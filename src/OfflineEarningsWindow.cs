/*
 * Dialog offering the offline reward three ways: plain, doubled for a rewarded ad, or tripled for
 * three crystals. Invalidate fills the labels from GameController.offlineReward, and each button
 * passes a multiplier to TakeOfflineReward.
 */
using UnityEngine;
using UnityEngine.UI;

public class OfflineEarningsWindow : BaseDialog
{
    public string OFFLINE_EARNINGS = "While you were away your  rockets earned";
    public Text coinsLabel;
    public CanvasGroup button2xCanvasGroup;
    public CanvasGroup button3xCanvasGroup;
    public Text adButtonText;
    public Text crystalButtonText;

    public const float maxSeconds = 8 * 60 * 60;

    public override DialogManager.DIALOG_ID getID()
    {
        return DialogManager.DIALOG_ID.OfflineEarningsDlg;
    }

    private void OnEnable()
    {
        base.OnEnable();
        Invalidate(); 
    }

    public override void Invalidate()
    {
        var reward = GameController.inst.offlineReward;
        coinsLabel.text = OFFLINE_EARNINGS + " " + reward.ToShortenedString() + " $";
        // The labels add the earnings boost percent on top: a reward of 1000 with boost 50 shows
        // 3000 for the ad and 4500 for crystals.
        adButtonText.text = (reward * 2 + reward * 2 * GameController.inst.IncomingEarningsBoost / 100f).ToShortenedString();
        crystalButtonText.text = (reward * 3 + reward * 3 * GameController.inst.IncomingEarningsBoost / 100f).ToShortenedString();
        // The crystal button's dimming is set only here, while the ad button's is re-polled in
        // Update.
        button3xCanvasGroup.alpha = GameController.inst.Crystals >= 3 ? 1 : 0.5f;
    }

    private void Update()
    {
        button2xCanvasGroup.alpha = AdManager.inst.isRewardedVideoLoaded ? 1 : 0.5f;
    }

    public void ShowAd()
    {
        if (!AdManager.inst.isRewardedVideoLoaded)
        {
            return;
        }
        
        EventManager.TriggerEvent(GameEvent.DOUBLE_OFFLINE_REWARD_FOR_AD_PRESSED);
        // The callbacks are set on the provider before the video starts, so its result reaches
        // this window.
        AdManager.inst.adProvider.OnRewardedVideoSuccess = TakeDoubleReward;
        AdManager.inst.adProvider.OnRewardedVideoFail = OnAdFail;
        AdManager.inst.ShowRewardedVideo();
    }

    public void OnAdFail()
    {
        EventManager.TriggerEvent(GameEvent.DOUBLE_OFFLINE_REWARD_FOR_AD_FAIL);
    }

    public void TakeDoubleReward()
    {
        EventManager.TriggerEvent(GameEvent.DOUBLE_OFFLINE_REWARD_FOR_AD_SUCCESS);
        GameController.inst.TakeOfflineReward(2f);
    }

    public void TakeReward()
    {
        GameController.inst.TakeOfflineReward(1f);
    }

    public void TakeRewardForCrystals()
    {
        // Without enough crystals, the player still gets the 1x reward and is sent to the crystals
        // shop.
        if (GameController.inst.Crystals >= 3)
        {
            GameController.inst.Crystals -= 3;
            GameController.inst.TakeOfflineReward(3f);
        }
        else
        {
            GameController.inst.TakeOfflineReward(1f);
            GameController.inst.GoToCrystalsShop();
        }
    }
}
