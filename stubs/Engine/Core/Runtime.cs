// Stand-in for UnityEngine Time, Debug, Application, PlayerPrefs, Screen and the script attributes.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;

namespace UnityEngine
{
    public static class Time
    {
        static readonly Stopwatch s_Clock = Stopwatch.StartNew();
        public static float time { get; private set; }
        public static double timeAsDouble => time;
        public static float deltaTime { get; private set; }
        public static float unscaledTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        /// <summary>
        /// Returns the raw deltaTime, whereas Unity returns a smoothed value.
        /// </summary>
        public static float smoothDeltaTime => deltaTime;
        public static float timeScale { get; set; } = 1f;
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float fixedUnscaledDeltaTime => fixedDeltaTime;
        public static float fixedTime { get; private set; }
        public static float fixedUnscaledTime => fixedTime;
        public static float maximumDeltaTime { get; set; } = 0.3333333f;
        public static float timeSinceLevelLoad { get; private set; }
        public static float realtimeSinceStartup => (float)s_Clock.Elapsed.TotalSeconds;
        public static double realtimeSinceStartupAsDouble => s_Clock.Elapsed.TotalSeconds;
        public static int frameCount { get; private set; }
        public static int renderedFrameCount => frameCount;
        public static int captureFramerate { get; set; }
        /// <summary>
        /// Always false in this stub because no fixed-step loop runs, whereas Unity reports true
        /// inside FixedUpdate.
        /// </summary>
        public static bool inFixedTimeStep => false;
        /// <summary>
        /// Each call counts one frame. Unlike Unity, deltaTime is not clamped to maximumDeltaTime,
        /// and fixedTime simply follows time instead of advancing in fixedDeltaTime steps.
        /// </summary>
        internal static void Advance(float dt)
        {
            frameCount++;
            unscaledDeltaTime = dt; unscaledTime += dt;
            deltaTime = dt * timeScale; time += deltaTime;
            fixedTime = time; timeSinceLevelLoad += deltaTime;
        }
        internal static void LevelLoaded() { timeSinceLevelLoad = 0f; }
        internal static void Reset()
        {
            time = deltaTime = unscaledTime = unscaledDeltaTime = fixedTime = timeSinceLevelLoad = 0f;
            frameCount = 0; timeScale = 1f; fixedDeltaTime = 0.02f;
        }
    }

    public enum LogType { Error = 0, Assert = 1, Warning = 2, Log = 3, Exception = 4 }

