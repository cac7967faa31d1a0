// Stand-in for Unity's static services: Debug, Time, Input, Application, Screen, SystemInfo,
// PlayerPrefs (kept in a file beside the persistent data folder, as on Android), Handheld,
// Caching, the Android Java bridge (logs each call) and the coroutine yield instructions.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Stubs;

namespace UnityEngine
{
    /// <summary>
    /// Imitates Unity's static services for a run without a device: settings supply platform,
    /// screen, device and paths, Engine supplies the clock and receives every log line, and a
    /// driver fills Input before each frame. PlayerPrefs are kept in a tab-separated text file
    /// beside the persistent data folder. The Android bridge only logs calls, and the yield types
    /// carry the data that Engine's coroutine loop reads.
    /// </summary>
    public enum LogType { Error, Assert, Warning, Log, Exception }

    public static class Debug
    {
        static string Format(string format, object[] args)
        {
            return args == null || args.Length == 0 ? format : string.Format(CultureInfo.InvariantCulture, format, args);
        }
        public static void Log(object message) { Engine.Log(LogType.Log, message == null ? "Null" : message.ToString()); }
        public static void Log(object message, Object context) { Log(message); }
        public static void LogFormat(string format, params object[] args) { Engine.Log(LogType.Log, Format(format, args)); }
        public static void LogWarning(object message) { Engine.Log(LogType.Warning, message == null ? "Null" : message.ToString()); }
        public static void LogError(object message) { Engine.Log(LogType.Error, message == null ? "Null" : message.ToString()); }
        public static void LogError(object message, Object context) { LogError(message); }
        public static void LogErrorFormat(string format, params object[] args) { Engine.Log(LogType.Error, Format(format, args)); }
        public static void LogException(Exception exception) { Engine.Log(LogType.Exception, exception.ToString()); }
        public static void Assert(bool condition) { if (!condition) Engine.Log(LogType.Assert, "Assertion failed"); }
    }

