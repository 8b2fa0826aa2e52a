// Stand-in for the Unity engine: Debug, Application, PlayerPrefs, Resources, Input and UnityEngine.Events.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;

namespace UnityEngine
{
    public static class Debug
    {
        public static bool isDebugBuild { get { return false; } }

        public static void Log(object message) { Write("", message); }
        public static void Log(object message, Object context) { Write("", message); }
        public static void LogFormat(string format, params object[] args) { Write("", string.Format(format, args)); }
        public static void LogWarning(object message) { Write("Warning: ", message); }
        public static void LogWarning(object message, Object context) { Write("Warning: ", message); }
        public static void LogError(object message) { Write("Error: ", message); }
        public static void LogError(object message, Object context) { Write("Error: ", message); }
        public static void LogException(Exception exception)
        {
            UnityStandIn.Host.Exceptions.Add(exception);
            Write("Exception: ", exception);
        }
        public static void DrawLine(Vector3 start, Vector3 end, Color color = default(Color), float duration = 0f) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color = default(Color), float duration = 0f) { }

        static void Write(string kind, object message)
        {
            string line = kind + (message ?? "Null");
            UnityStandIn.Host.Log.Add(line);
            if (UnityStandIn.Host.Echo) Console.WriteLine(line);
        }
    }

    public enum RuntimePlatform { LinuxPlayer = 13 }

    public static class Application
    {
        internal static bool s_Quit;
        internal static readonly List<string> s_OpenedUrls = new List<string>();
        public static bool isEditor { get { return false; } }
        public static bool isPlaying { get { return true; } }
        public static RuntimePlatform platform { get { return RuntimePlatform.LinuxPlayer; } }
        public static string companyName { get { return "DefaultCompany"; } }
        public static string productName { get { return "Game"; } }
        public static string version { get { return "1.0"; } }
        public static int targetFrameRate = -1;
        public static bool runInBackground;

        public static void Quit()
        {
            if (s_Quit) return;
            s_Quit = true;
            Lifecycle.Quit();
            PlayerPrefs.Save();
        }

        public static void OpenURL(string url) { s_OpenedUrls.Add(url); }
    }

    /// <summary>Kept in a file under the user's home directory, as the Linux player keeps them.</summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, object> s_Values;
        internal static readonly string s_HomePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".config", "unity3d", Application.companyName, Application.productName, "prefs");
        internal static string s_Path = s_HomePath;

        static Dictionary<string, object> Values
        {
            get
            {
                if (s_Values != null) return s_Values;
                s_Values = new Dictionary<string, object>();
                if (s_Path != null && File.Exists(s_Path))
                {
                    foreach (var line in File.ReadAllLines(s_Path))
                    {
                        var parts = line.Split('\t');
                        if (parts.Length != 3) continue;
                        string key = Encoding.UTF8.GetString(Convert.FromBase64String(parts[1]));
                        string text = Encoding.UTF8.GetString(Convert.FromBase64String(parts[2]));
                        s_Values[key] = parts[0] == "i" ? int.Parse(text, CultureInfo.InvariantCulture) : parts[0] == "f" ? float.Parse(text, CultureInfo.InvariantCulture) : (object)text;
                    }
                }
                return s_Values;
            }
        }

        internal static void Reload(string path)
        {
            s_Path = path ?? s_HomePath;
            s_Values = null;
        }

        public static bool HasKey(string key) { return Values.ContainsKey(key); }
        public static void DeleteKey(string key) { Values.Remove(key); }
        public static void DeleteAll() { Values.Clear(); }
        public static void SetInt(string key, int value) { Values[key] = value; }
        public static void SetFloat(string key, float value) { Values[key] = value; }
        public static void SetString(string key, string value) { Values[key] = value ?? ""; }
        public static int GetInt(string key, int defaultValue = 0) { return Values.TryGetValue(key, out object v) && v is int i ? i : defaultValue; }
        public static float GetFloat(string key, float defaultValue = 0f) { return Values.TryGetValue(key, out object v) && v is float f ? f : defaultValue; }
        public static string GetString(string key, string defaultValue = "") { return Values.TryGetValue(key, out object v) && v is string s ? s : defaultValue; }

        public static void Save()
        {
            if (s_Path == null || s_Values == null) return;
            Directory.CreateDirectory(Path.GetDirectoryName(s_Path));
            var lines = s_Values.Select(kv => (kv.Value is int ? "i" : kv.Value is float ? "f" : "s") + "\t" + B64(kv.Key) + "\t" + B64(Convert.ToString(kv.Value, CultureInfo.InvariantCulture)));
            File.WriteAllLines(s_Path, lines);
        }

        static string B64(string s) { return Convert.ToBase64String(Encoding.UTF8.GetBytes(s)); }
    }

    public static class Resources
    {
        internal static readonly Dictionary<string, Object> s_Assets = new Dictionary<string, Object>();

        public static Object Load(string path) { return s_Assets.TryGetValue(path, out Object o) && o ? o : null; }

        public static Object Load(string path, Type systemTypeInstance)
        {
            Object o = Load(path);
            if (o == null) return null;
            if (systemTypeInstance.IsInstanceOfType(o)) return o;
            return o is GameObject go && typeof(Component).IsAssignableFrom(systemTypeInstance) ? go.GetComponent(systemTypeInstance) : null;
        }

        public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }

        public static AsyncOperation UnloadUnusedAssets()
        {
            var op = new AsyncOperation();
            op.Finish();
            return op;
        }
    }

    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32, Delete = 127,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        UpArrow = 273, DownArrow, RightArrow, LeftArrow,
        F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
        RightShift = 303, LeftShift, RightControl, LeftControl, RightAlt, LeftAlt,
        Mouse0 = 323, Mouse1, Mouse2
    }

    /// <summary>Keys, mouse buttons and axes are set by the host (UnityStandIn.Host).</summary>
    public static class Input
    {
        internal static readonly HashSet<KeyCode> s_Held = new HashSet<KeyCode>(), s_Down = new HashSet<KeyCode>(), s_Up = new HashSet<KeyCode>();
        internal static readonly HashSet<string> s_ButtonsHeld = new HashSet<string>(), s_ButtonsDown = new HashSet<string>();
        internal static readonly Dictionary<string, float> s_Axes = new Dictionary<string, float>();
        public static Vector3 mousePosition;

        internal static void Reset()
        {
            s_Held.Clear();
            s_Down.Clear();
            s_Up.Clear();
            s_ButtonsHeld.Clear();
            s_ButtonsDown.Clear();
            s_Axes.Clear();
            mousePosition = Vector3.zero;
        }

        internal static void EndFrame()
        {
            s_Down.Clear();
            s_Up.Clear();
            s_ButtonsDown.Clear();
            Rewired.ReInput.EndFrame();
        }

        public static bool anyKey { get { return s_Held.Count > 0 || s_ButtonsHeld.Count > 0; } }
        public static bool anyKeyDown { get { return s_Down.Count > 0 || s_ButtonsDown.Count > 0; } }
        public static bool GetKey(KeyCode key) { return s_Held.Contains(key); }
        public static bool GetKeyDown(KeyCode key) { return s_Down.Contains(key); }
        public static bool GetKeyUp(KeyCode key) { return s_Up.Contains(key); }
        public static bool GetMouseButton(int button) { return s_Held.Contains(KeyCode.Mouse0 + button); }
        public static bool GetMouseButtonDown(int button) { return s_Down.Contains(KeyCode.Mouse0 + button); }
        public static bool GetMouseButtonUp(int button) { return s_Up.Contains(KeyCode.Mouse0 + button); }
        public static bool GetButton(string buttonName) { return s_ButtonsHeld.Contains(buttonName); }
        public static bool GetButtonDown(string buttonName) { return s_ButtonsDown.Contains(buttonName); }
        public static float GetAxis(string axisName) { return s_Axes.TryGetValue(axisName, out float v) ? v : 0f; }
        public static float GetAxisRaw(string axisName) { return GetAxis(axisName); }
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);
    public delegate void UnityAction<T0, T1, T2>(T0 arg0, T1 arg1, T2 arg2);

    [Serializable]
    public abstract class UnityEventBase
    {
        [NonSerialized] internal List<Delegate> m_Calls = new List<Delegate>();

        public void RemoveAllListeners() { m_Calls.Clear(); }

        public int GetPersistentEventCount() { return 0; }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) { m_Calls.Add(call); }
        public void RemoveListener(UnityAction call) { m_Calls.Remove(call); }
        public void Invoke() { foreach (var d in m_Calls.ToList()) ((UnityAction)d)(); }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) { m_Calls.Add(call); }
        public void RemoveListener(UnityAction<T0> call) { m_Calls.Remove(call); }
        public void Invoke(T0 arg0) { foreach (var d in m_Calls.ToList()) ((UnityAction<T0>)d)(arg0); }
    }

    [Serializable]
    public class UnityEvent<T0, T1> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1> call) { m_Calls.Add(call); }
        public void RemoveListener(UnityAction<T0, T1> call) { m_Calls.Remove(call); }
        public void Invoke(T0 arg0, T1 arg1) { foreach (var d in m_Calls.ToList()) ((UnityAction<T0, T1>)d)(arg0, arg1); }
    }
}
