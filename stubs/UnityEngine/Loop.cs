// Stand-in for the Unity engine: the frame loop, messages, coroutines, Invoke, time, input, scenes and logging.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Threading;

namespace UnityEngine
{
    // Host-facing driver of the engine stand-in.
    public static class EngineLoop
    {
        /// <summary>
        /// The host drives a single-threaded imitation of the player loop by calling Frame or Run
        /// and by setting the input fields, and it supplies SceneBuilder, which fills each loaded
        /// scene with objects. Lifecycle messages, Invoke and coroutines are all found and called
        /// by reflection over the static lists below. While suspend is above zero, as during a
        /// clone or a scene build, activations wait in pending until Flush runs them.
        /// </summary>
        public static Action<string> SceneBuilder;
        public static bool QuitRequested;
        public static List<Touch> Touches = new List<Touch>();
        public static Vector3 Acceleration;
        public static Vector3 MousePosition;
        public static void PressKey(KeyCode k) { lock (pressed) pressed.Add(k); }

        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<Coroutine> routines = new List<Coroutine>();
        internal static readonly List<Inv> invokes = new List<Inv>();
        internal static readonly HashSet<KeyCode> pressed = new HashSet<KeyCode>();
        internal static HashSet<KeyCode> down = new HashSet<KeyCode>();
        static readonly List<KeyValuePair<Object, float>> doomed = new List<KeyValuePair<Object, float>>();
        static readonly List<MonoBehaviour> pending = new List<MonoBehaviour>();
        static readonly Dictionary<(Type, string, int), MethodInfo> cache = new Dictionary<(Type, string, int), MethodInfo>();
        internal static readonly Stopwatch clock = Stopwatch.StartNew();
        static int suspend, fixedCount;
        static double last;
        static float fixedAccum;
        static string nextScene;
        static AsyncOperation nextOp;

        internal class Inv { public MonoBehaviour b; public string name; public float at, rate; }

        // One frame: time, scene load, Start, FixedUpdate steps, Update, Invokes, coroutines, LateUpdate, destroys.
        public static void Frame()
        {
            double now = clock.Elapsed.TotalSeconds;
            float dt = Time.frameCount == 0 ? 0.02f : (float)Math.Min(now - last, 1.0 / 3);
            last = now;
            Time.frameCount++;
            Time.unscaledDeltaTime = dt; Time.unscaledTime += dt;
            Time.deltaTime = dt * Time.timeScale; Time.time += Time.deltaTime;
            Time.smoothDeltaTime = Time.frameCount == 1 ? Time.deltaTime : Time.smoothDeltaTime + (Time.deltaTime - Time.smoothDeltaTime) * 0.2f;
            lock (pressed) { down = new HashSet<KeyCode>(pressed); pressed.Clear(); }

            if (nextScene != null)
            {
                string n = nextScene; var op = nextOp;
                nextScene = null;
                LoadNow(n);
                op.progress = 1f; op.done = true;
            }
            foreach (var b in behaviours.ToArray()) if (b.on && !b.started && !b.destroyed) { b.started = true; Send(b, "Start"); }

            float dtKeep = Time.deltaTime;
            fixedAccum += dtKeep;
            for (int n = 0; Time.fixedDeltaTime > 0 && fixedAccum >= Time.fixedDeltaTime; n++)
            {
                if (n == 10) { fixedAccum = 0; break; }
                fixedAccum -= Time.fixedDeltaTime;
                Time.deltaTime = Time.fixedDeltaTime;
                Phase("FixedUpdate");
                fixedCount++;
            }
            Time.deltaTime = dtKeep;

            Phase("Update");
            foreach (var i in invokes.ToArray())
            {
                if (i.b == null) { invokes.Remove(i); continue; }
                if (Time.time < i.at || !invokes.Contains(i)) continue;
                if (i.rate > 0) i.at += i.rate; else invokes.Remove(i);
                Call(i.b, i.name, null, false);
            }
            foreach (var c in routines.ToArray())
            {
                if (c.done) continue;
                if (c.owner == null || !c.owner.gameObject.activeInHierarchy) { c.done = true; continue; }
                if (c.frame < Time.frameCount && Ready(c)) Step(c);
            }
            routines.RemoveAll(c => c.done);
            Phase("LateUpdate");

            foreach (var d in doomed.ToArray())
                if (d.Value <= Time.time) { doomed.Remove(d); DestroyNow(d.Key); }
            down = new HashSet<KeyCode>();
        }

        // Frames paced at about 60 per second for that much real time.
        public static void Run(float seconds)
        {
            double end = clock.Elapsed.TotalSeconds + seconds;
            while (clock.Elapsed.TotalSeconds < end && !QuitRequested)
            {
                double t0 = clock.Elapsed.TotalMilliseconds;
                Frame();
                int wait = (int)(1000.0 / 60 - (clock.Elapsed.TotalMilliseconds - t0));
                if (wait > 0) Thread.Sleep(wait);
            }
        }

