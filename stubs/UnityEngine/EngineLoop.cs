// Stand-in for the engine's (Unity's) player loop, time, coroutines and log. One call,
// EngineLoop.Step(deltaTime), plays one frame: Awake, OnEnable and Start once for new behaviours,
// then FixedUpdate, Update, the coroutines and LateUpdate. Message methods are found by name,
// private ones too, as the engine does.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class EngineLoop
    {
        private static readonly List<MonoBehaviour> Behaviours = new List<MonoBehaviour>();
        private static readonly List<Coroutine> Coroutines = new List<Coroutine>();

        /// <summary>Number of frames stepped since the last reset.</summary>
        public static int Frame { get; private set; }

        internal static void Register(MonoBehaviour mb) => Behaviours.Add(mb);

        /// <summary>Forgets every object, behaviour and coroutine and sets the clock to zero.</summary>
        public static void Reset()
        {
            foreach (var o in Object.Live.ToList()) o.destroyed = true;
            Object.Live.Clear();
            Behaviours.Clear();
            Coroutines.Clear();
            Frame = 0;
            Time.time = Time.unscaledTime = Time.timeSinceLevelLoad = Time.fixedTime = 0f;
            Time.frameCount = 0;
            Application.ResetRequests();
        }

        /// <summary>Plays one frame with the given time step (also the fixed step).</summary>
        public static void Step(float deltaTime)
        {
            Time.deltaTime = Time.unscaledDeltaTime = Time.smoothDeltaTime = deltaTime;
            // Any value a script assigns to fixedDeltaTime is overwritten on each Step, unlike
            // Unity, where it sets the length of the fixed step.
            Time.fixedDeltaTime = deltaTime;
            Time.time += deltaTime; Time.unscaledTime += deltaTime; Time.timeSinceLevelLoad += deltaTime; Time.fixedTime += deltaTime;
            Time.frameCount++;
            Frame++;
            Behaviours.RemoveAll(b => b.destroyed);

            // Awake and OnEnable wait for the next Step here, whereas Unity calls them as soon as
            // an active object is created or loaded.
            foreach (var mb in Active().Where(b => !b.awoken).ToList())
            {
                mb.awoken = true;
                Send(mb, "Awake");
                if (mb.isActiveAndEnabled && !mb.destroyed) Send(mb, "OnEnable");
            }
            foreach (var mb in Active().Where(b => b.awoken && !b.started && b.enabled).ToList())
            {
                mb.started = true;
                if (Send(mb, "Start") is IEnumerator routine) StartCoroutine(mb, routine, "Start");
            }
            // Exactly one FixedUpdate runs per frame here, unlike Unity, which runs as many fixed
            // steps as the elapsed time calls for, possibly none.
            foreach (var mb in Running()) Send(mb, "FixedUpdate");
            ResumeCoroutines(c => c.Waiting is WaitForFixedUpdate);
            foreach (var mb in Running()) Send(mb, "Update");
            ResumeCoroutines(c => !(c.Waiting is WaitForEndOfFrame) && !(c.Waiting is WaitForFixedUpdate));
            foreach (var mb in Running()) Send(mb, "LateUpdate");
            ResumeCoroutines(c => c.Waiting is WaitForEndOfFrame);
        }

        /// <summary>Plays frames until the given time has passed.</summary>
        public static void Run(float seconds, float deltaTime)
        {
            for (float t = 0f; t < seconds - deltaTime * 0.5f; t += deltaTime) Step(deltaTime);
        }

        private static IEnumerable<MonoBehaviour> Active() =>
            Behaviours.Where(b => !b.destroyed && b.gameObject.activeInHierarchy);

        private static List<MonoBehaviour> Running() => Active().Where(b => b.started && b.enabled).ToList();

        /// <summary>Calls the named method on the target, whatever its access, and returns its result.</summary>
        internal static object Send(object target, string method, object value = null)
        {
            for (var t = target.GetType(); t != null; t = t.BaseType)
            {
                var m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(x => x.Name == method && x.GetParameters().Length <= 1 && !x.IsAbstract);
                if (m == null) continue;
                try
                {
                    return m.Invoke(target, m.GetParameters().Length == 1 ? new[] { value } : null);
                }
                catch (TargetInvocationException e)
                {
                    // The engine logs an exception thrown by a message and goes on with the frame.
                    Debug.LogException(e.InnerException);
                    return null;
                }
            }
            return null;
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            var c = new Coroutine(owner, routine, methodName);
            Coroutines.Add(c);
            Advance(c); // runs up to its first yield at once, as the engine does
            return c;
        }

        internal static void StopCoroutines(MonoBehaviour owner, Func<Coroutine, bool> which)
        {
            foreach (var c in Coroutines.Where(c => c.Owner == owner && which(c)).ToList()) Finish(c);
        }

        private static void Finish(Coroutine c)
        {
            c.Done = true;
            Coroutines.Remove(c);
        }

        private static void ResumeCoroutines(Func<Coroutine, bool> which)
        {
            foreach (var c in Coroutines.ToList())
            {
                if (c.Done) continue;
                if (c.Owner.destroyed || !c.Owner.gameObject.activeInHierarchy) { Finish(c); continue; }
                if (!which(c) || !c.Ready()) continue;
                Advance(c);
            }
        }

        private static void Advance(Coroutine c)
        {
            c.Waiting = null;
            while (true)
            {
                if (c.Stack.Count == 0) { Finish(c); return; }
                var top = c.Stack.Peek();
                bool more;
                try
                {
                    more = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    Finish(c);
                    return;
                }
                if (!more) { c.Stack.Pop(); continue; }
                switch (top.Current)
                {
                    case IEnumerator nested:
                        c.Stack.Push(nested);
                        continue;
                    case WaitForSeconds w:
                        w.Until = Time.time + w.Seconds;
                        break;
                }
                c.Waiting = top.Current;
                c.WaitingSince = Frame;
                return;
            }
        }
    }

    public static class Time
    {
        public static float time { get; internal set; }
        public static float unscaledTime { get; internal set; }
        public static float fixedTime { get; internal set; }
        public static float timeSinceLevelLoad { get; internal set; }
        public static float deltaTime { get; internal set; } = 0.02f;
        public static float unscaledDeltaTime { get; internal set; } = 0.02f;
        public static float smoothDeltaTime { get; internal set; } = 0.02f;
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static int frameCount { get; internal set; }
    }

    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float Seconds;
        internal float Until;
        public WaitForSeconds(float seconds) { Seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public sealed class WaitForFixedUpdate : YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour Owner;
        internal readonly IEnumerator Routine;
        internal readonly string MethodName;
        internal readonly Stack<IEnumerator> Stack = new Stack<IEnumerator>();
        internal object Waiting;
        internal int WaitingSince;
        internal bool Done;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            Owner = owner; Routine = routine; MethodName = methodName;
            if (routine != null) Stack.Push(routine);
        }

        internal bool Ready()
        {
            switch (Waiting)
            {
                case WaitForSeconds w: return Time.time >= w.Until - 1e-5f;
                case Coroutine other: return other.Done;
                case null: return EngineLoop.Frame > WaitingSince; // yield null waits for the next frame
                default: return true;
            }
        }
    }

    public enum LogType { Error, Warning, Log, Exception }

    /// <summary>The log goes to the console; the last messages are kept so a run can read them.</summary>
    public static class Debug
    {
        public static readonly List<(LogType type, string message)> Messages = new List<(LogType, string)>();

        private static void Write(LogType type, object message)
        {
            string text = message?.ToString() ?? "Null";
            Messages.Add((type, text));
            if (Messages.Count > 1000) Messages.RemoveAt(0);
            if (Console) System.Console.WriteLine(type == LogType.Log ? text : $"[{type}] {text}");
        }

        /// <summary>Whether log lines are printed as well as kept.</summary>
        public static bool Console { get; set; } = true;

        public static void Log(object message) => Write(LogType.Log, message);
        public static void LogWarning(object message) => Write(LogType.Warning, message);
        public static void LogError(object message) => Write(LogType.Error, message);
        public static void LogException(Exception e) => Write(LogType.Exception, e);
        /// <summary>
        /// These draw nothing in this stub, unlike Unity, which shows the line in the Scene view.
        /// </summary>
        public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration = 0f) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration = 0f) { }
    }

    public static partial class Application
    {
        /// <summary>
        /// This is always true here; in Unity it is false in the editor outside play mode.
        /// </summary>
        public static bool isPlaying => true;
        /// <summary>Set when the program asks to quit, so that a run can see it.</summary>
        public static bool QuitRequested { get; private set; }
        /// <summary>
        /// This only records the request; Unity closes the player and ignores the call in the
        /// editor.
        /// </summary>
        public static void Quit() => QuitRequested = true;
        /// <summary>
        /// This points at a StreamingAssets folder beside the running program; in Unity the path
        /// depends on the platform and lies under the player's data folder.
        /// </summary>
        public static string streamingAssetsPath => System.IO.Path.Combine(System.AppContext.BaseDirectory, "StreamingAssets");
    }
}
