// Stand-in for the Unity engine: the player loop. Awake/OnEnable/Start/OnDisable/OnDestroy, the Update,
// FixedUpdate and LateUpdate passes, deferred Destroy, and the frame clock (UnityEngine.Time).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public static class Time
    {
        internal static float s_Delta, s_Time, s_Unscaled, s_UnscaledTime, s_LevelStart, s_FixedTime;
        internal static bool s_InFixed;
        internal static int s_Frame;
        public static float timeScale = 1f;
        public static float fixedDeltaTime = 0.02f;
        public static float maximumDeltaTime = 0.3333333f;
        public static float deltaTime { get { return s_InFixed ? fixedDeltaTime : s_Delta; } }
        public static float smoothDeltaTime { get { return s_Delta; } }
        public static float unscaledDeltaTime { get { return s_Unscaled; } }
        public static float time { get { return s_InFixed ? s_FixedTime : s_Time; } }
        public static float fixedTime { get { return s_FixedTime; } }
        public static float unscaledTime { get { return s_UnscaledTime; } }
        public static float realtimeSinceStartup { get { return s_UnscaledTime; } }
        public static float timeSinceLevelLoad { get { return s_Time - s_LevelStart; } }
        public static int frameCount { get { return s_Frame; } }
    }

    internal static class Lifecycle
    {
        internal static int s_AssetMode;
        static int s_Batch;
        static readonly List<Component> s_Pending = new List<Component>();
        static readonly List<MonoBehaviour> s_StartQueue = new List<MonoBehaviour>();
        static readonly List<(Object obj, float time)> s_Destroy = new List<(Object, float)>();
        static readonly HashSet<Component> s_Awoken = new HashSet<Component>(ReferenceEqualityComparer.Instance);
        static readonly HashSet<Component> s_Enabled = new HashSet<Component>(ReferenceEqualityComparer.Instance);
        static readonly HashSet<Component> s_Started = new HashSet<Component>(ReferenceEqualityComparer.Instance);
        static float s_FixedAccumulator;

        internal static void Reset()
        {
            s_Batch = 0;
            s_AssetMode = 0;
            s_Pending.Clear();
            s_StartQueue.Clear();
            s_Destroy.Clear();
            s_Awoken.Clear();
            s_Enabled.Clear();
            s_Started.Clear();
            s_FixedAccumulator = 0f;
        }

        internal static bool IsAwake(Component c) { return s_Awoken.Contains(c); }

        internal static void BeginBatch() { s_Batch++; }

        internal static void EndBatch()
        {
            if (--s_Batch > 0) return;
            var pending = s_Pending.ToList();
            s_Pending.Clear();
            foreach (var c in pending) Activate(c);
        }

        internal static void ActivateTree(GameObject go)
        {
            foreach (var c in go.m_Components.ToList()) ComponentAdded(c);
            foreach (Transform child in go.transform.m_Children.ToList()) ActivateTree(child.gameObject);
        }

        internal static void ComponentAdded(Component c)
        {
            if (c.gameObject.m_IsAsset) return;
            if (s_Batch > 0) s_Pending.Add(c);
            else Activate(c);
        }

        static void Activate(Component c)
        {
            GameObject go = c.gameObject;
            if (!c || go == null || go.m_IsAsset || !go.activeInHierarchy) return;
            if (s_Awoken.Add(c) && c is MonoBehaviour) Messages.Call(c, "Awake");
            if (c is Behaviour b && c && b.enabled && go.activeInHierarchy && s_Enabled.Add(c) && c is MonoBehaviour mb)
            {
                Messages.Call(c, "OnEnable");
                if (!s_Started.Contains(c)) s_StartQueue.Add(mb);
            }
        }

        static void Deactivate(Component c)
        {
            if (!s_Enabled.Remove(c)) return;
            if (c is Collider2D col) Physics2D.Leave(col);
            if (c is MonoBehaviour mb)
            {
                Messages.Call(c, "OnDisable");
            }
        }

        internal static void ActiveChanged(GameObject go, bool active)
        {
            if (go.m_IsAsset) return;
            if (active)
            {
                if (s_Batch > 0) s_Pending.AddRange(Tree(go));
                else foreach (var c in Tree(go)) Activate(c);
                return;
            }
            foreach (var c in Tree(go))
            {
                Deactivate(c);
                if (c is MonoBehaviour mb) Coroutines.Stop(mb, x => true);
            }
        }

        static List<Component> Tree(GameObject go)
        {
            var list = new List<Component>();
            void Walk(GameObject g)
            {
                list.AddRange(g.m_Components);
                foreach (Transform t in g.transform.m_Children.ToList()) Walk(t.gameObject);
            }
            Walk(go);
            return list;
        }

        internal static void EnabledChanged(Behaviour b)
        {
            if (b.gameObject == null || b.gameObject.m_IsAsset) return;
            if (b.enabled) Activate(b);
            else Deactivate(b);
        }

        internal static void ScheduleDestroy(Object obj, float delay)
        {
            s_Destroy.Add((obj, Time.time + delay));
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj.m_Destroyed) return;
            if (obj is GameObject go)
            {
                foreach (Transform child in go.transform.m_Children.ToList()) DestroyNow(child.gameObject);
                foreach (var c in go.m_Components.ToList()) Gone(c);
                go.transform.SetParentRaw(null);
                go.m_Destroyed = true;
                GameObject.s_All.Remove(go);
            }
            else if (obj is Transform t)
            {
                Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
            }
            else if (obj is Component c)
            {
                Gone(c);
                c.gameObject?.m_Components.Remove(c);
            }
            else
            {
                obj.m_Destroyed = true;
            }
        }

        static void Gone(Component c)
        {
            if (c.m_Destroyed) return;
            Deactivate(c);
            if (s_Awoken.Remove(c) && c is MonoBehaviour) Messages.Call(c, "OnDestroy");
            if (c is MonoBehaviour mb)
            {
                Coroutines.Stop(mb, x => true);
                Coroutines.CancelInvoke(mb, null);
            }
            s_Started.Remove(c);
            c.m_Destroyed = true;
        }

        static List<MonoBehaviour> Running()
        {
            var list = new List<MonoBehaviour>();
            foreach (var go in GameObject.s_All.ToList())
            {
                if (!go || go.m_IsAsset || !go.activeInHierarchy) continue;
                foreach (var c in go.m_Components) if (c is MonoBehaviour mb && s_Enabled.Contains(c)) list.Add(mb);
            }
            return list;
        }

        static void Pass(string message)
        {
            foreach (var mb in Running())
            {
                if (mb && s_Enabled.Contains(mb) && s_Started.Contains(mb) && mb.gameObject.activeInHierarchy) Messages.Call(mb, message);
            }
        }

        internal static void RunStarts()
        {
            while (s_StartQueue.Count > 0)
            {
                var queue = s_StartQueue.ToList();
                s_StartQueue.Clear();
                foreach (var mb in queue)
                {
                    if (!mb || !s_Enabled.Contains(mb) || Dying(mb) || !s_Started.Add(mb)) continue;
                    Messages.Call(mb, "Start");
                }
            }
        }

        /// <summary>Handed to Destroy for the end of this frame, itself or through its object: such a component gets no Start.</summary>
        static bool Dying(Component c)
        {
            return s_Destroy.Exists(d => d.time <= Time.time && (ReferenceEquals(d.obj, c) || d.obj is GameObject go && c.transform.IsChildOf(go.transform)));
        }

        /// <summary>One frame of the player loop.</summary>
        internal static void Frame(float dt)
        {
            Time.s_Frame++;
            Time.s_Unscaled = dt;
            Time.s_UnscaledTime += dt;
            Time.s_Delta = Math.Min(dt, Time.maximumDeltaTime) * Time.timeScale;
            Time.s_Time += Time.s_Delta;
            SceneManagement.SceneManager.ProcessPending();
            RunStarts();
            PhotonNetwork.Service();
            s_FixedAccumulator += Time.s_Delta;
            while (Time.fixedDeltaTime > 0f && s_FixedAccumulator >= Time.fixedDeltaTime)
            {
                s_FixedAccumulator -= Time.fixedDeltaTime;
                Time.s_FixedTime += Time.fixedDeltaTime;
                Time.s_InFixed = true;
                try
                {
                    Pass("FixedUpdate");
                    Physics2D.Step(Time.fixedDeltaTime);
                    Coroutines.Resume(Coroutine.Wait.Fixed);
                }
                finally
                {
                    Time.s_InFixed = false;
                }
            }
            Pass("Update");
            Coroutines.RunInvokes();
            Coroutines.Resume(Coroutine.Wait.Frame);
            Pass("LateUpdate");
            Coroutines.Resume(Coroutine.Wait.EndOfFrame);
            ProcessDestroys();
            Input.EndFrame();
        }

        internal static void ProcessDestroys()
        {
            foreach (var d in s_Destroy.ToList())
            {
                if (d.time > Time.time) continue;
                s_Destroy.Remove(d);
                if (d.obj) DestroyNow(d.obj);
            }
        }

        internal static void Quit()
        {
            foreach (var mb in Running()) Messages.Call(mb, "OnApplicationQuit");
        }
    }
}
