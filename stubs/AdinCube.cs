// Stand-in for the AdinCube ad network (interstitial, rewarded video, banner); nothing is really shown, written from how the game's scripts use it.
using System;
using UnityEngine;

public static class AdinCube
{
    internal static string AndroidAppKey { get; private set; }
    internal static string IOSAppKey { get; private set; }

    public static void SetAndroidAppKey(string key)
    {
        AndroidAppKey = key;
    }

    public static void SetIOSAppKey(string key)
    {
        IOSAppKey = key;
    }

    // Every answer comes on a later frame, never inside the call: the provider subscribes after calling.
    private static void Later(Action action)
    {
        Host.NextFrame(action);
    }

    internal static void ResetForHost()
    {
        AndroidAppKey = null;
        IOSAppKey = null;
        Banner.shown = false;
        AdinCubeInterstitialEventManager.Clear();
        AdinCubeRewardedEventManager.Clear();
        AdinCubeBannerEventManager.Clear();
    }

    public static class Interstitial
    {
        public static void Init()
        {
            Later(AdinCubeInterstitialEventManager.RaiseAdCached);
        }

        // Shows the cached one and caches the next.
        public static void Show()
        {
            Console.WriteLine("[AdinCube] interstitial shown");
            Later(AdinCubeInterstitialEventManager.RaiseAdCached);
        }
    }

    public static class Rewarded
    {
        public static void Fetch()
        {
            Later(AdinCubeRewardedEventManager.RaiseAdFetched);
        }

        // A shown video always completes.
        public static void Show()
        {
            Console.WriteLine("[AdinCube] rewarded video shown");
            Later(AdinCubeRewardedEventManager.RaiseAdCompleted);
        }
    }

    public static class Banner
    {
        public enum Size { Banner320X50 }
        public enum Position { Bottom }

        internal static bool shown;

        /// <summary>
        /// Size and position are ignored; the call only marks the banner shown and raises OnAdShown
        /// on a later frame, whereas AdinCube places a banner of that size at that position.
        /// </summary>
        public static void Show(Size size, Position position)
        {
            shown = true;
            Console.WriteLine("[AdinCube] banner shown");
            Later(AdinCubeBannerEventManager.RaiseAdShown);
        }

        public static void Hide()
        {
            shown = false;
            Console.WriteLine("[AdinCube] banner hidden");
        }

        public static int GetWidth()
        {
            return shown ? 320 : 0;
        }

        public static int GetHeight()
        {
            return shown ? 50 : 0;
        }
    }
}

public static class AdinCubeInterstitialEventManager
{
    public static event Action OnAdCached;

    internal static void RaiseAdCached()
    {
        OnAdCached?.Invoke();
    }

    internal static void Clear()
    {
        OnAdCached = null;
    }
}

public static class AdinCubeRewardedEventManager
{
    public static event Action OnAdFetched;
    public static event Action OnAdCompleted;
    // The stand-in never fails, so these two are never raised.
#pragma warning disable CS0414
    public static event Action<string> OnFetchError;
    public static event Action<string> OnError;
#pragma warning restore CS0414

    internal static void RaiseAdFetched()
    {
        OnAdFetched?.Invoke();
    }

    internal static void RaiseAdCompleted()
    {
        OnAdCompleted?.Invoke();
    }

    internal static void Clear()
    {
        OnAdFetched = null;
        OnAdCompleted = null;
        OnFetchError = null;
        OnError = null;
    }
}

public static class AdinCubeBannerEventManager
{
    public static event Action OnAdShown;

    internal static void RaiseAdShown()
    {
        OnAdShown?.Invoke();
    }

    internal static void Clear()
    {
        OnAdShown = null;
    }
}
