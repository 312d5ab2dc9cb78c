// Stand-in for the Unity engine's player loop: messages, frames, fixed steps, coroutines, clocks,
// keyboard input, the log and quitting. UnityEngine.StandIn.Engine is the stand-in's own entry point
// (the start runs its loop; tests drive it on a simulated clock).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine.StandIn
{
    public static class Engine
    {
        internal static int Generation;
        internal static readonly List<GameObject> GameObjects = new List<GameObject>();
        static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly Stopwatch realClock = Stopwatch.StartNew();

        internal static int frameCount;
        internal static float time, fixedTime, deltaTime, simulatedTime;
        internal static bool inFixedUpdate, quitRequested, quitCancelled;
        static double clockStart;

        /// <summary>Seconds per frame on the simulated clock; 0 runs on real time.</summary>
        public static float SimulatedFrameTime { get; private set; }

        /// <summary>True once the program has quit (a quit that no OnApplicationQuit cancelled).</summary>
        public static bool HasQuit { get; private set; }

        /// <summary>Clears the scene, the clocks, input and quitting. simulatedFrameTime 0 = real time.</summary>
        public static void Reset(float simulatedFrameTime = 0f)
        {
            Generation++;
            GameObjects.Clear();
            behaviours.Clear();
            coroutines.Clear();
            frameCount = 0;
            time = fixedTime = deltaTime = simulatedTime = 0f;
            quitRequested = quitCancelled = HasQuit = false;
            SimulatedFrameTime = simulatedFrameTime;
            clockStart = realClock.Elapsed.TotalSeconds;
            Input.Clear();
        }

        internal static float RealTime
        {
            get { return SimulatedFrameTime > 0f ? simulatedTime : (float)(realClock.Elapsed.TotalSeconds - clockStart); }
        }

        internal static void Activate(MonoBehaviour b)
        {
            if (!b.awoken)
            {
                b.awoken = true;
                behaviours.Add(b);
                Send(b, "Awake");
                if (!b) return;
            }
            if (b.enabled) Send(b, "OnEnable");
        }

        /// <summary>Calls a message method (public or not, inherited or not); an exception is logged.</summary>
        internal static void Send(MonoBehaviour b, string message)
        {
            var key = Tuple.Create(b.GetType(), message);
            if (!messages.TryGetValue(key, out MethodInfo m))
            {
                for (Type t = b.GetType(); m == null && t != typeof(MonoBehaviour); t = t.BaseType)
                    m = t.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                messages[key] = m;
            }
            if (m == null) return;
            try { m.Invoke(b, null); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
        }

        static readonly Dictionary<Tuple<Type, string>, MethodInfo> messages = new Dictionary<Tuple<Type, string>, MethodInfo>();

        static IEnumerable<MonoBehaviour> Running()
        {
            return behaviours.ToList().Where(b => b && b.enabled && b.gameObject.activeInHierarchy);
        }

        /// <summary>One frame: fixed steps, Start, Update, coroutines, end of frame, then a pending quit.</summary>
        public static void Frame()
        {
            float dt = SimulatedFrameTime > 0f ? SimulatedFrameTime : Math.Max(RealTime - time, 0f);
            simulatedTime += SimulatedFrameTime;
            frameCount++;
            time += dt;
            deltaTime = dt;

            Input.BeginFrame();
            inFixedUpdate = true;
            // This loop runs every fixed step that fits into the frame, with no cap. In Unity,
            // Time.maximumDeltaTime limits how much time fixed updates may catch up in one frame.
            // Here a 1 s frame runs 50 steps of 0.02 s.
            while (fixedTime + Time.fixedDeltaTime <= time)
            {
                fixedTime += Time.fixedDeltaTime;
                // FixedUpdate goes only to behaviours whose Start has run, and Start runs only
                // after the fixed steps, so a behaviour gets no FixedUpdate in its first frame.
                // Unity calls Start before the first FixedUpdate.
                foreach (MonoBehaviour b in Running())
                    if (b.started) Send(b, "FixedUpdate");
            }
            inFixedUpdate = false;

            foreach (MonoBehaviour b in Running())
                if (!b.started) { b.started = true; Send(b, "Start"); }
            foreach (MonoBehaviour b in Running())
                if (b.started) Send(b, "Update");
            Resume(false);
            Resume(true);
            Input.EndFrame();

            if (quitRequested)
            {
                quitRequested = quitCancelled = false;
                foreach (MonoBehaviour b in behaviours.ToList().Where(b => b))
                    Send(b, "OnApplicationQuit");
                if (!quitCancelled)
                {
                    foreach (GameObject g in GameObjects.ToList()) Object.Destroy(g);
                    HasQuit = true;
                }
            }
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var c = new Coroutine { owner = owner };
            c.stack.Push(routine);
            coroutines.Add(c);
            Step(c);
            return c;
        }

        internal static void StopCoroutines(MonoBehaviour owner)
        {
            foreach (Coroutine c in coroutines.Where(c => c.owner == (object)owner)) c.stopped = true;
        }

        static void Resume(bool endOfFrame)
        {
            foreach (Coroutine c in coroutines.ToList())
            {
                if (c.done) continue;
                if (c.stopped || !c.owner || !c.owner.gameObject.activeInHierarchy) { Finish(c); continue; }
                if (Ready(c.waitingFor, endOfFrame) && (endOfFrame || c.startFrame < frameCount)) Step(c);
            }
        }

        static bool Ready(object wait, bool endOfFrame)
        {
            if (wait is WaitForEndOfFrame) return endOfFrame;
            if (endOfFrame) return false;
            switch (wait)
            {
                case null: return true;
                case WaitForSeconds w: return time >= w.until;
                case WaitForSecondsRealtime w: return RealTime >= w.until;
                case CustomYieldInstruction w: return !w.keepWaiting;
                case Coroutine inner: return inner.done;
                default: return true;
            }
        }

        static void Step(Coroutine c)
        {
            c.startFrame = frameCount;
            while (c.stack.Count > 0)
            {
                IEnumerator top = c.stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); Finish(c); return; }
                if (!more) { c.stack.Pop(); continue; }
                object wait = top.Current;
                if (wait is IEnumerator nested) { c.stack.Push(nested); continue; }
                if (wait is WaitForSeconds s) s.until = time + s.seconds;
                if (wait is WaitForSecondsRealtime r) r.until = RealTime + r.seconds;
                c.waitingFor = wait;
                return;
            }
            Finish(c);
        }

        static void Finish(Coroutine c)
        {
            c.done = true;
            coroutines.Remove(c);
        }

        internal static void RequestQuit() { quitRequested = true; }
        internal static void CancelQuit() { quitCancelled = true; }

        /// <summary>
        /// The player: one console command a frame from input (see ConsoleCommands), frames at
        /// about 60 per second, until the program quits. End of input quits.
        /// </summary>
        public static void Run(TextReader input)
        {
            ConsoleInput.Open(input);
            bool endOfInput = false;
            while (!HasQuit)
            {
                float frameStart = RealTime;
                if (!endOfInput && RealTime >= ConsoleCommands.waitUntil && ConsoleInput.TryRead(out string line))
                {
                    if (line == null) { endOfInput = true; Application.Quit(); }
                    else ConsoleCommands.Execute(line);
                }
                Frame();
                int sleep = (int)((1f / 60f - (RealTime - frameStart)) * 1000f);
                if (sleep > 0 && SimulatedFrameTime == 0f) System.Threading.Thread.Sleep(sleep);
            }
        }
    }
}

