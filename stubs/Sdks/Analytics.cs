// Stand-ins for the analytics services Facebook, Adjust, GameAnalytics and Firebase Analytics
// (not rebuilt): they initialise and keep the events they are sent, so a test can read them.
using System.Collections.Generic;
using UnityEngine;

namespace Facebook.Unity
{
    public delegate void InitDelegate();
    public delegate void HideUnityDelegate(bool isUnityShown);

    public static class FB
    {
        public static bool IsInitialized { get; private set; }
        public static int activations;
        public static readonly List<string> LoggedEvents = new List<string>();

        public static void Init(InitDelegate onInitComplete, HideUnityDelegate onHideUnity = null)
        {
            // onInitComplete runs at once, inside Init, and onHideUnity is never called. The
            // Facebook SDK calls back only when its initialisation has finished.
            IsInitialized = true;
            Debug.Log("Facebook stand-in: initialised");
            onInitComplete?.Invoke();
        }

        public static void ActivateApp() { activations++; Debug.Log("Facebook stand-in: app activated"); }

        public static void LogAppEvent(string logEvent, float? valueToSum = null, Dictionary<string, object> parameters = null)
        {
            LoggedEvents.Add(logEvent);
            Debug.Log("Facebook stand-in: event " + logEvent);
        }
    }
}

namespace Facebook.MiniJSON
{
    public static class Json { }
}

namespace com.adjust.sdk
{
    public class AdjustEvent
    {
        public readonly string eventToken;
        public AdjustEvent(string eventToken) { this.eventToken = eventToken; }
    }

    public static class Adjust
    {
        public static readonly List<string> TrackedEvents = new List<string>();
        public static void trackEvent(AdjustEvent adjustEvent)
        {
            TrackedEvents.Add(adjustEvent.eventToken);
            Debug.Log("Adjust stand-in: event " + adjustEvent.eventToken);
        }
    }
}

namespace GameAnalyticsSDK
{
    public static class GameAnalytics
    {
        public static bool Initialized { get; private set; }
        public static void Initialize() { Initialized = true; Debug.Log("GameAnalytics stand-in: initialised"); }
    }
}

namespace Firebase.Analytics
{
    public static class FirebaseAnalytics
    {
        public static readonly List<string> LoggedEvents = new List<string>();
        public static void LogEvent(string name)
        {
            LoggedEvents.Add(name);
            Debug.Log("Firebase Analytics stand-in: event " + name);
        }
    }
}
