// Stand-in for Unity's player internals: the object registry, lifecycle calls, coroutines, messages and destruction.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    internal static class Runtime
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<(Object obj, double time)> destroyQueue = new List<(Object, double)>();
        internal static int suspend;
        static long stamp;

        // Lifecycle: Awake/OnEnable/OnDisable for every script below g (nothing while a scene or clone is being built).
        internal static void Wake(GameObject g)
        {
            if (suspend > 0 || g.destroyed) return;
            foreach (var c in g.components.ToArray()) if (c is MonoBehaviour b) b.Sync();
            foreach (var t in g.transform.children.ToArray()) Wake(t.gameObject);
        }

        internal static void WakeAll()
        {
            foreach (var g in objects.ToArray())
                foreach (var c in g.components.ToArray()) if (c is MonoBehaviour b) b.Sync();
        }

        internal static void StartPass()
        {
            foreach (var b in behaviours.ToArray())
                if (!b.started && b.isOn && !b.destroyed && !Doomed(b))
                {
                    b.started = true;
                    if (b.Call("Start") is IEnumerator e) b.StartCoroutine(e);
                }
        }

        // An object destroyed (with no delay) before its first frame never starts, as in Unity.
        static bool Doomed(MonoBehaviour b)
        {
            foreach (var d in destroyQueue)
                if (d.time <= Time.Now && (d.obj == b || d.obj is GameObject g && (b.transform == g.transform || b.transform.IsChildOf(g.transform)))) return true;
            return false;
        }

        internal static void Each(string method, object arg, int args)
        {
            foreach (var b in behaviours.ToArray())
                if (b.isOn && !b.destroyed) b.Call(method, arg, args);
        }

        // The per-frame calls, looked up once per script type.
        internal sealed class Hooks
        {
            public Msg fixedUpdate, update, lateUpdate, onGUI;
        }
        static readonly Dictionary<Type, Hooks> hooks = new Dictionary<Type, Hooks>();

        internal static void Each(Func<Hooks, Msg> hook)
        {
            foreach (var b in behaviours.ToArray())
            {
                if (!b.isOn || b.destroyed || !b.started) continue;
                var t = b.GetType();
                if (!hooks.TryGetValue(t, out var h))
                    hooks[t] = h = new Hooks { fixedUpdate = Method(t, "FixedUpdate", 0), update = Method(t, "Update", 0), lateUpdate = Method(t, "LateUpdate", 0), onGUI = Method(t, "OnGUI", 0) };
                var m = hook(h);
                if (m != null) Invoke(b, m, null);
            }
        }

        internal sealed class Msg
        {
            public MethodInfo method;
            public Type param;
        }
        static readonly Dictionary<(Type, string, int), Msg> methods = new Dictionary<(Type, string, int), Msg>();

        // The most derived instance method of that name (any access) with args parameters (-1: none or one).
        internal static Msg Method(Type type, string name, int args)
        {
            if (methods.TryGetValue((type, name, args), out var msg)) return msg;
            for (var t = type; msg == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                var m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .Where(x => x.Name == name && !x.IsGenericMethod && (args < 0 ? x.GetParameters().Length <= 1 : x.GetParameters().Length == args))
                    .OrderBy(x => x.GetParameters().Length).FirstOrDefault();
                if (m != null) msg = new Msg { method = m, param = m.GetParameters().FirstOrDefault()?.ParameterType };
            }
            return methods[(type, name, args)] = msg;
        }

        internal static object Invoke(MonoBehaviour b, Msg m, object arg)
        {
            try
            {
                var a = m.param == null ? null : new[] { arg ?? (m.param.IsValueType ? Activator.CreateInstance(m.param) : null) };
                return m.method.Invoke(b, BindingFlags.DoNotWrapExceptions, null, a, null);
            }
            catch (Exception e)
            {
                Debug.LogException(e, b);
                return null;
            }
        }

        /// <summary>
        /// Every script on the targets gets the message whether or not its object is active; Unity
        /// sends no message to an inactive object.
        /// </summary>
        internal static void Send(IEnumerable<GameObject> targets, string method, object value, SendMessageOptions options)
        {
            bool any = false;
            foreach (var g in targets)
                foreach (var c in g.components.ToArray())
                    if (c is MonoBehaviour b && !b.destroyed && Method(b.GetType(), method, -1) is Msg m)
                    {
                        any = true;
                        Invoke(b, m, value);
                    }
            if (!any && options == SendMessageOptions.RequireReceiver) Debug.LogError("SendMessage " + method + " has no receiver!");
        }

        internal static Coroutine StartCoroutine(MonoBehaviour b, IEnumerator routine)
        {
            if (routine == null) return null;
            if (!b.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + b.name + "' is inactive!");
                return null;
            }
            var c = new Coroutine { owner = b, routine = routine };
            coroutines.Add(c);
            Advance(c);
            return c;
        }

        static void Advance(Coroutine c)
        {
            while (true)
            {
                bool more;
                try { more = c.routine.MoveNext(); }
                catch (Exception e) { Debug.LogException(e, c.owner); more = false; }
                if (c.done) return;
                if (!more)
                {
                    c.done = c.finished = true;
                    coroutines.Remove(c);
                    foreach (var p in coroutines.ToArray()) if (p.wait == c && !p.done) Advance(p);
                    return;
                }
                c.wait = c.routine.Current;
                c.frame = Time.frameCount;
                c.stamp = ++stamp;
                if (c.wait is WaitForSeconds w) c.until = Time.Now + w.seconds;
                if (!(c.wait is Coroutine sub && sub.finished)) return;
            }
        }

        internal static void StopCoroutines(MonoBehaviour b, Func<Coroutine, bool> which)
        {
            foreach (var c in coroutines.ToArray())
                if (ReferenceEquals(c.owner, b) && which(c)) { c.done = true; coroutines.Remove(c); }
        }

        // kind 1: after Update (null, WaitForSeconds, AsyncOperation...), 2: fixed step, 3: end of frame.
        internal static void Resume(int kind)
        {
            long phase = ++stamp;
            foreach (var c in coroutines.ToArray())
            {
                if (c.done) continue;
                if (Object.Dead(c.owner)) { c.done = true; coroutines.Remove(c); continue; }
                bool ready;
                switch (c.wait)
                {
                    // Host.Step resumes these between the FixedUpdate calls and Physics.Simulate,
                    // so they run before that fixed step's physics; Unity resumes such coroutines
                    // after the physics update and its collision messages.
                    case WaitForFixedUpdate _: ready = kind == 2 && c.stamp < phase; break;
                    case WaitForEndOfFrame _: ready = kind == 3 && c.stamp < phase; break;
                    case Coroutine _: ready = false; break;
                    case WaitForSeconds _: ready = kind == 1 && c.frame < Time.frameCount && Time.Now + 1e-6 >= c.until; break;
                    case AsyncOperation a: ready = kind == 1 && a.isDone; break;
                    default: ready = kind == 1 && c.frame < Time.frameCount; break;
                }
                if (ready) Advance(c);
            }
        }

        internal static void DestroyPass()
        {
            foreach (var d in destroyQueue.ToArray())
                if (Time.Now + 1e-6 >= d.time) { destroyQueue.Remove(d); DestroyNow(d.obj); }
        }

        internal static void DestroyNow(Object o)
        {
            if (Object.Dead(o) || o.dying) return;
            if (o is Transform) { Debug.LogError("Destroying the transform component is not allowed."); return; }
            if (o is GameObject g)
            {
                var all = Below(g).ToList();
                foreach (var x in all) x.dying = true;
                var scripts = all.SelectMany(x => x.components).OfType<MonoBehaviour>().ToList();
                foreach (var b in scripts) if (b.isOn) { b.isOn = false; b.Call("OnDisable"); }
                foreach (var b in scripts) if (b.awoken) b.Call("OnDestroy");
                if (g.transform.m_Parent != null) g.transform.m_Parent.children.Remove(g.transform);
                g.transform.m_Parent = null;
                foreach (var x in all)
                {
                    x.destroyed = true;
                    foreach (var c in x.components) c.destroyed = true;
                }
            }
            else if (o is Component c)
            {
                c.dying = true;
                if (c is MonoBehaviour b)
                {
                    if (b.isOn) { b.isOn = false; b.Call("OnDisable"); }
                    if (b.awoken) b.Call("OnDestroy");
                }
                c.gameObject.components.Remove(c);
                c.destroyed = true;
            }
            else o.destroyed = true;
        }

        static IEnumerable<GameObject> Below(GameObject g)
        {
            yield return g;
            foreach (var t in g.transform.children.ToArray())
                foreach (var x in Below(t.gameObject)) yield return x;
        }

        internal static void Compact()
        {
            objects.RemoveAll(g => g.destroyed);
            behaviours.RemoveAll(b => b.destroyed);
        }
    }
}
