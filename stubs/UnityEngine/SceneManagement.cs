// Stand-in for the Unity engine (UnityEngine.SceneManagement): scenes that the host registers, loaded by
// name or build index, with DontDestroyOnLoad objects kept across loads.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene
    {
        internal int handle;
        internal string m_Name;
        internal int m_BuildIndex;

        public string name { get { return m_Name; } }
        public int buildIndex { get { return m_BuildIndex; } }
        public bool isLoaded { get { return handle != 0 && (SceneManager.s_Active.handle == handle || handle == SceneManager.DontDestroyOnLoadHandle); } }
        public bool IsValid() { return handle != 0; }
        public GameObject[] GetRootGameObjects() { int h = handle; return GameObject.Live(false).Where(g => g.transform.parent == null && g.m_Scene == h).ToArray(); }
        public int rootCount { get { return GetRootGameObjects().Length; } }
        public static bool operator ==(Scene a, Scene b) { return a.handle == b.handle; }
        public static bool operator !=(Scene a, Scene b) { return a.handle != b.handle; }
        public override bool Equals(object other) { return other is Scene s && s.handle == handle; }
        public override int GetHashCode() { return handle; }
    }

    public static class SceneManager
    {
        internal const int DontDestroyOnLoadHandle = -1;
        internal static readonly List<(string name, Action build)> s_BuildSettings = new List<(string, Action)>();
        internal static Scene s_Active = new Scene { handle = 1, m_Name = "", m_BuildIndex = -1 };
        static int s_NextHandle = 1;
        static (int index, AsyncOperation op)? s_Pending;

        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;
        public static event UnityAction<Scene> sceneUnloaded;
        public static event UnityAction<Scene, Scene> activeSceneChanged;

        public static int sceneCount { get { return 1; } }
        public static int sceneCountInBuildSettings { get { return s_BuildSettings.Count; } }

        internal static void Reset()
        {
            s_BuildSettings.Clear();
            s_Active = new Scene { handle = ++s_NextHandle, m_Name = "", m_BuildIndex = -1 };
            s_Pending = null;
            sceneLoaded = null;
            sceneUnloaded = null;
            activeSceneChanged = null;
        }

        internal static Scene ByHandle(int handle)
        {
            if (handle == DontDestroyOnLoadHandle) return new Scene { handle = handle, m_Name = "DontDestroyOnLoad", m_BuildIndex = -1 };
            return handle == s_Active.handle ? s_Active : new Scene();
        }

        public static Scene GetActiveScene() { return s_Active; }

        public static Scene GetSceneByName(string name) { return s_Active.name == name ? s_Active : new Scene(); }

        public static void LoadScene(string sceneName) { LoadScene(sceneName, LoadSceneMode.Single); }
        public static void LoadScene(int sceneBuildIndex) { LoadScene(sceneBuildIndex, LoadSceneMode.Single); }
        public static void LoadScene(string sceneName, LoadSceneMode mode) { Queue(IndexOf(sceneName), null); }
        public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode) { Queue(sceneBuildIndex, null); }
        public static AsyncOperation LoadSceneAsync(string sceneName) { return LoadSceneAsync(IndexOf(sceneName)); }
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode) { return LoadSceneAsync(IndexOf(sceneName)); }
        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex, LoadSceneMode mode = LoadSceneMode.Single)
        {
            var op = new AsyncOperation();
            return Queue(sceneBuildIndex, op) ? op : null;
        }

        static int IndexOf(string name)
        {
            int i = s_BuildSettings.FindIndex(s => s.name == name);
            if (i < 0) Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings.");
            return i;
        }

        static bool Queue(int index, AsyncOperation op)
        {
            if (index < 0 || index >= s_BuildSettings.Count)
            {
                if (index >= 0) Debug.LogError("Scene with build index " + index + " couldn't be loaded because it has not been added to the build settings.");
                return false;
            }
            s_Pending = (index, op);
            return true;
        }

        /// <summary>Runs a queued load at the start of a frame; an async one waits while its activation is held back.</summary>
        internal static void ProcessPending()
        {
            if (s_Pending == null) return;
            var (index, op) = s_Pending.Value;
            if (op != null)
            {
                op.m_Progress = 0.9f;
                if (!op.allowSceneActivation) return;
            }
            s_Pending = null;
            Load(index);
            op?.Finish();
        }

        static void Load(int index)
        {
            Scene old = s_Active;
            foreach (var go in GameObject.Live(false).Where(g => g.transform.parent == null && g.m_Scene != DontDestroyOnLoadHandle).ToList())
            {
                Lifecycle.DestroyNow(go);
            }
            sceneUnloaded?.Invoke(old);
            s_Active = new Scene { handle = ++s_NextHandle, m_Name = s_BuildSettings[index].name, m_BuildIndex = index };
            Time.s_LevelStart = Time.s_Time;
            Lifecycle.BeginBatch();
            try
            {
                s_BuildSettings[index].build?.Invoke();
            }
            finally
            {
                Lifecycle.EndBatch();
            }
            activeSceneChanged?.Invoke(old, s_Active);
            sceneLoaded?.Invoke(s_Active, LoadSceneMode.Single);
        }
    }
}
