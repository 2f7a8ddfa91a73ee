/*
 * Provider with no network behind it. Every call does nothing and the banner size is zero, and
 * nothing here sets the readiness flags, so AdManager still runs when this is assigned.
 */
using UnityEngine;

public class AudienceNetworkAdProvider : AdProvider
{
    private bool didClose;
    
    // Use this for initialization
    void Start()
    {
        LoadRewardedVideo();
    }

    public override void LoadRewardedVideo()
    {
        
    }

    public override void ShowRewardedVideo()
    {
        
    }

    public override void ShowBanner(bool redraw = true)
    {
        
    }

    public override void HideBanner(bool redraw = true)
    {
       
    }

    public override void ShowInterstitial()
    {
       
    }

    public override Vector2 getBannerSize()
    {
        return Vector2.zero;
    }
}
