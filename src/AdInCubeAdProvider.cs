/*
 * Implements the ad-provider contract on the AdinCube SDK. Start sets the per-platform app keys,
 * initialises interstitials, subscribes to SDK events and fetches the first rewarded video. From
 * then on, the SDK's rewarded events drive the flags and callbacks inherited from AdProvider: a
 * fetch sets isRewardedVideoLoaded, and a completed video runs OnRewardedVideoSuccess, clears it
 * and fetches the next one. Banner show and hide forward to the SDK and report through
 * OnBannerShow and OnBannerHide when redraw is true.
 */
using UnityEngine;

public class AdInCubeAdProvider : AdProvider
{
    public string appKeyAndroid;
    public string appKeyiOS;
    private bool didClose;
    
    // Use this for initialization
    private void Start()
    {
        AdinCube.SetAndroidAppKey(appKeyAndroid);
        AdinCube.SetIOSAppKey(appKeyiOS);
        AdinCube.Interstitial.Init();
        // Interstitial readiness comes only from this SDK event, which sets isInterstitialCached.
        AdinCubeInterstitialEventManager.OnAdCached += OnAdCached;
        AddRewardedHandlers();
        LoadRewardedVideo();
    }
    
    void OnDisable()
    {
    }

    public override void LoadRewardedVideo()
    {
        Debug.Log("Fetching ad...");
        // The flag drops before the fetch, so callers see no ad until OnAdFetched sets it again.
        isRewardedVideoLoaded = false;

        AdinCube.Rewarded.Fetch();
    }

    // Added once, from Start: a completed ad calls LoadRewardedVideo again, which only fetches.
    private void AddRewardedHandlers()
    {
        AdinCubeRewardedEventManager.OnAdFetched += () =>
        {
            Debug.Log("Ad fetched");
            isRewardedVideoLoaded = true;
            // Nothing may have asked to hear of the load, so it is invoked only when set.
            OnRewardedVideoLoaded?.Invoke();
            EventManager.TriggerEvent(GameEvent.REWARDED_VIDEO_LOADED);
        };

        AdinCubeRewardedEventManager.OnFetchError += (errorCode) =>
        {
            Debug.Log("Ad fetch error: " + errorCode);
        };

        AdinCubeRewardedEventManager.OnAdCompleted += () =>
        {
            Debug.Log("Ad shown");
            OnRewardedVideoSuccess();
            // Clearing the callback after running it keeps a later completion from rewarding the
            // same requester twice; the boost buttons assign it anew before each show.
            OnRewardedVideoSuccess = null;
            EventManager.TriggerEvent(GameEvent.REWARDED_VIDEO_SUCCESS);
            LoadRewardedVideo();
        };

        AdinCubeRewardedEventManager.OnError += (errorCode) =>
        {
            Debug.Log("Ad failed to display: " + errorCode);
            OnRewardedVideoLoaded?.Invoke();
        };
    }

    public override void ShowRewardedVideo()
    {
        if (isRewardedVideoLoaded)
        {
            AdinCube.Rewarded.Show();
            // Cleared at once, so a second request before the next fetch only logs instead of
            // showing again.
            isRewardedVideoLoaded = false;
        }
        else
        {
            Debug.Log("Ad not loaded.");
        }
    }

    public override void ShowBanner(bool redraw = true)
    {
        AdinCube.Banner.Show(AdinCube.Banner.Size.Banner320X50, AdinCube.Banner.Position.Bottom);
        // Each call adds a handler that removes itself once the banner shows, so shows don't stack.
        System.Action onShown = null;
        onShown = () =>
        {
            AdinCubeBannerEventManager.OnAdShown -= onShown;
            // AdManager passes redraw false when it hides and restores the banner around an
            // interstitial, so the layout callback is skipped then.
            if (redraw)
            {
                OnBannerShow();
            }
        };
        AdinCubeBannerEventManager.OnAdShown += onShown;
    }

    public override void HideBanner(bool redraw = true)
    {
        AdinCube.Banner.Hide();
        if (redraw)
        {
            OnBannerHide();
        }
    }

    public override Vector2 getBannerSize()
    {
        int width = AdinCube.Banner.GetWidth();
        int height = AdinCube.Banner.GetHeight();
        return new Vector2(width, height);
    }


    private void OnAdCached()
    {
        isInterstitialCached = true;
    }

    public override void ShowInterstitial()
    {
        Debug.Log("AdInCubeAdProvider:ShowInterstitial");
        AdinCube.Interstitial.Show();
        
    }
}
