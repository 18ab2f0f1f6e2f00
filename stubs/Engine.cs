// Stand-in for the Unity engine's player loop and its static services: the frame loop (Awake,
// Start, Update, coroutines, tweens, await continuations, Destroy), Time, Screen, Input, Debug,
// Application and Random. Not the engine: the player and the tests drive the frames.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;

namespace UnityEngine
{
    public static class Engine
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<KeyValuePair<GameObject, float>> toDestroy = new List<KeyValuePair<GameObject, float>>();
        static FrameContext context;

        /// <summary>The active objects of the running scene, parents before their children.</summary>
        public static IEnumerable<GameObject> Scene => objects.Where(o => o.transform.parent == null).SelectMany(Tree).Where(o => o.activeInHierarchy);

        static IEnumerable<GameObject> Tree(GameObject o) => new[] { o }.Concat(o.transform.children.SelectMany(c => Tree(c.gameObject)));

        /// <summary>Starts from an empty scene, at time 0, with await continuations on this thread.</summary>
        public static void Reset()
        {
            objects.Clear();
            behaviours.Clear();
            coroutines.Clear();
            toDestroy.Clear();
            LeanTween.tweens.Clear();
            Time.time = 0;
            Time.frameCount = 0;
            Input.Reset();
            SynchronizationContext.SetSynchronizationContext(context = new FrameContext());
        }

        internal static void Added(Component component)
        {
            if (component.gameObject.asset || !(component is MonoBehaviour behaviour)) return;
            behaviour.started = false;
            behaviours.Add(behaviour);
            // Awake runs here as soon as the component is added, even on an inactive object; Unity
            // waits until the object first becomes active.
            Call(behaviour, "Awake");
        }

        /// <summary>Runs one frame of <paramref name="deltaTime"/> seconds.</summary>
        public static void Frame(float deltaTime)
        {
            Time.deltaTime = deltaTime;
            Time.time += deltaTime;
            Time.frameCount++;
            for (int i = 0; i < behaviours.Count; i++)
            {
                var behaviour = behaviours[i];
                if (behaviour.started || !behaviour.gameObject.activeInHierarchy) continue;
                behaviour.started = true;
                if (Call(behaviour, "Start") is IEnumerator routine) StartCoroutine(behaviour, routine);
            }
            foreach (var behaviour in behaviours.ToList())
                if (behaviour.started && behaviour.gameObject.activeInHierarchy)
                    Call(behaviour, "Update");
            context.Drain();
            Resume(false);
            LeanTween.Update(deltaTime);
            Resume(true);
            Input.EndFrame();
            foreach (var pair in toDestroy.Where(p => p.Value <= Time.time).ToList())
            {
                toDestroy.Remove(pair);
                DestroyNow(pair.Key);
            }
        }