namespace UnityEngine
{
    using UnityEngine.StandIn;

    public sealed class Coroutine
    {
        internal MonoBehaviour owner;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal object waitingFor;
        internal int startFrame;
        internal bool stopped, done;
    }

    public class YieldInstruction { }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        internal float until;

        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    /// <summary>
    /// Unity derives WaitForSecondsRealtime from CustomYieldInstruction; this stub does not, so
    /// Ready matches it through its own case.
    /// </summary>
    public class WaitForSecondsRealtime
    {
        internal readonly float seconds;
        internal float until;

        public WaitForSecondsRealtime(float time) { seconds = time; }
    }

    /// <summary>
    /// Unity's CustomYieldInstruction implements IEnumerator; this stub does not, so Step never
    /// pushes one as a nested routine.
    /// </summary>
    public abstract class CustomYieldInstruction
    {
        public abstract bool keepWaiting { get; }
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> predicate;

        public WaitUntil(Func<bool> predicate) { this.predicate = predicate; }

        public override bool keepWaiting { get { return !predicate(); } }
    }

    public static class Time
    {
        /// <summary>
        /// This is a constant here; in Unity, Time.fixedDeltaTime is a property that can be set and
        /// only defaults to 0.02.
        /// </summary>
        public const float fixedDeltaTime = 0.02f;

