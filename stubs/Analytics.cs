// Stand-in for the analytics services (GameAnalytics, Unity Analytics, Firebase, Flurry, Facebook); each event is only printed, written from how the game's scripts use them.
using System;
using System.Collections.Generic;

namespace GameAnalyticsSDK
{
    public static class GameAnalytics
    {
        /// <summary>
        /// Empty here, unlike GameAnalytics, which starts its SDK with the game's settings.
        /// </summary>
        public static void Initialize()
        {
        }

        public static void NewDesignEvent(string eventName)
        {
            Console.WriteLine("[GameAnalytics] " + eventName);
        }
    }
}

namespace UnityEngine.Analytics
{
    public enum AnalyticsResult { Ok }

    public static class Analytics
    {
        public static AnalyticsResult CustomEvent(string customEventName)
        {
            Console.WriteLine("[UnityAnalytics] " + customEventName);
            return AnalyticsResult.Ok;
        }
    }
}

namespace Firebase.Analytics
{
    public static class FirebaseAnalytics
    {
        public static void LogEvent(string name)
        {
            Console.WriteLine("[Firebase] " + name);
        }
    }
}

namespace FlurrySDK
{
    public static class Flurry
    {
        public enum LogLevel { VERBOSE }

        public static void LogEvent(string eventId)
        {
            Console.WriteLine("[Flurry] " + eventId);
        }

        // The settings are accepted and ignored; Build starts nothing.
        public class Builder
        {
            public Builder WithLogEnabled(bool enabled)
            {
                return this;
            }

            public Builder WithLogLevel(LogLevel level)
            {
                return this;
            }

            public Builder WithCrashReporting(bool enabled)
            {
                return this;
            }

            public Builder WithIncludeBackgroundSessionsInMetrics(bool include)
            {
                return this;
            }

            public Builder WithContinueSessionMillis(long millis)
            {
                return this;
            }

            public void Build(string apiKey)
            {
            }
        }
    }
}

namespace Facebook.Unity
{
    public delegate void InitDelegate();
    public delegate void HideUnityDelegate(bool isUnityShown);

    public static class FB
    {
        public static bool IsInitialized { get; private set; }

        // Initialises at once and calls back inside the call.
        public static void Init(InitDelegate onInitComplete, HideUnityDelegate onHideUnity = null)
        {
            IsInitialized = true;
            onInitComplete?.Invoke();
        }

        public static void ActivateApp()
        {
            Console.WriteLine("[Facebook] activate_app");
        }

        /// <summary>
        /// valueToSum and parameters are ignored and only the name is printed, whereas the Facebook
        /// SDK sends them with the event.
        /// </summary>
        public static void LogAppEvent(string logEvent, float? valueToSum = null, Dictionary<string, object> parameters = null)
        {
            Console.WriteLine("[Facebook] " + logEvent);
        }

        internal static void ResetForHost()
        {
            IsInitialized = false;
        }
    }
}
