// Stand-in for the Unity engine (UnityEngine): the player loop (frames, Time, coroutines, Invoke) and Debug.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;

namespace UnityEngine
{
    public static class PlayerLoop
    {
        static double last;
        static float acc;
        static int tick;

        public static void Frame()
        {
            double now = Time.sw.Elapsed.TotalSeconds;
            // The frame step is capped at 0.1 seconds here, while Unity caps Time.deltaTime with
            // Time.maximumDeltaTime, which defaults to about a third of a second.
            Time.dt = (float)Math.Min(0.1, now - last);
            last = now;
            Time.frameCount++;
            Time.t += Time.dt;
            Input.Latch();
            Eng.behs.RemoveAll(b => b.dead);
            Eng.cos.RemoveAll(c => c.done);
            Starts();
            // Update runs here before the FixedUpdate passes of the same frame, whereas Unity runs
            // FixedUpdate ahead of Update in each frame.
            Each("Update", true);
            Resume(1, 3);
            acc += Time.dt;
            for (int n = 0; n < 5 && acc >= Time.fixedDeltaTime; n++)
            {
                acc -= Time.fixedDeltaTime;
                Time.inFixed = true;
                Each("FixedUpdate", true);
                Time.inFixed = false;
                Resume(5, 5);
            }
            acc = Math.Min(acc, Time.fixedDeltaTime);
            Each("LateUpdate", true);
            foreach (var i in Eng.invokes.ToArray())
                if (i.at <= Time.time && Eng.invokes.Remove(i) && !i.b.dead) Eng.Call(i.b, i.m);
            GUI.pass = new List<string>();
            Each("OnGUI", false);
            GUI.Shown = GUI.pass;
            Resume(4, 4);
            var due = Eng.later.FindAll(l => l.at <= Time.time);
            Eng.later.RemoveAll(l => l.at <= Time.time);
            foreach (var l in due) Eng.Kill(l.o);
            SceneManagement.SceneManager.Process();
            Input.EndFrame();
        }

        public static void Run(float seconds)
        {
            var sw = System.Diagnostics.Stopwatch.StartNew();
            double next = 0;
            while (sw.Elapsed.TotalSeconds < seconds)
            {
                Frame();
                next += 1.0 / (Application.targetFrameRate > 0 ? Application.targetFrameRate : 60);
                double w = Math.Min(next, seconds) - sw.Elapsed.TotalSeconds;
                if (w > 0) Thread.Sleep((int)Math.Ceiling(w * 1000));
                else if (w < -0.25) next = sw.Elapsed.TotalSeconds;
            }
        }

        public static void Reset()
        {
            foreach (var g in Eng.all) { g.dead = true; foreach (var c in g.comps) c.dead = true; }
            foreach (var c in Eng.cos) c.done = true;
            foreach (var g in Eng.tpls.Values) if (g != null) g.dead = true;
            Eng.all.Clear(); Eng.behs.Clear(); Eng.startQ.Clear(); Eng.cos.Clear(); Eng.invokes.Clear(); Eng.later.Clear();
            Eng.scenes.Clear(); Eng.building.Clear(); Eng.tpls.Clear(); Eng.suspend = 0;
            SceneManagement.SceneManager.ops.Clear();
            Time.sw.Restart(); Time.t = Time.dt = 0; Time.frameCount = 0; last = 0; acc = 0;
            Input.Clear(); GUI.Clear(); PlayerPrefs.Drop();
            lock (Debug.History) Debug.History.Clear();
            EventSystems.EventSystem.current = null;
            Application.quitRequested = false; Application.lastOpenedURL = null;
        }

        static void Starts()
        {
            while (Eng.startQ.Count > 0)
            {
                var q = Eng.startQ.ToArray();
                Eng.startQ.Clear();
                foreach (var b in q)
                {
                    b.queued = false;
                    if (b.dead || !b.on || b.started) continue;
                    b.started = true;
                    Eng.Call(b, "Start");
                }
            }
        }

        static void Each(string n, bool needStart)
        {
            foreach (var b in Eng.behs.ToArray())
                if (b.on && !b.dead && (b.started || !needStart) && Eng.Msg(b.GetType(), n) != null) Eng.Call(b, n);
        }

