/*
 * Keeps one persistent ad front end that forwards to the assigned AdProvider and adds the rules
 * for non-rewarded ads. The disable preference lives in PlayerPrefs and is read back on every get.
 * It gates interstitials, banners and the reported banner size, while rewarded videos ignore it.
 * Interstitials are throttled: a show needs a cached ad, at least three requests since the last
 * reset and more than ShowInterstitialInterval seconds since the last one shown.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AdManager : MonoBehaviour
{
    public static AdManager inst;
    public AdProvider adProvider;

    /// <summary>
    /// Requests counted since the last interstitial or rewarded video; ShowInterstitial shows only
    /// from the third on.
    /// </summary>
    [HideInInspector] private int needShowCounter;
    [HideInInspector] private float lastTimeShowInterstitial;
    public bool forceDisableNonRewardedAd;

    public int ShowInterstitialInterval = 30;

    public bool DisableNonRewardedAd
    {
        get
        {
            // The force flag makes the getter report ads as disabled, regardless of the stored
            // preference.
            if (forceDisableNonRewardedAd)
            {
                return true;
            }
            var val = PlayerPrefs.GetInt("AdManager.disable_ad", 0);
            disableNonRewardedAd = (val == 1 ? true : false);
            return disableNonRewardedAd;
        }
        set
        {
            disableNonRewardedAd = value;
            PlayerPrefs.SetInt("AdManager.disable_ad", (disableNonRewardedAd ? 1 : 0));
            PlayerPrefs.Save();
            if (value)
            {
                HideBanner();
            }
        }
    }

    private bool disableNonRewardedAd;

    void Awake()
    {
        if (inst == null)
        {
            inst = this;
            DontDestroyOnLoad(this.gameObject);
        }
        else
        {
            // Any later copy is destroyed at once, so inst keeps the first instance and only that
            // one survives scene loads.
            DestroyImmediate(gameObject);
        }
    }

    public void LoadRewardedVideo()
    {
        adProvider.LoadRewardedVideo();
    }

    public void ShowRewardedVideo()
    {
        // A rewarded video restarts the interstitial count, so three more requests are needed
        // after it.
        needShowCounter = 0;
        adProvider.ShowRewardedVideo();
    }

    public void ShowInterstitial()
    {
        Debug.Log("ShowInterstitial");
        if (!DisableNonRewardedAd)
        {
            if (isInsterstitialLoaded)
            {
                needShowCounter++;
                // Example with the default interval of 30, after a show at time 0: requests at 10
                // s, 20 s and 50 s count 1, 2 and 3. The third passes because 50 - 0 > 30. Had it
                // come at 25 s, it would not pass, and the count would keep rising.
                if (needShowCounter >= 3 && Time.time - lastTimeShowInterstitial > ShowInterstitialInterval)
                {
                    ResetInterstitialCounter();
                    adProvider.ShowInterstitial();
                    // The banner is hidden without the layout callback and brought back 30 seconds
                    // later, also without it.
                    HideBanner(false);
                    StartCoroutine(WaitAndDo(30, () => {
                        ShowBanner(false);
                    }));

                }
            }
            else
            {
                Debug.Log("Interstitial not loaded");
            }
        }
        else
        {
            Debug.Log("Interstitial disabled");
        }
    }

    private IEnumerator WaitAndDo(float time, System.Action action)
    {
        yield return new WaitForSeconds(time);
        action();
    }

    public void ResetInterstitialCounter()
    {
        needShowCounter = 0;
        lastTimeShowInterstitial = Time.time;
    }

    public void ShowBanner(bool redraw = true)
    {
        Debug.Log("Show Banner");
        if (!DisableNonRewardedAd)
        {
            adProvider.ShowBanner(redraw);
        }
    }

    public void HideBanner(bool redraw = true)
    {
        Debug.Log("Hide Banner");
        adProvider.HideBanner(redraw);
    }

    public Vector2 getBannerSize()
    {
        if (DisableNonRewardedAd)
        {
            return new Vector2(0, 0);
        }
        else
        {
            return adProvider.getBannerSize();
        }
    }

    public bool isRewardedVideoLoaded
    {
        get { return adProvider.isRewardedVideoLoaded; }
    }

    private bool isInsterstitialLoaded
    {
        get { return adProvider.isInterstitialCached; }
    }
}
