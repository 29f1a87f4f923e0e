// Stand-in for UnityEngine's runtime services: simulated Time, settable Input, Screen,
// Application, PlayerPrefs kept in a file (as a device keeps them), Debug to standard error,
// RenderSettings and the attributes the scripts carry.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public static class Time
    {
        /// <summary>Simulated seconds per frame; 1/60 by default.</summary>
        public static float frameDelta = 1f / 60f;
        public static float deltaTime;
        public static float time;
        public static float unscaledTime;
        public static float timeScale = 1f;
        public static int frameCount;
        /// <summary>
        /// Always the fixed frameDelta in this stub; Unity measures how long the frame really took.
        /// </summary>
        public static float unscaledDeltaTime { get { return frameDelta; } }
        /// <summary>
        /// Follows the simulated unscaledTime field, not wall-clock seconds as in Unity.
        /// </summary>
        public static float realtimeSinceStartup { get { return unscaledTime; } }
    }

    public enum KeyCode { None = 0, Space = 32, A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z }

    public static class Input
    {
        static bool mouse, mousePrev, mouseNow;
        static readonly HashSet<KeyCode> keysPressed = new HashSet<KeyCode>(), keysDown = new HashSet<KeyCode>();
        public static Vector3 mousePosition;

        /// <summary>Host: presses or releases the primary button (the finger on the screen).</summary>
        public static void SetMouseButton(bool down) { mouse = down; }
        /// <summary>Host: presses a key for the next frame.</summary>
        public static void PressKey(KeyCode key) { keysPressed.Add(key); }

        internal static void BeginFrame()
        {
            mousePrev = mouseNow;
            mouseNow = mouse;
            keysDown.Clear();
            keysDown.UnionWith(keysPressed);
            keysPressed.Clear();
        }

        /// <summary>
        /// Only button 0 can ever report pressed in this stub; Unity also reports the right and
        /// middle buttons (1 and 2).
        /// </summary>
        public static bool GetMouseButton(int button) { return button == 0 && mouseNow; }
        public static bool GetMouseButtonDown(int button) { return button == 0 && mouseNow && !mousePrev; }
        public static bool GetMouseButtonUp(int button) { return button == 0 && !mouseNow && mousePrev; }
        public static bool GetKeyDown(KeyCode key) { return keysDown.Contains(key); }
    }

    public static class Screen
    {
        public static int width = 1080;
        public static int height = 1920;
    }

    public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, LinuxEditor = 16 }
    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

    public static class Application
    {
        public static int targetFrameRate = -1;
        public static bool isEditor = false;
        public static string identifier = "com.example.game";
        public static RuntimePlatform platform = RuntimePlatform.LinuxPlayer;
        public static NetworkReachability internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        /// <summary>The pages asked for, in order (nothing is opened on this machine).</summary>
        public static readonly List<string> OpenedUrls = new List<string>();
        public static void OpenURL(string url) { OpenedUrls.Add(url); Debug.Log("Application.OpenURL: " + url); }
    }

    /// <summary>Kept in a file, one key a line, so that a second start goes on where the first
    /// stopped. The file is the PLAYERPREFS_FILE setting, else playerprefs.txt in the working folder.</summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, string> values;
        static string path;

        public static string FilePath
        {
            get { return path ?? Environment.GetEnvironmentVariable("PLAYERPREFS_FILE") ?? "playerprefs.txt"; }
            set { path = value; values = null; }
        }

        static Dictionary<string, string> Values
        {
            get
            {
                if (values != null) return values;
                values = new Dictionary<string, string>();
                if (File.Exists(FilePath))
                    foreach (string line in File.ReadAllLines(FilePath))
                    {
                        int tab = line.IndexOf('\t');
                        if (tab > 0) values[line.Substring(0, tab)] = Uri.UnescapeDataString(line.Substring(tab + 1));
                    }
                return values;
            }
        }

        static void Put(string key, string value)
        {
            Values[key] = value;
            var lines = new List<string>();
            foreach (var kv in values) lines.Add(kv.Key + "\t" + Uri.EscapeDataString(kv.Value));
            File.WriteAllLines(FilePath, lines);
        }

        public static int GetInt(string key, int defaultValue = 0) { return Values.TryGetValue(key, out var v) && int.TryParse(v, out int i) ? i : defaultValue; }
        public static void SetInt(string key, int value) { Put(key, value.ToString()); }
        public static string GetString(string key, string defaultValue = "") { return Values.TryGetValue(key, out var v) ? v : defaultValue; }
        public static void SetString(string key, string value) { Put(key, value ?? ""); }
    }

    public static class Debug
    {
        /// <summary>Where the log goes; standard error by default.</summary>
        public static TextWriter Writer = Console.Error;
        public static void Log(object message) { Writer.WriteLine(message); }
        public static void LogError(object message) { Writer.WriteLine("Error: " + message); }
    }

    public static class RenderSettings
    {
        public static bool fog;
        public static Color fogColor;
    }

    [AttributeUsage(AttributeTargets.Field)] public class HideInInspector : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
    [AttributeUsage(AttributeTargets.Field)] public class SpaceAttribute : Attribute { public SpaceAttribute() { } public SpaceAttribute(float height) { } }
    [AttributeUsage(AttributeTargets.Class)] public class CreateAssetMenuAttribute : Attribute { public string fileName; public string menuName; }
}
