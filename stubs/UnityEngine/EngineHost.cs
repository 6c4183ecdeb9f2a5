// Stand-in for Unity's UnityEngine: the part Unity's player does and no script calls (EngineHost: the scene,
// the frame loop, pressed keys and touches), with Time, Random, Input, KeyCode, Touch and Debug.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class EngineHost
    {
        internal static readonly List<GameObject> roots = new List<GameObject>();
        internal static readonly List<Coroutine> routines = new List<Coroutine>();
        internal static readonly List<Object> doomed = new List<Object>();
        static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();
        const BindingFlags BF = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        // The scene: root objects, in creation order.
        public static IReadOnlyList<GameObject> Roots => roots;

        // Destroys every object (OnDisable/OnDestroy run), then clears time, input, coroutines, the loaded
        // resources, the log, the screen size and the Random seed.
        public static void Reset()
        {
            try { foreach (var g in roots.ToArray()) Kill(g); }
            finally
            {
                roots.Clear();
                routines.Clear();
                doomed.Clear();
                Resources.cache.Clear();
                Debug.Logs.Clear();
                Input.Clear();
                Time.now = 0;
                Time.deltaTime = Time.fixedDeltaTime = 0;
                Time.frameCount = 0;
                Time.timeScale = 1;
                Random.InitState(0);
                Screen.width = 1280;
                Screen.height = 720;
            }
        }

        // One frame: Start (for those not started yet), FixedUpdate, Update, coroutines, LateUpdate, then
        // the objects destroyed during the frame go.
        public static void Step(float dt = 1 / 30f)
        {
            Time.frameCount++;
            Time.fixedDeltaTime = dt;
            Time.deltaTime = dt * Time.timeScale;
            Time.now += Time.deltaTime;
            var live = All().SelectMany(g => g.comps).OfType<MonoBehaviour>().ToList();
            Each(live, null);
            Each(live, "FixedUpdate");
            Each(live, "Update");
            foreach (var c in routines.ToArray()) Resume(c);
            routines.RemoveAll(c => c.done);
            Each(live, "LateUpdate");
            while (doomed.Count > 0)
            {
                var o = doomed[0];
                doomed.RemoveAt(0);
                Kill(o);
            }
        }

        public static void Run(int frames, float dt = 1 / 30f)
        {
            for (int i = 0; i < frames; i++) Step(dt);
        }

        public static void RunSeconds(float seconds, float dt = 1 / 30f)
        {
            for (double t = 0; t < seconds - 1e-5; t += dt) Step(dt);
        }

        // Input lands on the next frame: GetKeyDown and the Began/Ended touch phases hold for that frame only.
        public static void PressKey(KeyCode key) => Input.Key(key, true);
        public static void ReleaseKey(KeyCode key) => Input.Key(key, false);
        public static void Touch(Vector2 screenPos) => Input.Point(screenPos, TouchPhase.Began);
        public static void MoveTouch(Vector2 screenPos) => Input.Point(screenPos, TouchPhase.Moved);
        public static void EndTouch() => Input.Point(Input.pos, TouchPhase.Ended);

        internal static IEnumerable<GameObject> All() => roots.ToArray().SelectMany(r => r.Tree(false));

        static void Each(List<MonoBehaviour> live, string message)
        {
            foreach (var b in live)
                if (!b.destroyed && b.isActiveAndEnabled)
                {
                    if (!b.started) { b.started = true; Call(b, "Start"); }
                    if (message != null) Call(b, message);
                }
        }

        internal static void Resume(Coroutine c)
        {
            if (c.done || c.until > Time.now + 1e-5 || c.wait != null && !c.wait.done) return;
            if (!c.e.MoveNext()) { c.done = true; return; }
            var y = c.e.Current;
            // A yielded IEnumerator runs as a nested coroutine and a yielded Coroutine is waited
            // on, as in Unity. Any other value, WaitForEndOfFrame included, resumes next frame,
            // whereas Unity resumes WaitForEndOfFrame at the end of the same frame.
            c.until = y is WaitForSeconds w ? Time.now + w.s : 0;
            c.wait = y as Coroutine ?? (y is IEnumerator n ? c.owner.StartCoroutine(n) : null);
        }

        // A message: the most derived parameterless instance method of that name, public or not.
        internal static void Call(Component c, string name)
        {
            var k = (c.GetType(), name);
            if (!messages.TryGetValue(k, out var m))
            {
                for (var t = c.GetType(); m == null && t != typeof(Component); t = t.BaseType) m = t.GetMethod(name, BF, null, Type.EmptyTypes, null);
                messages[k] = m;
            }
            if (m?.Invoke(c, BindingFlags.DoNotWrapExceptions, null, null, null) is IEnumerator e && c is MonoBehaviour b) b.StartCoroutine(e);
        }

        internal static bool Send(Component c, string name, object arg)
        {
            if (!(c is MonoBehaviour)) return false;
            for (var t = c.GetType(); t != typeof(MonoBehaviour); t = t.BaseType)
                foreach (var m in t.GetMethods(BF))
                    if (m.Name == name && m.GetParameters().Length <= 1)
                    {
                        m.Invoke(c, BindingFlags.DoNotWrapExceptions, null, m.GetParameters().Length == 1 ? new[] { arg } : null, null);
                        return true;
                    }
            return false;
        }

        static void Kill(Object o)
        {
            if (o.destroyed) return;
            if (o is GameObject g)
            {
                if (g.activeInHierarchy) g.Notify(false);
                foreach (var x in g.Tree(true).ToList())
                {
                    foreach (var c in x.comps.ToArray())
                    {
                        if (c.awoken) Call(c, "OnDestroy");
                        c.destroyed = true;
                    }
                    x.destroyed = true;
                }
                var p = g.transform.p;
                if (p is null) roots.Remove(g); else p.kids.Remove(g.transform);
                g.transform.p = null;
                g.inScene = false;
            }
            else if (o is Component c)
            {
                if (c is Behaviour b && b.enabled && c.awoken && c.go.activeInHierarchy) Call(c, "OnDisable");
                (c as MonoBehaviour)?.StopAllCoroutines();
                if (c.awoken) Call(c, "OnDestroy");
                c.go.comps.Remove(c);
                c.destroyed = true;
            }
            else o.destroyed = true;
        }
    }

    public static class Time
    {
        internal static double now;
        static readonly System.Diagnostics.Stopwatch clock = System.Diagnostics.Stopwatch.StartNew();
        public static float timeScale = 1;
        public static float time => (float)now;
        public static float timeSinceLevelLoad => (float)now;
        public static float deltaTime { get; internal set; }
        // FixedUpdate runs once a frame, so this is the frame's unscaled step.
        public static float fixedDeltaTime { get; internal set; }
        public static int frameCount { get; internal set; }
        public static float realtimeSinceStartup => (float)clock.Elapsed.TotalSeconds;
    }

    public static class Random
    {
        /// <summary>
        /// Uses System.Random rather than Unity's own generator, so a seed given to InitState
        /// yields different numbers from those Unity gives for the same seed.
        /// </summary>
        static System.Random r = new System.Random(0);
        public static void InitState(int seed) => r = new System.Random(seed);
        public static int Range(int minInclusive, int maxExclusive) => maxExclusive > minInclusive ? r.Next(minInclusive, maxExclusive) : minInclusive;
        public static float Range(float minInclusive, float maxInclusive) => minInclusive + r.Next(16777217) / 16777216f * (maxInclusive - minInclusive);
    }

    /// <summary>
    /// Only these keys; Unity's KeyCode also has mouse buttons, function keys, the keypad and more.
    /// </summary>
    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        UpArrow = 273, DownArrow, RightArrow, LeftArrow,
    }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public int fingerId;
        public Vector2 position, deltaPosition;
        public TouchPhase phase;
    }

    // Keys and one finger, as EngineHost sets them.
    public static class Input
    {
        static readonly HashSet<KeyCode> held = new HashSet<KeyCode>();
        static readonly Dictionary<KeyCode, int> down = new Dictionary<KeyCode, int>(), up = new Dictionary<KeyCode, int>();
        internal static Vector2 pos;
        static Vector2 delta;
        static bool touching;
        static int began = -1, moved = -1, ended = -1;
        static int F => Time.frameCount;

        public static bool GetKey(KeyCode key) => held.Contains(key);
        public static bool GetKeyDown(KeyCode key) => down.TryGetValue(key, out var f) && f == F;
        public static bool GetKeyUp(KeyCode key) => up.TryGetValue(key, out var f) && f == F;
        public static int touchCount => touching || ended == F ? 1 : 0;
        /// <summary>
        /// The index is ignored and fingerId stays 0; Unity throws for an index at or past
        /// touchCount.
        /// </summary>
        public static Touch GetTouch(int index) => new Touch
        {
            position = pos,
            deltaPosition = moved == F ? delta : Vector2.zero,
            phase = began == F ? TouchPhase.Began : ended == F ? TouchPhase.Ended : moved == F ? TouchPhase.Moved : TouchPhase.Stationary,
        };

        internal static void Key(KeyCode k, bool press)
        {
            if (press ? held.Add(k) : held.Remove(k)) (press ? down : up)[k] = F + 1;
        }

        internal static void Point(Vector2 p, TouchPhase phase)
        {
            int next = F + 1;
            if (phase == TouchPhase.Moved) { delta = (moved == next ? delta : Vector2.zero) + p - pos; moved = next; }
            else if (phase == TouchPhase.Began) { touching = true; began = next; }
            else { touching = false; ended = next; }
            pos = p;
        }

        internal static void Clear()
        {
            held.Clear();
            down.Clear();
            up.Clear();
            touching = false;
            began = moved = ended = -1;
            pos = delta = Vector2.zero;
        }
    }

    public static class Debug
    {
        // Every message, also written to standard error; EngineHost.Reset clears it.
        public static readonly List<string> Logs = new List<string>();
        /// <summary>
        /// A null message adds just the prefix, where Unity's console prints "Null". The level
        /// shows only as a text prefix, where Unity tags each entry with its log type.
        /// </summary>
        static void Write(string kind, object message)
        {
            Logs.Add(kind + message);
            Console.Error.WriteLine(kind + message);
        }
        public static void Log(object message) => Write("", message);
        public static void LogWarning(object message) => Write("Warning: ", message);
        public static void LogError(object message) => Write("Error: ", message);
        public static void LogFormat(string format, params object[] args) => Log(string.Format(format, args));
        public static void LogWarningFormat(string format, params object[] args) => LogWarning(string.Format(format, args));
        public static void LogErrorFormat(string format, params object[] args) => LogError(string.Format(format, args));
    }
}
