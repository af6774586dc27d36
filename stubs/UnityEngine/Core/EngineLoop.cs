// Stand-in for Unity's player loop (Unity cannot be had here). One call to Step runs one frame as Unity orders it:
// Start, FixedUpdate at fixed steps, Update, coroutines, LateUpdate, deferred destroys,
// then a scene load that was asked for. The host and the tests drive it; time is simulated.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public static class EngineLoop
    {
        static readonly List<GameObject> _objects = new List<GameObject>();
        static readonly List<Behaviour> _behaviours = new List<Behaviour>();
        static readonly List<Coroutine> _coroutines = new List<Coroutine>();
        static readonly List<KeyValuePair<Object, float>> _destroyQueue = new List<KeyValuePair<Object, float>>();
        static readonly Dictionary<string, Action> _scenes = new Dictionary<string, Action>();
        static string _pendingScene;
        static AsyncOperation _pendingOperation;

        // Raised at the very end of each frame, for per-frame state (input).
        internal static event Action FrameEnded;

        // Length of one frame in seconds (unscaled).
        public static float FrameTime = 1f / 30f;

        // Registers what creates the objects of a scene; SceneManager.LoadScene calls it.
        public static void RegisterScene(string name, Action build) { _scenes[name] = build; }

        internal static void Register(GameObject go) { if (!_objects.Contains(go)) _objects.Add(go); }
        internal static void Unregister(GameObject go) { _objects.Remove(go); }
        internal static void Register(Behaviour b) { _behaviours.Add(b); }
        internal static IEnumerable<GameObject> SceneObjects() { return _objects.Where(go => !go._destroyed).ToList(); }

        public static void Run(int frames) { for (int i = 0; i < frames; i++) Step(); }

        public static void RunFor(float seconds)
        {
            float end = Time.unscaledTime + seconds - FrameTime * 0.5f;
            while (Time.unscaledTime < end) Step();
        }

        // Steps until the condition holds; false if it did not within maxFrames.
        public static bool RunUntil(Func<bool> condition, int maxFrames = 10000)
        {
            for (int i = 0; i < maxFrames; i++)
            {
                if (condition()) return true;
                Step();
            }
            return condition();
        }

        public static void Step() { Step(FrameTime); }

        public static void Step(float dt)
        {
            Time.Advance(dt);
            foreach (var b in Live()) b.StartIfNeeded();

            // No upper limit is placed on the frame's time here, so one long Step(dt) runs every
            // fixed step that fits into dt. Unity caps the time one frame may advance with
            // Time.maximumDeltaTime.
            if (Time.timeScale > 0f)
                while (Time.fixedTime + Time.fixedDeltaTime <= Time.time + 1e-5f)
                {
                    Time.BeginFixedStep();
                    Call("FixedUpdate");
                    Resume(c => c._wait is WaitForFixedUpdate);
                    Time.EndFixedStep();
                }

            Call("Update");
            Resume(c => c._wait == null && c._frame < Time.frameCount
                        || c._wait is WaitForSeconds && Time.time >= c._until && c._frame < Time.frameCount
                        || c._wait is Coroutine && ((Coroutine)c._wait)._done
                        || c._wait is AsyncOperation && ((AsyncOperation)c._wait).isDone);
            Call("LateUpdate");
            DestroyDue();

            if (_pendingScene != null) LoadNow();
            var ended = FrameEnded;
            if (ended != null) ended();
        }

        // The app goes to the background (true) or comes back (false): as Unity does, the live scripts get
        // OnApplicationPause(paused).
        public static void SendApplicationPause(bool paused)
        {
            foreach (var b in Live())
                if (!b._destroyed && b.isActiveAndEnabled) Messages.Invoke(b, "OnApplicationPause", paused);
        }

        static List<Behaviour> Live()
        {
            return _behaviours.Where(b => !b._destroyed && b.isActiveAndEnabled && b.gameObject._live).ToList();
        }

        static void Call(string message)
        {
            foreach (var b in Live())
            {
                if (b._destroyed || !b.isActiveAndEnabled) continue;
                b.StartIfNeeded();
                if (!b._destroyed && b.isActiveAndEnabled) Messages.Call(b, message);
            }
        }

        // --- Coroutines ---
        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string name)
        {
            var c = new Coroutine { _owner = owner, _methodName = name };
            c._stack.Push(routine);
            _coroutines.Add(c);
            Advance(c);
            return c;
        }

        internal static void StopCoroutines(MonoBehaviour owner, Func<Coroutine, bool> match)
        {
            foreach (var c in _coroutines.Where(c => c._owner == (object)owner && match(c)).ToList()) Finish(c);
        }

        static void Resume(Func<Coroutine, bool> ready)
        {
            foreach (var c in _coroutines.ToList())
                if (!c._done && ready(c)) Advance(c);
        }

        static void Advance(Coroutine c)
        {
            while (!c._done)
            {
                var top = c._stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); Finish(c); return; }
                if (c._done) return;
                if (!moved)
                {
                    c._stack.Pop();
                    if (c._stack.Count == 0) { Finish(c); return; }
                    continue;
                }
                var y = top.Current;
                var nested = y as IEnumerator;
                if (nested != null) { c._stack.Push(nested); continue; }
                c._wait = y as YieldInstruction;
                c._frame = Time.frameCount;
                var wait = y as WaitForSeconds;
                if (wait != null) c._until = Time.time + wait._seconds;
                return;
            }
        }

        static void Finish(Coroutine c)
        {
            c._done = true;
            _coroutines.Remove(c);
        }

        // --- Destroy and scenes ---
        internal static void ScheduleDestroy(Object obj, float delay)
        {
            if (_destroyQueue.All(p => p.Key != (object)obj))
                _destroyQueue.Add(new KeyValuePair<Object, float>(obj, Time.time + delay));
        }

        static void DestroyDue()
        {
            var due = _destroyQueue.Where(p => p.Value <= Time.time).ToList();
            foreach (var p in due) _destroyQueue.Remove(p);
            foreach (var p in due) p.Key.DestroyNow();
            _behaviours.RemoveAll(b => b._destroyed);
        }

        internal static AsyncOperation LoadScene(string name)
        {
            _pendingScene = name;
            return _pendingOperation = new AsyncOperation();
        }

        static void LoadNow()
        {
            var name = _pendingScene;
            var operation = _pendingOperation;
            _pendingScene = null;
            _pendingOperation = null;
            foreach (var go in _objects.Where(o => o.transform.parent == null && !o._keepOnLoad).ToList()) go.DestroyNow();
            // The old scene's objects are already gone, and the active scene takes the new name
            // even when no builder is registered for it. In Unity, a scene that cannot be loaded
            // logs an error and the current scene stays as it was.
            SceneManagement.SceneManager.SetActive(name);
            Action build;
            if (_scenes.TryGetValue(name, out build)) build();
            else Debug.LogError("Scene '" + name + "' couldn't be loaded: no builder is registered for it.");
            // what the new scene's Awake destroyed is gone before the next frame's scripts run
            DestroyDue();
            operation.Complete();
        }

        // Destroys every object (kept ones too) and forgets coroutines, scenes asked for and pending destroys.
        public static void Reset()
        {
            while (_objects.Count > 0)
                foreach (var go in _objects.Where(o => o.transform.parent == null).ToList()) go.DestroyNow();
            _behaviours.Clear();
            _coroutines.Clear();
            _destroyQueue.Clear();
            _pendingScene = null;
            _pendingOperation = null;
            SceneManagement.SceneManager.SetActive("");
            Time.Reset();
        }
    }

    public static class Time
    {
        static float _fixedDeltaTime = 0.02f;
        static float _deltaTime;
        static bool _inFixedStep;

        /// <summary>
        /// Inside FixedUpdate this still returns the frame's time. Unity returns Time.fixedTime
        /// there.
        /// </summary>
        public static float time { get; private set; }
        public static float fixedTime { get; private set; }
        public static float unscaledTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        /// <summary>
        /// This is simulated time advanced by Step, the same clock as unscaledTime. In Unity it is
        /// real elapsed time since the player started.
        /// </summary>
        public static float realtimeSinceStartup { get { return unscaledTime; } }
        public static int frameCount { get; private set; }
        public static float timeScale { get; set; } = 1f;
        public static float deltaTime { get { return _inFixedStep ? _fixedDeltaTime : _deltaTime; } }
        /// <summary>
        /// Here this is just deltaTime. Unity smooths the value over recent frames.
        /// </summary>
        public static float smoothDeltaTime { get { return deltaTime; } }
        public static float fixedDeltaTime { get { return _fixedDeltaTime; } set { _fixedDeltaTime = Mathf.Max(value, 0.0001f); } }

        internal static void Advance(float dt)
        {
            frameCount++;
            unscaledDeltaTime = dt;
            unscaledTime += dt;
            _deltaTime = dt * timeScale;
            time += _deltaTime;
        }

        // A new start: the clocks at zero and the default settings.
        internal static void Reset()
        {
            time = fixedTime = unscaledTime = unscaledDeltaTime = _deltaTime = 0f;
            frameCount = 0;
            timeScale = 1f;
            _fixedDeltaTime = 0.02f;
        }

        internal static void BeginFixedStep() { fixedTime += _fixedDeltaTime; _inFixedStep = true; }
        internal static void EndFixedStep() { _inFixedStep = false; }
    }

    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour _owner;
        internal readonly Stack<IEnumerator> _stack = new Stack<IEnumerator>();
        internal YieldInstruction _wait;
        internal int _frame;
        internal float _until;
        internal bool _done;
        internal string _methodName;
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float _seconds;
        public WaitForSeconds(float seconds) { _seconds = seconds; }
    }

    public sealed class WaitForFixedUpdate : YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current { get { return null; } }
        public bool MoveNext() { return keepWaiting; }
        public void Reset() { }
    }

    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        readonly float _until;
        public WaitForSecondsRealtime(float time) { _until = Time.realtimeSinceStartup + time; }
        public override bool keepWaiting { get { return Time.realtimeSinceStartup < _until; } }
    }

    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; private set; }
        /// <summary>
        /// A scene load completes all at once at the end of the frame that asked for it. There is
        /// no progress value and no allowSceneActivation, both of which Unity's AsyncOperation has.
        /// </summary>
        internal void Complete() { isDone = true; }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        readonly string _name;
        internal Scene(string name) { _name = name; }
        public string name { get { return _name; } }
    }

    public static class SceneManager
    {
        static string _active = "";

        internal static void SetActive(string name) { _active = name; }

        public static Scene GetActiveScene() { return new Scene(_active); }
        public static void LoadScene(string sceneName) { EngineLoop.LoadScene(sceneName); }
        public static AsyncOperation LoadSceneAsync(string sceneName) { return EngineLoop.LoadScene(sceneName); }
    }
}