        public static float deltaTime { get { return Engine.inFixedUpdate ? fixedDeltaTime : Engine.deltaTime; } }
        public static float realtimeSinceStartup { get { return Engine.RealTime; } }
    }

    /// <summary>
    /// This stub has just four keys, numbered 0 to 3, unlike the values of Unity's KeyCode, so a
    /// stored or cast key number does not match Unity.
    /// </summary>
    public enum KeyCode { None, LeftAlt, AltGr, S }

    /// <summary>Keys come from the console: a key pressed there is down during the next frame.</summary>
    public static class Input
    {
        static readonly HashSet<string> pressed = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        static readonly HashSet<string> down = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

        internal static void Press(string key) { lock (pressed) pressed.Add(key.Trim()); }

        internal static void BeginFrame()
        {
            lock (pressed)
            {
                down.UnionWith(pressed);
                pressed.Clear();
            }
        }

        internal static void EndFrame() { down.Clear(); }

        internal static void Clear() { lock (pressed) { pressed.Clear(); down.Clear(); } }

        /// <summary>
        /// A key name that is not known gives false here; Unity throws an ArgumentException for an
        /// unknown name.
        /// </summary>
        public static bool GetKeyDown(string name) { return down.Contains(name); }
        public static bool GetKeyDown(KeyCode key) { return down.Contains(key.ToString()) || down.Contains(UnityName(key)); }
        /// <summary>
        /// GetKey is true only in the frame of the press, like GetKeyDown; in Unity it stays true
        /// for as long as the key is held.
        /// </summary>
        public static bool GetKey(string name) { return GetKeyDown(name); }

        static string UnityName(KeyCode key)
        {
            return key == KeyCode.LeftAlt ? "left alt" : key == KeyCode.AltGr ? "alt gr" : key.ToString().ToLowerInvariant();
        }
    }

    public enum LogType { Error, Assert, Warning, Log, Exception }

    /// <summary>The log goes to the console's error stream, apart from what the screen shows.</summary>
    public static class Debug
    {
        static readonly object gate = new object();

        static void Write(LogType type, object message)
        {
            string text = message == null ? "Null" : message.ToString();
            lock (gate)
                System.Console.Error.WriteLine(type == LogType.Log ? text : type + ": " + text);
            Application.Notify(text, type);
        }

        public static void Log(object message) { Write(LogType.Log, message); }
        public static void LogWarning(object message) { Write(LogType.Warning, message); }
        public static void LogError(object message) { Write(LogType.Error, message); }
        /// <summary>
        /// The context object is ignored; Unity uses it to point at the object that logged.
        /// </summary>
        public static void LogError(object message, Object context) { Write(LogType.Error, message); }
        /// <summary>The exception and where it was thrown.</summary>
        public static void LogException(Exception exception)
        {
            string where = (exception.StackTrace ?? string.Empty).Split('\n')[0].Trim();
            Write(LogType.Exception, exception.GetType().FullName + ": " + exception.Message + (where.Length > 0 ? "\n  " + where : ""));
        }
    }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        public static event LogCallback logMessageReceived;

        internal static void Notify(string text, LogType type) { logMessageReceived?.Invoke(text, string.Empty, type); }

        /// <summary>The Data folder under the current directory.</summary>
        public static string dataPath
        {
            get
            {
                string path = Path.Combine(Directory.GetCurrentDirectory(), "Data");
                // The folder is created if it is missing; Unity's dataPath names the player's own
                // data folder and creates nothing.
                Directory.CreateDirectory(path);
                return path;
            }
        }

        /// <summary>Quits at the end of the frame, after OnApplicationQuit, unless one cancels.</summary>
        public static void Quit() { Engine.RequestQuit(); }

        public static void CancelQuit() { Engine.CancelQuit(); }
    }
}