        static void Phase(string msg)
        {
            foreach (var b in behaviours.ToArray()) if (b.on && b.started && !b.destroyed) Send(b, msg);
        }

        internal static MethodInfo FindMethod(Type t, string name, int maxParams)
        {
            var key = (t, name, maxParams);
            if (cache.TryGetValue(key, out var found)) return found;
            for (var k = t; k != null && k != typeof(MonoBehaviour) && found == null; k = k.BaseType)
                found = k.GetMethods(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                    .FirstOrDefault(m => m.Name == name && !m.IsGenericMethodDefinition && m.GetParameters().Length <= maxParams);
            return cache[key] = found;
        }

        static void Send(MonoBehaviour b, string msg)
        {
            var m = FindMethod(b.GetType(), msg, 0);
            if (m == null) return;
            try
            {
                var r = m.Invoke(b, null);
                if (r is IEnumerator e && msg == "Start") StartRoutine(b, e, null);
            }
            catch (TargetInvocationException ex) { Debug.LogException(ex.InnerException); }
        }

        // Calls a method by name (no argument, or one when allowed); false if it does not exist.
        internal static bool Call(MonoBehaviour b, string name, object value, bool oneArg)
        {
            var m = FindMethod(b.GetType(), name, oneArg ? 1 : 0);
            if (m == null) { if (!oneArg) Debug.LogError("Trying to Invoke method: " + b.GetType().Name + "." + name + " couldn't be called."); return false; }
            try { m.Invoke(b, m.GetParameters().Length == 1 ? new[] { value } : null); }
            catch (TargetInvocationException ex) { Debug.LogException(ex.InnerException); }
            return true;
        }

        internal static void AddInvoke(MonoBehaviour b, string name, float time, float rate)
        {
            if (FindMethod(b.GetType(), name, 0) == null) Debug.LogError("Trying to Invoke method: " + b.GetType().Name + "." + name + " couldn't be called.");
            else invokes.Add(new Inv { b = b, name = name, at = Time.time + time, rate = rate });
        }

        // Component lifecycle.
        internal static void Attach(GameObject g, Component c)
        {
            c.go = g;
            g.comps.Add(c);
            if (c is MonoBehaviour b) { behaviours.Add(b); Activate(b); }
        }

        internal static void Activate(MonoBehaviour b)
        {
            if (suspend > 0) { if (!b.pend) { b.pend = true; pending.Add(b); } return; }
            if (b.destroyed || !b.go.activeInHierarchy) return;
            if (!b.awoken) { b.awoken = true; Send(b, "Awake"); }
            if (b.en && !b.on && !b.destroyed && b.go.activeInHierarchy) { b.on = true; Send(b, "OnEnable"); }
        }

        static void Deactivate(MonoBehaviour b)
        {
            foreach (var c in routines) if (c.owner == b) c.done = true;
            if (b.on) { b.on = false; Send(b, "OnDisable"); }
        }

        internal static void Cascade(GameObject g, bool on)
        {
            foreach (var c in g.comps.ToArray())
                if (c is MonoBehaviour b) { if (on) Activate(b); else Deactivate(b); }
            foreach (var k in g.transform.kids.ToArray()) if (k.go.active) Cascade(k.go, on);
        }

        internal static void EnabledChanged(Behaviour be)
        {
            if (!(be is MonoBehaviour b) || b.go == null || !b.go.activeInHierarchy || suspend > 0) return;
            if (b.en) Activate(b);
            else if (b.on) { b.on = false; Send(b, "OnDisable"); }
        }

        static void Flush()
        {
            while (suspend == 0 && pending.Count > 0)
            {
                var list = pending.ToArray();
                pending.Clear();
                foreach (var b in list) { b.pend = false; Activate(b); }
            }
        }

        internal static void ScheduleDestroy(Object o, float at) => doomed.Add(new KeyValuePair<Object, float>(o, at));

        /// <summary>
        /// Destroying a Transform here destroys its whole GameObject, whereas Unity refuses to
        /// destroy a Transform component and logs an error.
        /// </summary>
        internal static void DestroyNow(Object o)
        {
            if (o == null) return;
            if (o is GameObject g)
            {
                foreach (var k in g.transform.kids.ToArray()) DestroyNow(k.go);
                foreach (var c in g.comps.ToArray().Reverse()) if (!(c is Transform)) DestroyNow(c);
                g.transform.par?.kids.Remove(g.transform);
                g.transform.destroyed = true;
                g.destroyed = true;
                objects.Remove(g);
            }
            else if (o is Transform t) DestroyNow(t.go);
            else if (o is Component c)
            {
                if (c is MonoBehaviour b)
                {
                    Deactivate(b);
                    if (b.awoken) Send(b, "OnDestroy");
                    behaviours.Remove(b);
                    invokes.RemoveAll(i => i.b == b);
                }
                c.go.comps.Remove(c);
                c.destroyed = true;
            }
            else o.destroyed = true;
        }

        // Instantiate: deep copy of the object tree, references inside it pointed at the copies.
        internal static Object Clone(Object original, Transform parent, bool pose, Vector3 pos, Quaternion rot)
        {
            var src = original as GameObject ?? (original as Component)?.gameObject;
            if (src == null)
            {
                // An object that is not a GameObject or component is copied memberwise, so its
                // arrays and other references stay shared with the original; Unity's Instantiate
                // copies serialized data.
                var copy = (Object)typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(original, null);
                copy.destroyed = false;
                return copy;
            }
            var map = new Dictionary<object, object>();
            suspend++;
            try
            {
                var root = CloneTree(src, null, map);
                foreach (var kv in map.ToArray())
                    if (kv.Key is Component && !(kv.Key is Transform)) CopyFields(kv.Key, kv.Value, map);
                root.objName = src.objName + "(Clone)";
                if (parent != null) root.transform.SetParent(parent, false);
                if (pose) { root.transform.position = pos; root.transform.rotation = rot; }
                return (Object)map[original];
            }
            finally { suspend--; Flush(); }
        }

        static GameObject CloneTree(GameObject src, Transform parent, Dictionary<object, object> map)
        {
            var g = new GameObject(src.objName) { active = src.active, tag = src.tag, layer = src.layer };
            Transform st = src.transform, gt = g.transform;
            gt.lp = st.lp; gt.lr = st.lr; gt.ls = st.ls;
            if (parent != null) { gt.par = parent; parent.kids.Add(gt); }
            map[src] = g; map[st] = gt;
            foreach (var c in src.comps)
                if (!(c is Transform)) { var n = (Component)Activator.CreateInstance(c.GetType(), true); map[c] = n; Attach(g, n); }
            foreach (var k in st.kids) CloneTree(k.go, gt, map);
            return g;
        }

        /// <summary>
        /// Copies every non-readonly instance field, private ones included, whereas Unity's
        /// Instantiate copies only serialized fields and leaves the others as a new instance has
        /// them.
        /// </summary>
        static void CopyFields(object src, object dst, Dictionary<object, object> map)
        {
            for (var t = src.GetType(); t != typeof(Component) && t != typeof(object); t = t.BaseType)
            {
                if (t == typeof(MonoBehaviour)) continue;
                foreach (var f in t.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                {
                    if (f.IsInitOnly) continue;
                    var v = f.GetValue(src);
                    if (v is IEnumerable && !(v is string) && !(v is Array) && !(v is IList) && !(v is Object)) continue;
                    f.SetValue(dst, CopyValue(v, map));
                }
            }
        }

        static object CopyValue(object v, Dictionary<object, object> map)
        {
            if (v is Object o) return map.TryGetValue(o, out var m) ? m : o;
            if (v is Delegate) return v;
            if (v is Array a)
            {
                var b = (Array)a.Clone();
                if (a.Rank == 1 && !a.GetType().GetElementType().IsValueType)
                    for (int i = 0; i < b.Length; i++) b.SetValue(CopyValue(a.GetValue(i), map), i);
                return b;
            }
            if (v is IList l && v.GetType().IsGenericType)
            {
                var n = (IList)Activator.CreateInstance(v.GetType());
                foreach (var x in l) n.Add(CopyValue(x, map));
                return n;
            }
            // Serializable plain classes are copied by value, their references pointed at the copies.
            if (v != null && v.GetType().IsClass && v.GetType().IsSerializable && !(v is IEnumerable))
            {
                if (map.TryGetValue(v, out var done)) return done;
                var c = System.Runtime.Serialization.FormatterServices.GetUninitializedObject(v.GetType());
                map[v] = c;
                for (var t = v.GetType(); t != typeof(object); t = t.BaseType)
                    foreach (var f in t.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                        f.SetValue(c, CopyValue(f.GetValue(v), map));
                return c;
            }
            return v;
        }

        // Coroutines.
        internal static Coroutine StartRoutine(MonoBehaviour b, IEnumerator e, string method)
        {
            if (e == null) return null;
            if (!b.gameObject.activeInHierarchy) { Debug.LogError("Coroutine couldn't be started because the game object '" + b.name + "' is inactive!"); return null; }
            var c = new Coroutine { owner = b, root = e, method = method };
            c.stack.Push(e);
            routines.Add(c);
            Step(c);
            return c;
        }

        static void Step(Coroutine c)
        {
            c.frame = Time.frameCount;
            while (!c.done)
            {
                if (c.stack.Count == 0) { c.done = true; break; }
                var e = c.stack.Peek();
                bool more;
                try { more = e.MoveNext(); }
                catch (Exception ex) { Debug.LogException(ex); c.done = true; break; }
                if (!more) { c.stack.Pop(); continue; }
                var y = e.Current;
                if (y is IEnumerator n && !(y is CustomYieldInstruction)) { c.stack.Push(n); continue; }
                c.wait = y;
                if (y is WaitForSeconds w) c.until = Time.time + w.seconds;
                c.fixedMark = fixedCount;
                break;
            }
        }

        static bool Ready(Coroutine c)
        {
            switch (c.wait)
            {
                case WaitForSeconds _: return Time.time >= c.until;
                case CustomYieldInstruction y: return !y.keepWaiting;
                case WaitForFixedUpdate _: return fixedCount > c.fixedMark;
                case AsyncOperation op: return op.isDone;
                case Coroutine o: return o.done;
                default: return true;
            }
        }

        // Scenes.
        internal static AsyncOperation RequestScene(string name)
        {
            nextScene = name;
            return nextOp = new AsyncOperation();
        }

        /// <summary>
        /// Scene contents come only from SceneBuilder, not from scene assets as in Unity. Root
        /// objects marked keep survive the load, and all other roots are destroyed first.
        /// </summary>
        static void LoadNow(string name)
        {
            foreach (var g in objects.ToArray()) if (!g.destroyed && g.transform.par == null && !g.keep) DestroyNow(g);
            suspend++;
            try { SceneBuilder?.Invoke(name); }
            catch (Exception ex) { Debug.LogException(ex); }
            finally { suspend--; Flush(); }
        }
    }

    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
        public static float smoothDeltaTime { get; internal set; }
        public static float unscaledTime { get; internal set; }
        public static float unscaledDeltaTime { get; internal set; }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float timeScale { get; set; } = 1f;
        public static int frameCount { get; internal set; }
        public static float realtimeSinceStartup => (float)EngineLoop.clock.Elapsed.TotalSeconds;
    }

    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator root;
        internal string method;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal object wait;
        internal float until;
        internal int frame, fixedMark;
        internal bool done;
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForFixedUpdate : YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public void Reset() { }
    }

    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        readonly float until;
        public WaitForSecondsRealtime(float time) { until = Time.realtimeSinceStartup + time; }
        public override bool keepWaiting => Time.realtimeSinceStartup < until;
    }

