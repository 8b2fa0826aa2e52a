// Stand-in for the Unity engine (UnityEngine.MonoBehaviour): script messages found by name, coroutines
// with their yield instructions, and Invoke.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        public bool useGUILayout = true;

        public Coroutine StartCoroutine(IEnumerator routine) { return Coroutines.Start(this, routine); }

        public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }

        public Coroutine StartCoroutine(string methodName, object value)
        {
            MethodInfo m = Messages.Find(GetType(), methodName).FirstOrDefault();
            if (m == null) return null;
            var routine = (IEnumerator)m.Invoke(this, m.GetParameters().Length == 0 ? null : new[] { value });
            return StartCoroutine(routine);
        }

        public void StopCoroutine(Coroutine routine) { Coroutines.Stop(this, c => c == routine); }
        public void StopCoroutine(IEnumerator routine) { Coroutines.Stop(this, c => c.m_Routine == routine); }
        public void StopCoroutine(string methodName) { Coroutines.Stop(this, c => c.m_Method == methodName); }
        public void StopAllCoroutines() { Coroutines.Stop(this, c => true); }

        public void Invoke(string methodName, float time) { Coroutines.AddInvoke(this, methodName, time, -1f); }
        public void InvokeRepeating(string methodName, float time, float repeatRate) { Coroutines.AddInvoke(this, methodName, time, repeatRate); }
        public void CancelInvoke() { Coroutines.CancelInvoke(this, null); }
        public void CancelInvoke(string methodName) { Coroutines.CancelInvoke(this, methodName); }
        public bool IsInvoking() { return Coroutines.IsInvoking(this, null); }
        public bool IsInvoking(string methodName) { return Coroutines.IsInvoking(this, methodName); }

        public static void print(object message) { Debug.Log(message); }
    }

    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float m_Seconds;
        public WaitForSeconds(float seconds) { m_Seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public sealed class WaitForFixedUpdate : YieldInstruction { }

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

    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        readonly float m_Until;
        public WaitForSecondsRealtime(float time) { m_Until = Time.realtimeSinceStartup + time; }
        public override bool keepWaiting { get { return Time.realtimeSinceStartup < m_Until; } }
    }

    public class AsyncOperation : YieldInstruction
    {
        internal bool m_Done;
        internal float m_Progress;
        internal Action m_Activate;
        public bool allowSceneActivation = true;
        public int priority;
        public bool isDone { get { return m_Done; } }
        public float progress { get { return m_Done ? 1f : m_Progress; } }
        public event Action<AsyncOperation> completed;

        internal void Finish()
        {
            m_Done = true;
            completed?.Invoke(this);
        }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal enum Wait { Frame, Seconds, EndOfFrame, Fixed, Custom, Child, Async }
        internal MonoBehaviour m_Owner;
        internal IEnumerator m_Routine;
        internal string m_Method;
        internal bool m_Finished;
        internal Wait m_Wait;
        internal int m_Frame;
        internal float m_Until;
        internal object m_WaitOn;
    }

    /// <summary>Finds and calls script messages by name, whatever their access.</summary>
    internal static class Messages
    {
        static readonly Dictionary<(Type, string), MethodInfo[]> s_Cache = new Dictionary<(Type, string), MethodInfo[]>();

        internal static MethodInfo[] Find(Type type, string name)
        {
            lock (s_Cache)
            {
                if (s_Cache.TryGetValue((type, name), out var found)) return found;
                var list = new List<MethodInfo>();
                for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
                {
                    foreach (var m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (m.Name != name || m.IsAbstract || m.ContainsGenericParameters) continue;
                        var ps = m.GetParameters().Select(p => p.ParameterType).ToArray();
                        if (list.Any(o => o.GetParameters().Select(p => p.ParameterType).SequenceEqual(ps))) continue;
                        list.Add(m);
                    }
                }
                found = list.ToArray();
                s_Cache[(type, name)] = found;
                return found;
            }
        }

        internal static bool Has(object target, string name) { return Find(target.GetType(), name).Length > 0; }

        /// <summary>Calls the method that takes these arguments, or the one that takes none.</summary>
        internal static bool Call(object target, string name, params object[] args)
        {
            MethodInfo[] methods = Find(target.GetType(), name);
            if (methods.Length == 0) return false;
            MethodInfo m = methods.FirstOrDefault(x => Fits(x, args));
            object[] use = args;
            if (m == null)
            {
                m = methods.FirstOrDefault(x => x.GetParameters().Length == 0);
                use = null;
            }
            if (m == null) return false;
            Invoke(target, m, use);
            return true;
        }

        internal static bool Send(object target, string name, object value)
        {
            return value == null ? Call(target, name) || Call(target, name, new object[] { null }) : Call(target, name, value);
        }

        internal static bool Fits(MethodInfo m, object[] args)
        {
            var ps = m.GetParameters();
            if (ps.Length != args.Length) return false;
            for (int i = 0; i < ps.Length; i++)
            {
                if (args[i] == null ? ps[i].ParameterType.IsValueType : !ps[i].ParameterType.IsInstanceOfType(args[i])) return false;
            }
            return true;
        }

        internal static object Invoke(object target, MethodInfo m, object[] args)
        {
            try
            {
                object result = m.Invoke(target, args);
                if (result is IEnumerator routine && target is MonoBehaviour mb) mb.StartCoroutine(routine);
                return result;
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
                return null;
            }
        }
    }

    /// <summary>Runs coroutines and Invoke timers in the frame loop.</summary>
    internal static class Coroutines
    {
        static readonly List<Coroutine> s_Running = new List<Coroutine>();
        static readonly List<(MonoBehaviour owner, string method, float time, float repeat)> s_Invokes = new List<(MonoBehaviour, string, float, float)>();

        internal static void Reset()
        {
            s_Running.Clear();
            s_Invokes.Clear();
        }

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null) return null;
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var co = new Coroutine { m_Owner = owner, m_Routine = routine, m_Method = MethodName(routine) };
            s_Running.Add(co);
            Step(co);
            return co;
        }

        static string MethodName(IEnumerator routine)
        {
            string n = routine.GetType().Name;
            int a = n.IndexOf('<'), b = n.IndexOf('>');
            return a >= 0 && b > a ? n.Substring(a + 1, b - a - 1) : n;
        }

        static void Step(Coroutine co)
        {
            while (true)
            {
                bool more;
                try
                {
                    more = co.m_Routine.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    more = false;
                }
                if (co.m_Finished) return;
                if (!more)
                {
                    co.m_Finished = true;
                    s_Running.Remove(co);
                    return;
                }
                object y = co.m_Routine.Current;
                co.m_Frame = Time.frameCount;
                co.m_WaitOn = y;
                switch (y)
                {
                    case WaitForSeconds w:
                        co.m_Wait = Coroutine.Wait.Seconds;
                        co.m_Until = Time.time + w.m_Seconds;
                        return;
                    case WaitForEndOfFrame _:
                        co.m_Wait = Coroutine.Wait.EndOfFrame;
                        return;
                    case WaitForFixedUpdate _:
                        co.m_Wait = Coroutine.Wait.Fixed;
                        return;
                    case Coroutine child:
                        if (child.m_Finished) continue;
                        co.m_Wait = Coroutine.Wait.Child;
                        return;
                    case CustomYieldInstruction _:
                        co.m_Wait = Coroutine.Wait.Custom;
                        return;
                    case IEnumerator nested:
                        var sub = Start(co.m_Owner, nested);
                        if (sub == null || sub.m_Finished) continue;
                        co.m_WaitOn = sub;
                        co.m_Wait = Coroutine.Wait.Child;
                        return;
                    case AsyncOperation _:
                        co.m_Wait = Coroutine.Wait.Async;
                        return;
                    default:
                        co.m_Wait = Coroutine.Wait.Frame;
                        return;
                }
            }
        }

        static bool Ready(Coroutine co)
        {
            switch (co.m_Wait)
            {
                case Coroutine.Wait.Frame: return Time.frameCount > co.m_Frame;
                case Coroutine.Wait.Seconds: return Time.time >= co.m_Until;
                case Coroutine.Wait.Custom: return !((CustomYieldInstruction)co.m_WaitOn).keepWaiting;
                case Coroutine.Wait.Child: return ((Coroutine)co.m_WaitOn).m_Finished;
                case Coroutine.Wait.Async: return ((AsyncOperation)co.m_WaitOn).isDone && Time.frameCount > co.m_Frame;
                default: return false;
            }
        }

        /// <summary>Resumes the coroutines waiting on this phase: Update (all timed waits), EndOfFrame or Fixed.</summary>
        internal static void Resume(Coroutine.Wait phase)
        {
            foreach (var co in s_Running.ToList())
            {
                if (co.m_Finished) continue;
                if (!co.m_Owner)
                {
                    co.m_Finished = true;
                    s_Running.Remove(co);
                    continue;
                }
                bool go = phase == Coroutine.Wait.Frame ? co.m_Wait != Coroutine.Wait.EndOfFrame && co.m_Wait != Coroutine.Wait.Fixed && Ready(co) : co.m_Wait == phase;
                if (go) Step(co);
            }
        }

        internal static void Stop(MonoBehaviour owner, Func<Coroutine, bool> which)
        {
            foreach (var co in s_Running.Where(c => ReferenceEquals(c.m_Owner, owner) && which(c)).ToList())
            {
                co.m_Finished = true;
                s_Running.Remove(co);
            }
        }

        internal static void AddInvoke(MonoBehaviour owner, string method, float time, float repeat)
        {
            s_Invokes.Add((owner, method, Time.time + time, repeat));
        }

        internal static void CancelInvoke(MonoBehaviour owner, string method)
        {
            s_Invokes.RemoveAll(i => ReferenceEquals(i.owner, owner) && (method == null || i.method == method));
        }

        internal static bool IsInvoking(MonoBehaviour owner, string method)
        {
            return s_Invokes.Any(i => ReferenceEquals(i.owner, owner) && (method == null || i.method == method));
        }

        internal static void RunInvokes()
        {
            foreach (var inv in s_Invokes.ToList())
            {
                if (!s_Invokes.Contains(inv)) continue;
                if (!inv.owner)
                {
                    s_Invokes.Remove(inv);
                    continue;
                }
                if (Time.time < inv.time) continue;
                int index = s_Invokes.IndexOf(inv);
                if (inv.repeat > 0f) s_Invokes[index] = (inv.owner, inv.method, inv.time + inv.repeat, inv.repeat);
                else s_Invokes.RemoveAt(index);
                if (inv.owner.gameObject.activeInHierarchy || inv.repeat <= 0f) Messages.Call(inv.owner, inv.method);
            }
        }
    }
}