    public static class Debug
    {
        static readonly object s_Lock = new object();
        /// <summary>
        /// Always true in this stub, while Unity gives false in non-development player builds.
        /// </summary>
        public static bool isDebugBuild => true;
        public static bool developerConsoleVisible { get; set; }
        internal static void Write(LogType type, string msg, string stack)
        {
            string prefix = type == LogType.Log ? "" : type == LogType.Warning ? "[Warning] " : type == LogType.Exception ? "[Exception] " : type == LogType.Assert ? "[Assert] " : "[Error] ";
            lock (s_Lock) Console.Out.WriteLine(prefix + msg);
            Application.RaiseLog(msg ?? "", stack ?? "", type);
        }
        static string Str(object m) => m == null ? "Null" : m is IFormattable f ? f.ToString(null, CultureInfo.InvariantCulture) : m.ToString();
        public static void Log(object message) => Write(LogType.Log, Str(message), null);
        public static void Log(object message, Object context) => Log(message);
        public static void LogFormat(string format, params object[] args) => Log(string.Format(format, args));
        public static void LogFormat(Object context, string format, params object[] args) => Log(string.Format(format, args));
        public static void LogWarning(object message) => Write(LogType.Warning, Str(message), null);
        public static void LogWarning(object message, Object context) => LogWarning(message);
        public static void LogWarningFormat(string format, params object[] args) => LogWarning(string.Format(format, args));
        public static void LogWarningFormat(Object context, string format, params object[] args) => LogWarning(string.Format(format, args));
        public static void LogError(object message) => Write(LogType.Error, Str(message), Environment.StackTrace);
        public static void LogError(object message, Object context) => LogError(message);
        public static void LogErrorFormat(string format, params object[] args) => LogError(string.Format(format, args));
        public static void LogErrorFormat(Object context, string format, params object[] args) => LogError(string.Format(format, args));
        public static void LogException(Exception exception) => Write(LogType.Exception, exception == null ? "Null" : exception.GetType().Name + ": " + exception.Message, exception?.ToString());
        public static void LogException(Exception exception, Object context) => LogException(exception);
        public static void LogAssertion(object message) => Write(LogType.Assert, Str(message), null);
        public static void Assert(bool condition) { if (!condition) Write(LogType.Assert, "Assertion failed", Environment.StackTrace); }
        public static void Assert(bool condition, object message) { if (!condition) Write(LogType.Assert, Str(message), Environment.StackTrace); }
        public static void Assert(bool condition, string message) { if (!condition) Write(LogType.Assert, message, Environment.StackTrace); }
        public static void Assert(bool condition, object message, Object context) => Assert(condition, message);
        public static void AssertFormat(bool condition, string format, params object[] args) { if (!condition) Write(LogType.Assert, string.Format(format, args), null); }
        /// <summary>
        /// The draw methods here have empty bodies, so nothing is drawn, unlike Unity, which draws
        /// these lines and rays in the Scene view.
        /// </summary>
        public static void DrawLine(Vector3 start, Vector3 end) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration = 0f, bool depthTest = true) { }
        public static void DrawRay(Vector3 start, Vector3 dir) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration = 0f, bool depthTest = true) { }
        /// <summary>
        /// Does nothing in this stub, whereas Unity pauses the editor.
        /// </summary>
        public static void Break() { }
        public static void ClearDeveloperConsole() { }
    }

    public enum RuntimePlatform
    {
        OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, OSXWebPlayer = 3, OSXDashboardPlayer = 4, WindowsWebPlayer = 5, WindowsEditor = 7,
        IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, LinuxEditor = 16, WebGLPlayer = 17, WSAPlayerX86 = 18, WSAPlayerX64 = 19, WSAPlayerARM = 20,
        PS4 = 25, XboxOne = 27, tvOS = 31, Switch = 32, Lumin = 33, Stadia = 34, LinuxServer = 43
    }
    public enum SystemLanguage
    {
        Afrikaans = 0, Arabic = 1, Basque = 2, Belarusian = 3, Bulgarian = 4, Catalan = 5, Chinese = 6, Czech = 7, Danish = 8, Dutch = 9, English = 10,
        Estonian = 11, Faroese = 12, Finnish = 13, French = 14, German = 15, Greek = 16, Hebrew = 17, Hungarian = 18, Hugarian = 18, Icelandic = 19,
        Indonesian = 20, Italian = 21, Japanese = 22, Korean = 23, Latvian = 24, Lithuanian = 25, Norwegian = 26, Polish = 27, Portuguese = 28,
        Romanian = 29, Russian = 30, SerboCroatian = 31, Slovak = 32, Slovenian = 33, Spanish = 34, Swedish = 35, Thai = 36, Turkish = 37,
        Ukrainian = 38, Vietnamese = 39, ChineseSimplified = 40, ChineseTraditional = 41, Unknown = 42
    }
    public enum NetworkReachability { NotReachable = 0, ReachableViaCarrierDataNetwork = 1, ReachableViaLocalAreaNetwork = 2 }
    public enum ThreadPriority { Low = 0, BelowNormal = 1, Normal = 2, High = 4 }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);
        public delegate void LowMemoryCallback();
        public static event LogCallback logMessageReceived;
        public static event LogCallback logMessageReceivedThreaded;
        public static event Action quitting;
        public static event Func<bool> wantsToQuit;
        public static event Action<bool> focusChanged;
        public static event LowMemoryCallback lowMemory;
        public static event Action onBeforeRender;
        [ThreadStatic] static bool s_InLog;

        internal static void RaiseLog(string msg, string stack, LogType type)
        {
            if (s_InLog) return;
            s_InLog = true;
            try { logMessageReceived?.Invoke(msg, stack, type); logMessageReceivedThreaded?.Invoke(msg, stack, type); }
            catch (Exception e) { Console.Out.WriteLine("[Exception] in log handler: " + e.Message); }
            finally { s_InLog = false; }
        }
        internal static void RaiseQuitting() { try { quitting?.Invoke(); } catch (Exception e) { Debug.LogException(e); } }
        internal static void ResetState()
        {
            logMessageReceived = null; logMessageReceivedThreaded = null; quitting = null; wantsToQuit = null; focusChanged = null; lowMemory = null; onBeforeRender = null;
            targetFrameRate = -1; runInBackground = false; backgroundLoadingPriority = ThreadPriority.Normal;
        }

        static string Dir(string sub)
        {
            var p = Path.GetFullPath(Path.Combine(EngineLoop.DataFolder, sub)).Replace('\\', '/');
            Directory.CreateDirectory(p);
            return p;
        }
        public static string persistentDataPath => Dir("persistent");
        public static string dataPath => Dir("data");
        public static string streamingAssetsPath => Dir("data/StreamingAssets");
        public static string temporaryCachePath => Dir("cache");
        public static RuntimePlatform platform => EngineLoop.Platform;
        /// <summary>
        /// isEditor, isPlaying, isFocused and isBatchMode are fixed values here, while Unity
        /// reports the real state of the running player.
        /// </summary>
        public static bool isEditor => false;
        public static bool isPlaying => true;
        public static bool isFocused => true;
        public static bool isBatchMode => false;
        public static bool isMobilePlatform => platform == RuntimePlatform.Android || platform == RuntimePlatform.IPhonePlayer;
        public static bool isConsolePlatform => false;
        public static bool genuine => true;
        public static string version => EngineLoop.ApplicationVersion;
        public static string unityVersion => "2019.4.40f1";
        public static string identifier => "com.game.client";
        public static string bundleIdentifier => identifier;
        public static string productName => "Game";
        public static string companyName => "Company";
        public static int targetFrameRate { get; set; } = -1;
        public static bool runInBackground { get; set; }
        public static ThreadPriority backgroundLoadingPriority { get; set; } = ThreadPriority.Normal;
        /// <summary>
        /// systemLanguage and internetReachability are fixed here, not read from the device as in
        /// Unity.
        /// </summary>
        public static SystemLanguage systemLanguage => SystemLanguage.English;
        public static NetworkReachability internetReachability => NetworkReachability.ReachableViaLocalAreaNetwork;
        public static bool isLoadingLevel => false;
        public static int levelCount => SceneManagement.SceneManager.sceneCountInBuildSettings;
        public static int loadedLevel => SceneManagement.SceneManager.GetActiveScene().buildIndex;
        public static string loadedLevelName => SceneManagement.SceneManager.GetActiveScene().name;
        public static void LoadLevel(string name) => SceneManagement.SceneManager.LoadScene(name);
        public static void LoadLevel(int index) => SceneManagement.SceneManager.LoadScene(index);
        public static void Quit() => EngineLoop.Quit();
        /// <summary>
        /// The exit code is ignored in this stub, unlike Unity, which passes it to the process on
        /// the platforms that support it.
        /// </summary>
        public static void Quit(int exitCode) => EngineLoop.Quit();
        /// <summary>
        /// Only logs the URL, whereas Unity opens it with the system browser or handler.
        /// </summary>
        public static void OpenURL(string url) { Debug.Log("OpenURL: " + url); }
        public static void Unload() { }
        /// <summary>
        /// Gives true for any name and for any non-negative index without checking that such a
        /// scene exists, unlike Unity.
        /// </summary>
        public static bool CanStreamedLevelBeLoaded(string levelName) => true;
        public static bool CanStreamedLevelBeLoaded(int levelIndex) => levelIndex >= 0;
    }

    public static class PlayerPrefs
    {
        static Dictionary<string, object> s_Data;
        static string s_File;
        static readonly object s_Lock = new object();
        /// <summary>
        /// Prefs are kept in a text file under EngineLoop.DataFolder, unlike Unity's registry or
        /// plist storage. Each key takes one tab-separated line: the type letter i, f or s, the
        /// escaped key, and the escaped value. On load, lines with fewer than three fields and
        /// numbers that fail to parse are dropped.
        /// </summary>
        static string FilePath => Path.Combine(Path.GetFullPath(EngineLoop.DataFolder), "playerprefs.txt");
        internal static void ResetCache() { lock (s_Lock) { s_Data = null; s_File = null; } }
        static Dictionary<string, object> Data
        {
            get
            {
                var fp = FilePath;
                // The cache is reloaded from disk whenever FilePath changes, so a new data folder
                // gives a fresh set of keys.
                if (s_Data != null && s_File == fp) return s_Data;
                s_File = fp; s_Data = new Dictionary<string, object>();
                if (File.Exists(fp))
                    foreach (var line in File.ReadAllLines(fp))
                    {
                        var p = line.Split('\t');
                        if (p.Length < 3) continue;
                        string key = Unescape(p[1]), val = Unescape(p[2]);
                        if (p[0] == "i" && int.TryParse(val, NumberStyles.Integer, CultureInfo.InvariantCulture, out var i)) s_Data[key] = i;
                        else if (p[0] == "f" && float.TryParse(val, NumberStyles.Float, CultureInfo.InvariantCulture, out var f)) s_Data[key] = f;
                        else if (p[0] == "s") s_Data[key] = val;
                    }
                return s_Data;
            }
        }
        static string Escape(string s) => s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r");
        static string Unescape(string s)
        {
            var sb = new System.Text.StringBuilder();
            for (int i = 0; i < s.Length; i++)
            {
                if (s[i] == '\\' && i + 1 < s.Length) { char c = s[++i]; sb.Append(c == 't' ? '\t' : c == 'n' ? '\n' : c == 'r' ? '\r' : c); }
                else sb.Append(s[i]);
            }
            return sb.ToString();
        }
        /// <summary>
        /// Every set rewrites the whole file at once, whereas Unity keeps changes in memory until
        /// Save or quit.
        /// </summary>
        static void Set(string key, object v) { lock (s_Lock) { Data[key] = v; Write(); } }
        static void Write()
        {
            var lines = new List<string>();
            foreach (var kv in s_Data)
            {
                string t = kv.Value is int ? "i" : kv.Value is float ? "f" : "s";
                string v = kv.Value is float f ? f.ToString("R", CultureInfo.InvariantCulture) : Convert.ToString(kv.Value, CultureInfo.InvariantCulture);
                lines.Add(t + "\t" + Escape(kv.Key) + "\t" + Escape(v));
            }
            Directory.CreateDirectory(Path.GetDirectoryName(s_File));
            File.WriteAllLines(s_File, lines);
        }
        public static void SetInt(string key, int value) => Set(key, value);
        public static void SetFloat(string key, float value) => Set(key, value);
        public static void SetString(string key, string value) => Set(key, value ?? "");
        public static int GetInt(string key) => GetInt(key, 0);
        public static int GetInt(string key, int defaultValue) { lock (s_Lock) return Data.TryGetValue(key, out var v) && v is int i ? i : defaultValue; }
        public static float GetFloat(string key) => GetFloat(key, 0f);
        public static float GetFloat(string key, float defaultValue) { lock (s_Lock) return Data.TryGetValue(key, out var v) && v is float f ? f : defaultValue; }
        public static string GetString(string key) => GetString(key, "");
        public static string GetString(string key, string defaultValue) { lock (s_Lock) return Data.TryGetValue(key, out var v) && v is string s ? s : defaultValue; }
        public static bool HasKey(string key) { lock (s_Lock) return Data.ContainsKey(key); }
        public static void DeleteKey(string key) { lock (s_Lock) { if (Data.Remove(key)) Write(); } }
        public static void DeleteAll() { lock (s_Lock) { Data.Clear(); Write(); } }
        public static void Save() { lock (s_Lock) { if (s_Data != null) Write(); } }
    }

    public class PlayerPrefsException : Exception { public PlayerPrefsException(string error) : base(error) { } }

    // ---- attributes ----
    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)] public class PropertyAttribute : Attribute { public int order { get; set; } }
    public class HeaderAttribute : PropertyAttribute { public readonly string header; public HeaderAttribute(string header) { this.header = header; } }
    public class TooltipAttribute : PropertyAttribute { public readonly string tooltip; public TooltipAttribute(string tooltip) { this.tooltip = tooltip; } }
    public sealed class RangeAttribute : PropertyAttribute { public readonly float min, max; public RangeAttribute(float min, float max) { this.min = min; this.max = max; } }
    public class SpaceAttribute : PropertyAttribute { public readonly float height; public SpaceAttribute() { height = 8f; } public SpaceAttribute(float height) { this.height = height; } }
    public class TextAreaAttribute : PropertyAttribute { public readonly int minLines, maxLines; public TextAreaAttribute() { minLines = 3; maxLines = 3; } public TextAreaAttribute(int minLines, int maxLines) { this.minLines = minLines; this.maxLines = maxLines; } }
    public class MultilineAttribute : PropertyAttribute { public MultilineAttribute() { } public MultilineAttribute(int lines) { } }
    public class MinAttribute : PropertyAttribute { public readonly float min; public MinAttribute(float min) { this.min = min; } }
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
    public sealed class RequireComponent : Attribute
    {
        public Type m_Type0, m_Type1, m_Type2;
        public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
        public RequireComponent(Type requiredComponent, Type requiredComponent2) { m_Type0 = requiredComponent; m_Type1 = requiredComponent2; }
        public RequireComponent(Type requiredComponent, Type requiredComponent2, Type requiredComponent3) { m_Type0 = requiredComponent; m_Type1 = requiredComponent2; m_Type2 = requiredComponent3; }
    }
    [AttributeUsage(AttributeTargets.Class)] public sealed class DisallowMultipleComponent : Attribute { }
    [AttributeUsage(AttributeTargets.Class)] public sealed class ExecuteInEditMode : Attribute { }
    [AttributeUsage(AttributeTargets.Class)] public sealed class ExecuteAlways : Attribute { }
    [AttributeUsage(AttributeTargets.Class)] public sealed class AddComponentMenu : Attribute { public AddComponentMenu(string menuName) { } public AddComponentMenu(string menuName, int order) { } }
    [AttributeUsage(AttributeTargets.Class)] public sealed class DefaultExecutionOrder : Attribute { public int order { get; } public DefaultExecutionOrder(int order) { this.order = order; } }
    [AttributeUsage(AttributeTargets.Method)] public sealed class ContextMenu : Attribute { public ContextMenu(string itemName) { } public ContextMenu(string itemName, bool isValidateFunction) { } }
    [AttributeUsage(AttributeTargets.Method)] public sealed class RuntimeInitializeOnLoadMethodAttribute : Attribute { public RuntimeInitializeOnLoadMethodAttribute() { } public RuntimeInitializeOnLoadMethodAttribute(RuntimeInitializeLoadType loadType) { } }
    public enum RuntimeInitializeLoadType { AfterSceneLoad, BeforeSceneLoad, AfterAssembliesLoaded, BeforeSplashScreen, SubsystemRegistration }
}

namespace UnityEngine.Serialization
{
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public sealed class FormerlySerializedAsAttribute : Attribute { public string oldName { get; } public FormerlySerializedAsAttribute(string oldName) { this.oldName = oldName; } }
}

namespace UnityEngine.Scripting
{
    [AttributeUsage(AttributeTargets.All)] public sealed class PreserveAttribute : Attribute { }
}