    public static class Time
    {
        /// <summary>
        /// Time here is the frame count times a fixed frame length, so it grows by the same step
        /// every frame, unlike Unity, where time and deltaTime follow the real duration of frames.
        /// </summary>
        public static float time { get { return (float)Engine.Now; } }
        public static float deltaTime { get { return Engine.FrameTime; } }
    }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
        public float deltaTime { get; set; }
        public TouchPhase phase { get; set; }
    }

    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Delete = 127, UpArrow = 273, DownArrow, RightArrow, LeftArrow, Menu = 319,
        Mouse0 = 323, Mouse1, Mouse2,
    }

    public static class Input
    {
        static readonly HashSet<KeyCode> s_Pending = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> s_Down = new HashSet<KeyCode>();
        static Touch[] s_Touches = new Touch[0];
        static readonly bool[] s_Mouse = new bool[3];
        static readonly bool[] s_MousePrev = new bool[3];
        static readonly Dictionary<string, float> s_Axes = new Dictionary<string, float>();

        internal static void Press(KeyCode k) { s_Pending.Add(k); }
        internal static void SetTouches(Touch[] t) { s_Touches = t ?? new Touch[0]; }
        internal static void SetMouse(int b, bool down) { s_Mouse[b] = down; }
        internal static void SetAxis(string axis, float v) { s_Axes[axis] = v; }
        internal static void BeginFrame() { s_Down.Clear(); s_Down.UnionWith(s_Pending); s_Pending.Clear(); }
        internal static void EndFrame() { s_Down.Clear(); Array.Copy(s_Mouse, s_MousePrev, 3); }
        internal static void Clear()
        {
            s_Pending.Clear(); s_Down.Clear(); s_Touches = new Touch[0]; s_Axes.Clear();
            Array.Clear(s_Mouse, 0, 3); Array.Clear(s_MousePrev, 0, 3); mousePosition = Vector3.zero;
        }

        public static Vector3 mousePosition { get; internal set; }
        public static int touchCount { get { return s_Touches.Length; } }
        public static Touch GetTouch(int index) { return s_Touches[index]; }
        public static Touch[] touches { get { return (Touch[])s_Touches.Clone(); } }
        public static bool GetKeyDown(KeyCode key) { return s_Down.Contains(key); }
        public static bool GetMouseButton(int button) { return s_Mouse[button]; }
        public static bool GetMouseButtonDown(int button) { return s_Mouse[button] && !s_MousePrev[button]; }
        public static bool GetMouseButtonUp(int button) { return !s_Mouse[button] && s_MousePrev[button]; }
        /// <summary>
        /// An axis that was never set reads 0 here, unlike Unity, which throws an ArgumentException
        /// for an axis name not defined in its input settings.
        /// </summary>
        public static float GetAxis(string axisName) { return s_Axes.TryGetValue(axisName, out var v) ? v : 0f; }
    }

    public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, LinuxEditor = 16 }
    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

    public static class Application
    {
        public static string persistentDataPath
        {
            get
            {
                var p = Settings.Get("persistent_data_path") ?? Path.Combine(Path.GetTempPath(), "player", "storage", "emulated", "0", "Android", "data", "app", "files");
                Directory.CreateDirectory(p);
                return p.TrimEnd('/', '\\');
            }
        }
        public static string streamingAssetsPath { get { return Settings.Get("streaming_assets_path") ?? Path.Combine(AppContext.BaseDirectory, "StreamingAssets"); } }
        public static string version { get { return Settings.Get("version", "1.0"); } }
        public static string identifier { get { return Settings.Get("identifier", ""); } }
        public static RuntimePlatform platform { get { return (RuntimePlatform)Enum.Parse(typeof(RuntimePlatform), Settings.Get("platform", "Android")); } }
        public static NetworkReachability internetReachability { get { return (NetworkReachability)Enum.Parse(typeof(NetworkReachability), Settings.Get("network", "ReachableViaLocalAreaNetwork")); } }
        /// <summary>
        /// Always true in this stub, unlike Unity, where it is false in edit mode.
        /// </summary>
        public static bool isPlaying { get { return true; } }
        public static void Quit() { Debug.Log("[Application] Quit"); Engine.QuitRequested = true; }
        /// <summary>
        /// Only logs the link, whereas Unity opens it in the system browser.
        /// </summary>
        public static void OpenURL(string url) { Debug.Log("[Application] OpenURL " + url); }
        public static void LoadLevel(int index) { Engine.RequestLoad(index); }
        public static void LoadLevel(string name) { Engine.RequestLoad(name); }
    }

    public static class Screen
    {
        public static int width { get { return Settings.GetInt("screen_width", 1080); } }
        public static int height { get { return Settings.GetInt("screen_height", 1920); } }
    }

    public static class SystemInfo
    {
        public static string deviceModel { get { return Settings.Get("device_model", "<unknown>"); } }
        public static float batteryLevel { get { return Settings.GetFloat("battery", -1f); } }
    }

    public static class Handheld
    {
        public static int vibrations;
        /// <summary>
        /// Counts and logs the call instead of vibrating a device.
        /// </summary>
        public static void Vibrate() { vibrations++; Debug.Log("[Handheld] Vibrate"); }
    }

    public static class Caching
    {
        internal static string Folder { get { return Path.Combine(Path.GetDirectoryName(Application.persistentDataPath), "UnityCache"); } }
        public static bool ClearCache()
        {
            if (Directory.Exists(Folder)) foreach (var f in Directory.GetFiles(Folder)) File.Delete(f);
            Debug.Log("[Caching] ClearCache");
            return true;
        }
    }

    public static class PlayerPrefs
    {
        static Dictionary<string, object> s_Data;
        static string FilePath { get { return Path.Combine(Path.GetDirectoryName(Application.persistentDataPath), "shared_prefs", "playerprefs.txt"); } }
        internal static void Reload() { s_Data = null; }
        static Dictionary<string, object> Data
        {
            get
            {
                if (s_Data != null) return s_Data;
                s_Data = new Dictionary<string, object>();
                if (File.Exists(FilePath))
                    foreach (var line in File.ReadAllLines(FilePath))
                    {
                        var p = line.Split('\t');
                        if (p.Length != 3) continue;
                        var key = Uri.UnescapeDataString(p[1]);
                        if (p[0] == "i") s_Data[key] = int.Parse(p[2], CultureInfo.InvariantCulture);
                        else if (p[0] == "f") s_Data[key] = float.Parse(p[2], CultureInfo.InvariantCulture);
                        else s_Data[key] = Uri.UnescapeDataString(p[2]);
                    }
                return s_Data;
            }
        }
        public static void Save()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
            File.WriteAllLines(FilePath, Data.Select(kv =>
                (kv.Value is int ? "i" : kv.Value is float ? "f" : "s") + "\t" + Uri.EscapeDataString(kv.Key) + "\t" +
                (kv.Value is string s ? Uri.EscapeDataString(s) : Convert.ToString(kv.Value, CultureInfo.InvariantCulture))));
        }
        /// <summary>
        /// Every set rewrites the whole file at once, unlike Unity, which keeps changes in memory
        /// until Save or application quit.
        /// </summary>
        static void Set(string key, object v) { Data[key] = v; Save(); }
        public static bool HasKey(string key) { return Data.ContainsKey(key); }
        public static void DeleteAll() { Data.Clear(); Save(); }
        public static int GetInt(string key) { return GetInt(key, 0); }
        public static int GetInt(string key, int defaultValue) { return Data.TryGetValue(key, out var v) && v is int i ? i : defaultValue; }
        public static void SetInt(string key, int value) { Set(key, value); }
        public static float GetFloat(string key) { return GetFloat(key, 0f); }
        public static float GetFloat(string key, float defaultValue) { return Data.TryGetValue(key, out var v) && v is float f ? f : defaultValue; }
        public static void SetFloat(string key, float value) { Set(key, value); }
        public static string GetString(string key) { return GetString(key, ""); }
        public static string GetString(string key, string defaultValue) { return Data.TryGetValue(key, out var v) && v is string s ? s : defaultValue; }
    }

    public class AndroidJavaObject : IDisposable
    {
        internal readonly string m_Name;
        internal AndroidJavaObject(string name, bool quiet) { m_Name = name; }
        public AndroidJavaObject(string className, params object[] args) : this(className, true)
        {
            Debug.Log("[AndroidJava] new " + className + Args(args));
        }
        static string Args(object[] args) { return "(" + string.Join(", ", (args ?? new object[0]).Select(a => a == null ? "null" : a.ToString())) + ")"; }
        static T Answer<T>(string name)
        {
            return typeof(T) == typeof(AndroidJavaObject) ? (T)(object)new AndroidJavaObject(name, true) : default(T);
        }
        /// <summary>
        /// No Java code runs: calls are only logged, and typed calls return default values or a new
        /// proxy object named after the call.
        /// </summary>
        public void Call(string methodName, params object[] args) { Debug.Log("[AndroidJava] " + m_Name + "." + methodName + Args(args)); }
        public T Call<T>(string methodName, params object[] args) { Call(methodName, args); return Answer<T>(m_Name + "." + methodName); }
        public void CallStatic(string methodName, params object[] args) { Call(methodName, args); }
        public T CallStatic<T>(string methodName, params object[] args) { Call(methodName, args); return Answer<T>(m_Name + "." + methodName); }
        public T Get<T>(string fieldName) { Debug.Log("[AndroidJava] " + m_Name + "." + fieldName); return Answer<T>(m_Name + "." + fieldName); }
        public T GetStatic<T>(string fieldName) { return Get<T>(fieldName); }
        public void Dispose() { }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className, true) { Debug.Log("[AndroidJava] class " + className); }
    }

    public class YieldInstruction { }
    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float m_Seconds;
        public WaitForSeconds(float seconds) { m_Seconds = seconds; }
    }
    public sealed class WaitForEndOfFrame : YieldInstruction { }
    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour m_Owner;
        internal IEnumerator m_Routine;
        internal string m_Name;
        internal bool m_Done, m_EndOfFrame;
        internal int m_ResumeFrame, m_EndFrame;
        internal double m_WaitUntil;
        internal object m_WaitOn;
    }
    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current { get { return null; } }
        public bool MoveNext() { return keepWaiting; }
        public virtual void Reset() { }
    }
    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> m_Predicate;
        public WaitUntil(Func<bool> predicate) { m_Predicate = predicate; }
        public override bool keepWaiting { get { return !m_Predicate(); } }
    }
    public sealed class WaitWhile : CustomYieldInstruction
    {
        readonly Func<bool> m_Predicate;
        public WaitWhile(Func<bool> predicate) { m_Predicate = predicate; }
        public override bool keepWaiting { get { return m_Predicate(); } }
    }
    public class AsyncOperation : YieldInstruction
    {
        internal bool m_Done;
        public bool isDone { get { return m_Done; } }
        /// <summary>
        /// Progress is only ever 0 or 1 here, unlike Unity, which reports values in between while a
        /// load runs.
        /// </summary>
        public float progress { get { return m_Done ? 1f : 0f; } }
        public int priority { get; set; }
    }
}
