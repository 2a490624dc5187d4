// Stand-in for the Unity engine: Application, Time (game time, 1/30 s a frame), Screen, SystemInfo,
// Random, Debug (one line each to standard output) and PlayerPrefs (kept in a file in
// persistentDataPath). The host sets the platform, paths and screen size through plain setters.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, LinuxEditor = 16, WebGLPlayer = 17, WSAPlayerX86 = 18, WSAPlayerX64 = 19, WSAPlayerARM = 20 }
    public enum NetworkReachability { NotReachable = 0, ReachableViaCarrierDataNetwork = 1, ReachableViaLocalAreaNetwork = 2 }
    public enum ScreenOrientation { Unknown = 0, Portrait = 1, PortraitUpsideDown = 2, LandscapeLeft = 3, LandscapeRight = 4, AutoRotation = 5, Landscape = 3 }
    public enum LogType { Error = 0, Assert = 1, Warning = 2, Log = 3, Exception = 4 }

    public static class Application
    {
        static readonly string defaultRoot = Path.Combine(Path.GetTempPath(), "unity-standin");
        static string persistent = Path.Combine(defaultRoot, "persistent"), cache = Path.Combine(defaultRoot, "cache");
        internal static bool quitRequested;

        public static RuntimePlatform platform { get; set; } = RuntimePlatform.Android;
        public static bool isEditor => platform == RuntimePlatform.WindowsEditor || platform == RuntimePlatform.OSXEditor || platform == RuntimePlatform.LinuxEditor;
        /// <summary>
        /// Always true in this stub, whereas in Unity it is false in the editor outside play mode.
        /// </summary>
        public static bool isPlaying => true;
        public static bool isMobilePlatform => platform == RuntimePlatform.Android || platform == RuntimePlatform.IPhonePlayer;
        public static string dataPath { get; set; } = Path.Combine(defaultRoot, "Data");
        public static string streamingAssetsPath { get; set; } = Path.Combine(defaultRoot, "Data", "StreamingAssets");
        public static string persistentDataPath { get => Ensure(persistent); set => persistent = value; }
        public static string temporaryCachePath { get => Ensure(cache); set => cache = value; }
        static string Ensure(string dir) { if (dir != null && !dir.Contains("://")) Directory.CreateDirectory(dir); return dir; }
        public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;

        public static string version { get; set; } = "1.0";
        public static string productName { get; set; } = "ZalraVik";
        public static string companyName { get; set; } = "Braroto";
        public static string bundleIdentifier { get; set; } = "com.braroto.app";
        public static string identifier => bundleIdentifier;
        public static string unityVersion { get; set; } = "5.6.7f1";
        public static int targetFrameRate { get; set; } = -1;
        public static bool runInBackground { get; set; }

        public static string loadedLevelName { get; internal set; } = "";
        public static int loadedLevel => new List<string>(Engine.scenes.Keys).IndexOf(loadedLevelName);
        public static void LoadLevel(string name) => Engine.RequestScene(name, null);
        public static AsyncOperation LoadLevelAsync(string name) { var op = new AsyncOperation(); Engine.RequestScene(name, op); return op; }
        /// <summary>
        /// Only sets quitRequested; Unity's Quit shuts the player down and is ignored in the
        /// editor.
        /// </summary>
        public static void Quit() => quitRequested = true;
        /// <summary>
        /// Only logs the address, whereas Unity opens it with the system's handler.
        /// </summary>
        public static void OpenURL(string url) => Debug.Log("OpenURL: " + url);

        public delegate void LogCallback(string condition, string stackTrace, LogType type);
        public static event LogCallback logMessageReceived;
        public static void RegisterLogCallback(LogCallback handler) => logMessageReceived += handler;
        internal static void RaiseLog(string condition, string stackTrace, LogType type)
        {
            try { logMessageReceived?.Invoke(condition, stackTrace, type); } catch { }
        }
    }

    public static class Time
    {
        public static float timeScale { get; set; } = 1f;
        public static float deltaTime => (float)(Engine.FrameTime * timeScale);
        public static float unscaledDeltaTime => (float)Engine.FrameTime;
        public static float smoothDeltaTime => deltaTime;
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float time => (float)Engine.time;
        public static float unscaledTime => (float)Engine.unscaledTime;
        public static float realtimeSinceStartup => (float)Engine.unscaledTime;
        public static int frameCount => Engine.frame;
    }

    public static class Screen
    {
        static ScreenOrientation? orientationSet;
        public static int width { get; set; } = 1280;
        public static int height { get; set; } = 720;
        public static ScreenOrientation orientation
        {
            get => orientationSet ?? (width >= height ? ScreenOrientation.LandscapeLeft : ScreenOrientation.Portrait);
            set => orientationSet = value;
        }
        public static float dpi { get; set; } = 160f;
        public static int sleepTimeout { get; set; } = -2;
        public static bool fullScreen { get; set; } = true;
        public static void SetResolution(int w, int h, bool full) { width = w; height = h; fullScreen = full; }
    }

    public static class SystemInfo
    {
        public static string deviceUniqueIdentifier { get; set; } = "00000000-standin-device";
        public static string deviceModel { get; set; } = "Stand-in Device";
        public static string deviceName { get; set; } = "stand-in";
        public static string operatingSystem { get; set; } = Environment.OSVersion.ToString();
        public static int processorCount => Environment.ProcessorCount;
        public static int systemMemorySize { get; set; } = 4096;
    }

    public static class Random
    {
        static System.Random rng = new System.Random();
        public static void InitState(int seed) => rng = new System.Random(seed);
        public static int Range(int min, int max) => max > min ? rng.Next(min, max) : min;
        /// <summary>
        /// Never returns max, because NextDouble is always below 1; Unity's float Range can return
        /// max.
        /// </summary>
        public static float Range(float min, float max) => min + (float)rng.NextDouble() * (max - min);
        public static float value => (float)rng.NextDouble();
    }

    public static class Debug
    {
        static readonly object gate = new object();
        /// <summary>
        /// Always true in this stub, whereas in Unity it is true only in the editor and in
        /// development builds.
        /// </summary>
        public static bool isDebugBuild => true;

        static void Write(LogType type, string prefix, object message, string stackTrace = "")
        {
            string text = message == null ? "Null" : message.ToString();
            lock (gate) Console.WriteLine(prefix + text.Replace("\r\n", " ").Replace('\n', ' '));
            Application.RaiseLog(text, stackTrace, type);
        }
        public static void Log(object message) => Write(LogType.Log, "", message);
        public static void Log(object message, Object context) => Write(LogType.Log, "", message);
        public static void LogFormat(string format, params object[] args) => Write(LogType.Log, "", string.Format(format, args));
        public static void LogWarning(object message) => Write(LogType.Warning, "Warning: ", message);
        public static void LogWarning(object message, Object context) => Write(LogType.Warning, "Warning: ", message);
        public static void LogWarningFormat(string format, params object[] args) => Write(LogType.Warning, "Warning: ", string.Format(format, args));
        public static void LogError(object message) => Write(LogType.Error, "Error: ", message);
        public static void LogError(object message, Object context) => Write(LogType.Error, "Error: ", message);
        public static void LogErrorFormat(string format, params object[] args) => Write(LogType.Error, "Error: ", string.Format(format, args));
        public static void LogException(Exception exception, Object context) => LogException(exception);
        public static void LogException(Exception e)
        {
            var frame = new StackTrace(e).GetFrame(0)?.GetMethod();
            string at = frame != null ? " (at " + frame.DeclaringType?.Name + "." + frame.Name + ")" : "";
            Write(LogType.Exception, "Exception: ", e.GetType().Name + ": " + e.Message + at, e.StackTrace ?? "");
        }
    }

    // Kept as JSON in <persistentDataPath>/PlayerPrefs.json, written on every change.
    public static class PlayerPrefs
    {
        static Dictionary<string, JsonElement> prefs;
        static string file;

        static Dictionary<string, JsonElement> Prefs
        {
            get
            {
                string path = Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");
                if (prefs == null || path != file)
                {
                    file = path;
                    prefs = File.Exists(path) ? JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(path)) : new Dictionary<string, JsonElement>();
                }
                return prefs;
            }
        }
        /// <summary>
        /// Writes to disk on every change, whereas Unity keeps changes in memory until Save is
        /// called or the application quits.
        /// </summary>
        static void Set(string key, object value) { Prefs[key] = JsonSerializer.SerializeToElement(value); Save(); }
        internal static void Unload() { prefs = null; }

        public static void SetString(string key, string value) => Set(key, value ?? "");
        public static void SetInt(string key, int value) => Set(key, value);
        public static void SetFloat(string key, float value) => Set(key, value);
        public static string GetString(string key) => GetString(key, "");
        public static string GetString(string key, string defaultValue) =>
            Prefs.TryGetValue(key, out var v) && v.ValueKind == JsonValueKind.String ? v.GetString() : defaultValue;
        public static int GetInt(string key) => GetInt(key, 0);
        public static int GetInt(string key, int defaultValue) =>
            Prefs.TryGetValue(key, out var v) && v.ValueKind == JsonValueKind.Number && v.TryGetInt32(out int i) ? i : defaultValue;
        public static float GetFloat(string key) => GetFloat(key, 0f);
        public static float GetFloat(string key, float defaultValue) =>
            Prefs.TryGetValue(key, out var v) && v.ValueKind == JsonValueKind.Number ? v.GetSingle() : defaultValue;
        public static bool HasKey(string key) => Prefs.ContainsKey(key);
        public static void DeleteKey(string key) { Prefs.Remove(key); Save(); }
        public static void DeleteAll() { Prefs.Clear(); Save(); }
        public static void Save() => File.WriteAllText(file ?? Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"), JsonSerializer.Serialize(Prefs));
    }
}
