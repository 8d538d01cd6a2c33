// Stand-in for Unity's static services: Time, Application, Debug, Screen, Cursor, QualitySettings, SystemInfo,
// PlayerPrefs and the IMGUI Event/GUI used by debug panels. Values are kept and given back; nothing is drawn.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class Time
    {
        public static float timeScale { get; set; } = 1f;
        public static float deltaTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float time { get; private set; }
        public static float unscaledTime { get; private set; }
        public static float realtimeSinceStartup => unscaledTime;
        public static float timeSinceLevelLoad => time;
        public static float fixedDeltaTime { get; set; } = EngineLoop.FrameStep;
        public static float fixedTime => time;
        public static float smoothDeltaTime => deltaTime;
        public static float maximumDeltaTime { get; set; } = 0.3333f;
        public static int frameCount => EngineLoop.Frame;

        internal static void Advance(float step)
        {
            unscaledDeltaTime = step;
            deltaTime = step * timeScale;
            unscaledTime += step;
            time += deltaTime;
        }
        internal static void Reset() { timeScale = 1; deltaTime = unscaledDeltaTime = time = unscaledTime = 0; }
    }

    public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, LinuxEditor = 16, WebGLPlayer = 17, PS4 = 25, XboxOne = 27, Switch = 32 }
    public enum SystemLanguage { Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian, Faroese, Finnish, French, German, Greek, Hebrew, Hugarian, Icelandic, Indonesian, Italian, Japanese, Korean, Latvian, Lithuanian, Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian, Spanish, Swedish, Thai, Turkish, Ukrainian, Vietnamese, ChineseSimplified, ChineseTraditional, Unknown, Hungarian = 18 }
    public enum LogType { Error, Assert, Warning, Log, Exception }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);
        public static event LogCallback logMessageReceived;
        public static string dataPath => AppContext.BaseDirectory.TrimEnd('/', '\\');
        public static string streamingAssetsPath => Path.Combine(dataPath, "StreamingAssets");
        public static string companyName { get; set; } = "DefaultCompany";
        public static string productName { get; set; } = "Game";
        public static string persistentDataPath { get; set; } = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), companyName, productName);
        public static string temporaryCachePath => Path.GetTempPath();
        public static string version { get; set; } = "1.0";
        public static string unityVersion => "2019.4";
        public static RuntimePlatform platform => RuntimePlatform.LinuxPlayer;
        public static bool isEditor => false;
        public static bool isPlaying => true;
        public static bool isMobilePlatform => false;
        public static bool isFocused => true;
        public static bool runInBackground { get; set; }
        public static int targetFrameRate { get; set; } = -1;
        public static SystemLanguage systemLanguage { get; set; } = SystemLanguage.English;
        /// <summary>URLs asked to open, newest last (nothing opens them).</summary>
        public static readonly List<string> OpenedUrls = new List<string>();
        public static void Quit() { Debug.Log("Application.Quit"); EngineLoop.Quit(); }
        public static void OpenURL(string url) { OpenedUrls.Add(url); Debug.Log("OpenURL " + url); }
        internal static void ResetLog() => logMessageReceived = null;
        internal static void RaiseLog(string message, string stack, LogType type) => logMessageReceived?.Invoke(message, stack, type);
    }

    public static class Debug
    {
        /// <summary>Every message logged, for the host and the tests.</summary>
        public static readonly List<(LogType type, string message)> Messages = new List<(LogType, string)>();
        public static TextWriter Output = Console.Error;
        public static bool isDebugBuild => EngineLoop.DebugBuild;

        static void Write(LogType type, object message, string stack = "")
        {
            var text = message?.ToString() ?? "Null";
            lock (Messages) Messages.Add((type, text));
            Output?.WriteLine((type == LogType.Log ? "" : type + ": ") + text);
            Application.RaiseLog(text, stack, type);
        }
        public static void Log(object message) => Write(LogType.Log, message);
        public static void Log(object message, Object context) => Write(LogType.Log, message);
        public static void LogFormat(string format, params object[] args) => Write(LogType.Log, string.Format(format, args));
        public static void LogWarning(object message) => Write(LogType.Warning, message);
        public static void LogWarning(object message, Object context) => Write(LogType.Warning, message);
        public static void LogWarningFormat(string format, params object[] args) => Write(LogType.Warning, string.Format(format, args));
        public static void LogError(object message) => Write(LogType.Error, message);
        public static void LogError(object message, Object context) => Write(LogType.Error, message);
        public static void LogErrorFormat(string format, params object[] args) => Write(LogType.Error, string.Format(format, args));
        public static void LogException(Exception e) => Write(LogType.Exception, e, e?.StackTrace);
        public static void LogException(Exception e, Object context) => LogException(e);
        public static void Assert(bool condition) { if (!condition) Write(LogType.Assert, "Assertion failed"); }
        public static void Assert(bool condition, object message) { if (!condition) Write(LogType.Assert, message); }
        public static void DrawLine(Vector3 a, Vector3 b) { }
        public static void DrawLine(Vector3 a, Vector3 b, Color c) { }
        public static void DrawLine(Vector3 a, Vector3 b, Color c, float d) { }
        public static void DrawRay(Vector3 a, Vector3 d) { }
        public static void DrawRay(Vector3 a, Vector3 d, Color c) { }
    }

    public struct Resolution
    {
        public int width, height;
        public int refreshRate;
        public override string ToString() => $"{width} x {height} @ {refreshRate}Hz";
    }

    public enum FullScreenMode { ExclusiveFullScreen, FullScreenWindow, MaximizedWindow, Windowed }

    public static class Screen
    {
        public static int width { get; private set; } = 1280;
        public static int height { get; private set; } = 720;
        public static bool fullScreen { get; set; }
        public static FullScreenMode fullScreenMode { get; set; } = FullScreenMode.Windowed;
        public static float dpi => 96;
        public static Resolution currentResolution => new Resolution { width = width, height = height, refreshRate = 60 };
        public static Resolution[] resolutions { get; } =
        {
            new Resolution { width = 640, height = 480, refreshRate = 60 },
            new Resolution { width = 1024, height = 768, refreshRate = 60 },
            new Resolution { width = 1280, height = 720, refreshRate = 60 },
            new Resolution { width = 1920, height = 1080, refreshRate = 60 },
        };
        /// <summary>The player keeps the size and mode for the next start, in its prefs.</summary>
        public static void SetResolution(int w, int h, bool full)
        {
            width = w; height = h; fullScreen = full;
            PlayerPrefs.SetInt("Screenmanager Resolution Width", w);
            PlayerPrefs.SetInt("Screenmanager Resolution Height", h);
            PlayerPrefs.SetInt("Screenmanager Is Fullscreen mode", full ? 1 : 0);
            PlayerPrefs.Save();
        }
        /// <summary>As the player starts: the size and mode it kept, else 1280x720 in a window.</summary>
        internal static void Reset()
        {
            width = PlayerPrefs.GetInt("Screenmanager Resolution Width", 1280);
            height = PlayerPrefs.GetInt("Screenmanager Resolution Height", 720);
            fullScreen = PlayerPrefs.GetInt("Screenmanager Is Fullscreen mode") == 1;
        }
        public static void SetResolution(int w, int h, bool full, int refreshRate) => SetResolution(w, h, full);
        public static bool autorotateToPortrait { get; set; }
        public static int sleepTimeout { get; set; }
    }

    public enum CursorLockMode { None, Locked, Confined }
    public enum CursorMode { Auto, ForceSoftware }

    public static class Cursor
    {
        public static bool visible { get; set; } = true;
        public static CursorLockMode lockState { get; set; }
        public static Texture2D current { get; private set; }
        public static void SetCursor(Texture2D texture, Vector2 hotspot, CursorMode mode) => current = texture;
    }

    public static class QualitySettings
    {
        public static string[] names { get; set; } = { "Very Low", "Low", "Medium", "High", "Very High", "Ultra" };
        static int s_Level = 3;
        public static int vSyncCount { get; set; } = 1;
        public static int antiAliasing { get; set; }
        public static int GetQualityLevel() => s_Level;
        internal static void Reset() { s_Level = 3; vSyncCount = 1; }
        public static void SetQualityLevel(int index) => s_Level = Mathf.Clamp(index, 0, names.Length - 1);
        public static void SetQualityLevel(int index, bool applyExpensiveChanges) => SetQualityLevel(index);
        public static void IncreaseLevel() => SetQualityLevel(s_Level + 1);
        public static void IncreaseLevel(bool applyExpensiveChanges) => IncreaseLevel();
        public static void DecreaseLevel() => SetQualityLevel(s_Level - 1);
        public static void DecreaseLevel(bool applyExpensiveChanges) => DecreaseLevel();
    }

    public static class SystemInfo
    {
        public static string graphicsDeviceVersion => "Stand-in engine (no renderer)";
        public static string deviceUniqueIdentifier => "stand-in-device";
        public static string operatingSystem => Environment.OSVersion.ToString();
        public static int systemMemorySize => 4096;
    }

    /// <summary>Kept in memory, written to prefs.json under persistentDataPath on Save and read back at a start.</summary>
    public static class PlayerPrefs
    {
        static readonly Dictionary<string, object> s_Values = new Dictionary<string, object>();
        static string FilePath => Path.Combine(Application.persistentDataPath, "prefs.json");
        internal static void Load()
        {
            s_Values.Clear();
            if (File.Exists(FilePath))
                foreach (var p in Newtonsoft.Json.JsonConvert.DeserializeObject<Dictionary<string, object>>(File.ReadAllText(FilePath)))
                    s_Values[p.Key] = p.Value is long l ? (int)l : p.Value is double d ? (float)d : p.Value;
        }
        public static bool HasKey(string key) => s_Values.ContainsKey(key);
        public static void DeleteKey(string key) => s_Values.Remove(key);
        public static void DeleteAll() => s_Values.Clear();
        public static void SetInt(string key, int value) => s_Values[key] = value;
        public static void SetFloat(string key, float value) => s_Values[key] = value;
        public static void SetString(string key, string value) => s_Values[key] = value;
        public static int GetInt(string key, int defaultValue = 0) => s_Values.TryGetValue(key, out var v) && v is int i ? i : defaultValue;
        public static float GetFloat(string key, float defaultValue = 0) => s_Values.TryGetValue(key, out var v) && v is float f ? f : defaultValue;
        public static string GetString(string key, string defaultValue = "") => s_Values.TryGetValue(key, out var v) && v is string s ? s : defaultValue;
        public static void Save()
        {
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllText(FilePath, Newtonsoft.Json.JsonConvert.SerializeObject(s_Values));
        }
    }

    public enum EventType { MouseDown = 0, MouseUp = 1, MouseMove = 2, MouseDrag = 3, KeyDown = 4, KeyUp = 5, ScrollWheel = 6, Repaint = 7, Layout = 8, Used = 12 }

    /// <summary>The IMGUI event handed to OnGUI: each key or mouse press of the frame, then a repaint.</summary>
    public class Event
    {
        public static Event current { get; set; }
        public EventType type { get; set; }
        public KeyCode keyCode { get; set; }
        public int button { get; set; }
        public char character { get; set; }
        public Vector2 mousePosition { get; set; }
        public bool isKey => type == EventType.KeyDown || type == EventType.KeyUp;
        public bool isMouse => type == EventType.MouseDown || type == EventType.MouseUp || type == EventType.MouseDrag || type == EventType.MouseMove;
        public void Use() => type = EventType.Used;

        internal static IEnumerable<Event> FrameEvents()
        {
            foreach (var k in Input.KeysDownThisFrame().Where(k => k < KeyCode.JoystickButton0)) // a pad's buttons are no IMGUI keys
                yield return k >= KeyCode.Mouse0 && k <= KeyCode.Mouse6
                    ? new Event { type = EventType.MouseDown, button = k - KeyCode.Mouse0, mousePosition = Input.mousePosition }
                    : new Event { type = EventType.KeyDown, keyCode = k };
            yield return new Event { type = EventType.Repaint };
        }
    }
}