        // Resumes the coroutines waiting with a kind in lo..hi that were waiting before this pass began.
        static void Resume(int lo, int hi)
        {
            int p = ++tick;
            foreach (var c in Eng.cos.ToArray())
            {
                if (c.done || c.kind < lo || c.kind > hi || c.tick >= p) continue;
                bool go = c.kind == 1 ? c.frame < Time.frameCount
                    : c.kind == 2 ? Time.time >= c.until
                    : c.kind == 3 ? (c.wait is WWW ? ((WWW)c.wait).isDone : ((AsyncOperation)c.wait).isDone)
                    : true;
                if (go) c.Step();
            }
        }

        internal static int Tick { get { return tick; } }
    }

    public static class Time
    {
        internal static readonly System.Diagnostics.Stopwatch sw = System.Diagnostics.Stopwatch.StartNew();
        internal static float t, dt;
        internal static bool inFixed;
        /// <summary>
        /// Inside FixedUpdate this still returns the frame's time, while in Unity Time.time returns
        /// Time.fixedTime when read from FixedUpdate.
        /// </summary>
        public static float time { get { return t; } }
        public static float deltaTime { get { return inFixed ? fixedDeltaTime : dt; } }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static int frameCount { get; internal set; }
        /// <summary>
        /// PlayerLoop.Reset restarts this stopwatch, so the value counts from the last Reset rather
        /// than from application start as in Unity.
        /// </summary>
        public static float realtimeSinceStartup { get { return (float)sw.Elapsed.TotalSeconds; } }
    }

    public static class Debug
    {
        public static readonly List<string> History = new List<string>();
        public static void Log(object message) { Write(message == null ? "Null" : message.ToString()); }
        public static void LogWarning(object message) { Write("[Warning] " + message); }
        public static void LogError(object message) { Write("[Error] " + message); }
        static void Write(string s) { lock (History) { History.Add(s); Console.Out.WriteLine(s); } }
    }

    public class YieldInstruction { }
    public sealed class WaitForEndOfFrame : YieldInstruction { }
    public sealed class WaitForFixedUpdate : YieldInstruction { }
    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float s;
        public WaitForSeconds(float seconds) { s = seconds; }
    }

    public class AsyncOperation : YieldInstruction
    {
        internal bool done;
        internal float prog;
        public bool isDone { get { return done; } }
        public float progress { get { return prog; } }
        public bool allowSceneActivation { get; set; } = true;
        internal AsyncOperation Done() { done = true; prog = 1; return this; }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        readonly Stack<IEnumerator> st = new Stack<IEnumerator>();
        List<Coroutine> waiters;
        // kind: 1 next frame, 2 seconds, 3 WWW/AsyncOperation, 4 end of frame, 5 fixed update, 6 another coroutine
        internal int kind, frame, tick;
        internal float until;
        internal object wait;
        internal bool done;

        internal Coroutine(MonoBehaviour b, IEnumerator r) { owner = b; st.Push(r); }

        internal void Step()
        {
            while (!done)
            {
                if (owner.dead || !owner.go.activeInHierarchy) { Finish(); return; }
                var e = st.Peek();
                bool more;
                try { more = e.MoveNext(); }
                catch (Exception x) { Debug.LogError(x.ToString()); Finish(); return; }
                if (done) return;
                if (!more)
                {
                    st.Pop();
                    if (st.Count == 0) { Finish(); return; }
                    continue;
                }
                var y = e.Current;
                if (y is IEnumerator) { st.Push((IEnumerator)y); continue; }
                var c = y as Coroutine;
                if (c != null && c.done) continue;
                wait = y; frame = Time.frameCount; tick = PlayerLoop.Tick;
                if (c != null) { (c.waiters ?? (c.waiters = new List<Coroutine>())).Add(this); kind = 6; return; }
                kind = y is WaitForSeconds ? 2 : y is AsyncOperation || y is WWW ? 3 : y is WaitForEndOfFrame ? 4 : y is WaitForFixedUpdate ? 5 : 1;
                if (kind == 2) until = Time.time + ((WaitForSeconds)y).s;
                return;
            }
        }

        internal void Finish()
        {
            if (done) return;
            done = true;
            st.Clear();
            if (owner.cos != null) owner.cos.Remove(this);
            var w = waiters;
            waiters = null;
            if (w != null) foreach (var c in w) if (!c.done) c.Step();
        }
    }
}