    public class AsyncOperation : YieldInstruction
    {
        internal volatile bool done;
        public bool isDone => done;
        public float progress { get; internal set; }
    }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public TouchPhase phase { get; set; }
    }

    /// <summary>
    /// Only these two keys exist here, unlike Unity's full key list.
    /// </summary>
    public enum KeyCode { None = 0, Escape = 27 }

    public static class Input
    {
        public static Touch[] touches => EngineLoop.Touches.ToArray();
        public static int touchCount => EngineLoop.Touches.Count;
        public static Vector3 mousePosition => EngineLoop.MousePosition;
        public static Vector3 acceleration => EngineLoop.Acceleration;
        public static bool GetKeyDown(KeyCode key) => EngineLoop.down.Contains(key);
        /// <summary>
        /// Reads the same one-frame set as GetKeyDown, so a key counts as held only in the frame
        /// after it was pressed, while in Unity GetKey stays true for as long as the key is down.
        /// </summary>
        public static bool GetKey(KeyCode key) => EngineLoop.down.Contains(key);
        /// <summary>
        /// Always 0 here; Unity reads the named input axis.
        /// </summary>
        public static float GetAxis(string axisName) => 0f;
        // The project's input settings map the "Pause" button to the phone's back key (Escape).
        public static bool GetButtonDown(string buttonName) => buttonName == "Pause" && EngineLoop.down.Contains(KeyCode.Escape);
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogWarning(object message) => Console.WriteLine("Warning: " + message);
        public static void LogError(object message) => Console.WriteLine("Error: " + message);
        public static void LogException(Exception exception) => Console.Error.WriteLine("Exception: " + exception);
        /// <summary>
        /// Does nothing here; in Unity it pauses the editor.
        /// </summary>
        public static void Break() { }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        public static void LoadScene(string sceneName) => EngineLoop.RequestScene(sceneName);
        /// <summary>
        /// Same as LoadScene here: nothing loads in the background, and progress jumps from 0 to 1
        /// in the frame that builds the scene, while Unity loads over several frames.
        /// </summary>
        public static AsyncOperation LoadSceneAsync(string sceneName) => EngineLoop.RequestScene(sceneName);
    }
}
