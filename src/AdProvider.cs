/*
 * Abstract base for the ad networks. AdManager and the boost buttons read its two readiness flags
 * and set its callbacks, which the concrete provider runs when its network reports a result.
 */
using UnityEngine;

public abstract class AdProvider : MonoBehaviour
{
    public bool isRewardedVideoLoaded;
    public bool isInterstitialCached;

    public System.Action OnRewardedVideoLoaded;
    public System.Action OnRewardedVideoSuccess;
    public System.Action OnRewardedVideoFail;

    public System.Action OnBannerShow;
    public System.Action OnBannerHide;

    public abstract void LoadRewardedVideo();

    public abstract void ShowRewardedVideo();

    public abstract void ShowInterstitial();

    public abstract void ShowBanner(bool redraw = true);

    public abstract void HideBanner(bool redraw = true);

    public abstract Vector2 getBannerSize();
}