        static object Call(MonoBehaviour behaviour, string method)
        {
            var info = behaviour.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            try { return info?.Invoke(behaviour, null); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); return null; }
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var coroutine = new Coroutine { owner = owner, routine = routine };
            coroutines.Add(coroutine);
            Step(coroutine);
            return coroutine;
        }

        internal static void StopCoroutines(MonoBehaviour owner) => coroutines.RemoveAll(c => c.owner == owner);

        static void Step(Coroutine coroutine)
        {
            try
            {
                if (coroutine.routine.MoveNext())
                {
                    coroutine.frame = Time.frameCount;
                    if (coroutine.routine.Current is WaitForSeconds wait) coroutine.resumeTime = Time.time + wait.seconds;
                    return;
                }
            }
            catch (Exception e) { Debug.LogException(e); }
            coroutines.Remove(coroutine);
        }

        /// <summary>Resumes the coroutines whose wait is over: null once a frame, WaitForSeconds
        /// after that much game time, an AsyncOperation when done; WaitForEndOfFrame at the end.</summary>
        static void Resume(bool endOfFrame)
        {
            foreach (var coroutine in coroutines.ToList())
            {
                // A coroutine whose object is inactive only pauses here and goes on once the
                // object is active again; Unity stops it when the object is deactivated.
                if (!coroutines.Contains(coroutine) || !coroutine.owner.gameObject.activeInHierarchy) continue;
                var wait = coroutine.routine.Current;
                bool ready = wait is WaitForEndOfFrame ? endOfFrame
                    : !endOfFrame && (wait is WaitForSeconds ? Time.time >= coroutine.resumeTime
                    : wait is AsyncOperation operation ? operation.isDone
                    : coroutine.frame < Time.frameCount);
                if (ready) Step(coroutine);
            }
        }

        internal static void Destroy(GameObject obj, float delay) => toDestroy.Add(new KeyValuePair<GameObject, float>(obj, Time.time + delay));

        static void DestroyNow(GameObject obj)
        {
            if (obj.destroyed) return;
            foreach (var child in obj.transform.children.ToList()) DestroyNow(child.gameObject);
            obj.destroyed = true;
            obj.transform.parent = null;
            objects.Remove(obj);
            LeanTween.cancel(obj);
            foreach (var behaviour in obj.components.OfType<MonoBehaviour>())
            {
                behaviours.Remove(behaviour);
                StopCoroutines(behaviour);
            }
        }

        /// <summary>Runs the continuations that awaits post, on the frame loop's thread, once a frame.</summary>
        sealed class FrameContext : SynchronizationContext
        {
            readonly ConcurrentQueue<KeyValuePair<SendOrPostCallback, object>> posted = new ConcurrentQueue<KeyValuePair<SendOrPostCallback, object>>();

            public override void Post(SendOrPostCallback callback, object state) => posted.Enqueue(new KeyValuePair<SendOrPostCallback, object>(callback, state));

            public void Drain()
            {
                while (posted.TryDequeue(out var item))
                {
                    try { item.Key(item.Value); }
                    catch (Exception e) { Debug.LogException(e); }
                }
            }
        }
    }

    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
        public static int frameCount { get; internal set; }
    }

    public static class Screen
    {
        public static int width { get; private set; }
        public static int height { get; private set; }

        public static void SetResolution(int width, int height, bool fullscreen)
        {
            // The fullscreen argument is ignored here.
            Screen.width = width;
            Screen.height = height;
        }
    }

    /// <summary>
    /// Only five keys, unlike Unity's full KeyCode list.
    /// </summary>
    public enum KeyCode { Space, LeftShift, RightShift, LeftControl, RightControl }

    /// <summary>The input state, set by the player (or a test) between frames.</summary>
    public static class Input
    {
        static HashSet<int> buttons = new HashSet<int>(), lastButtons = new HashSet<int>();
        static HashSet<KeyCode> keys = new HashSet<KeyCode>(), lastKeys = new HashSet<KeyCode>();
        static readonly Dictionary<string, float> axes = new Dictionary<string, float>();

        public static Vector3 mousePosition { get; set; }

        public static bool GetMouseButton(int button) => buttons.Contains(button);
        public static bool GetMouseButtonDown(int button) => buttons.Contains(button) && !lastButtons.Contains(button);
        public static bool GetKey(KeyCode key) => keys.Contains(key);
        public static bool GetKeyDown(KeyCode key) => keys.Contains(key) && !lastKeys.Contains(key);
        public static float GetAxis(string axisName) => axes.TryGetValue(axisName, out var value) ? value : 0;

        public static void SetMouseButton(int button, bool down) => Set(buttons, button, down);
        public static void SetKey(KeyCode key, bool down) => Set(keys, key, down);
        public static void SetAxis(string axisName, float value) => axes[axisName] = value;

        static void Set<T>(HashSet<T> set, T item, bool down)
        {
            if (down) set.Add(item);
            else set.Remove(item);
        }

        internal static void EndFrame()
        {
            lastButtons = new HashSet<int>(buttons);
            lastKeys = new HashSet<KeyCode>(keys);
        }

        internal static void Reset()
        {
            buttons.Clear();
            keys.Clear();
            axes.Clear();
            EndFrame();
            mousePosition = Vector3.zero;
        }
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogError(object message) => Console.WriteLine("Error: " + message);
        /// <summary>
        /// Prints only the type name and message, without the stack trace Unity logs.
        /// </summary>
        public static void LogException(Exception exception) => Console.WriteLine(exception.GetType().Name + ": " + exception.Message);
    }

    public static class Application
    {
        /// <summary>No browser here: prints the address.</summary>
        public static void OpenURL(string url) => Console.WriteLine("OpenURL " + url);
    }

    public static class Random
    {
        static readonly System.Random random = new System.Random();

        /// <summary>
        /// NextDouble stays below 1, so maxInclusive itself is never returned, while Unity's float
        /// Range can return it.
        /// </summary>
        public static float Range(float minInclusive, float maxInclusive) => minInclusive + (float)random.NextDouble() * (maxInclusive - minInclusive);
    }
}
