// Stand-in for Unity's player loop, clock and coroutines. Host is not Unity's API: it is the
// host-side part a program or a test calls to build prefabs and to run frames on a clock it
// advances.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;

namespace UnityEngine
{
    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
        public static int frameCount { get; internal set; }
    }

    public class YieldInstruction
    {
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal bool done;
        internal object waitingOn;
        internal int yieldFrame;
        internal float resumeAt;
    }

    public static class Host
    {
        static readonly List<GameObject> roots = new List<GameObject>();
        static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        static readonly ConcurrentQueue<Action> posted = new ConcurrentQueue<Action>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<Object> destroyQueue = new List<Object>();
        static int pending;

        /// <summary>Raised once a frame after the coroutines: tweens and video players advance here.</summary>
        public static event Action Tick;

        /// <summary>Every exception a callback threw into the frame loop, which logged it and went on.</summary>
        public static readonly List<Exception> Errors = new List<Exception>();

        /// <summary>
        /// Queues an action to run on the frame loop; safe from any thread. Stand-ins hand back what
        /// finished elsewhere (web requests, the call network) through it.
        /// </summary>
        public static void Post(Action action) => posted.Enqueue(action);

        /// <summary>Counts work running off the frame loop (a web request in flight), for RunUntilIdle.</summary>
        public static void BeginWork() => Interlocked.Increment(ref pending);
        public static void EndWork() => Interlocked.Decrement(ref pending);

        /// <summary>A GameObject outside the scene: no lifecycle calls, FindObjectOfType does not see it.</summary>
        public static GameObject Prefab(string name, params Type[] components)
        {
            var go = new GameObject(name, true);
            go.AddTransform(components);
            foreach (Type t in components.Where(t => !typeof(Transform).IsAssignableFrom(t))) go.AddComponent(t);
            return go;
        }

        /// <summary>
        /// A child with all its components in place before any of them gets Awake (when the parent
        /// is active in the scene), as a loaded scene would have it.
        /// </summary>
        public static GameObject Child(GameObject parent, string name, params Type[] components)
        {
            var go = new GameObject(name, false);
            go.AddTransform(components);
            go.transform.Attach(parent.transform);
            foreach (Type t in components.Where(t => !typeof(Transform).IsAssignableFrom(t)))
            {
                var c = (Component)Activator.CreateInstance(t, true);
                c.go = go;
                go.components.Add(c);
            }
            if (go.InScene && go.activeInHierarchy) go.Wake();
            return go;
        }

        /// <summary>
        /// One frame: the clock moves on, then Starts (also of what they make), Updates, coroutines, Tick (tweens), the posted
        /// callbacks (finished web requests), end-of-frame coroutines and last the destroys.
        /// </summary>
        public static void Frame(float deltaTime = 0.02f)
        {
            Time.deltaTime = deltaTime;
            Time.time += deltaTime;
            Time.frameCount++;
            RunStarts();
            foreach (MonoBehaviour b in behaviours.ToArray())
            {
                if (!b.destroyed && b.enabledState && b.started) Call(b, "Update");
            }
            ResumeCoroutines(false);
            Guard(() => Tick?.Invoke());
            for (int n = posted.Count; n > 0 && posted.TryDequeue(out Action action); n--) Guard(action);
            ResumeCoroutines(true);
            foreach (Object o in destroyQueue.ToArray()) DestroyNow(o);
            destroyQueue.Clear();
        }

        /// <summary>Objects made by a Start get theirs in the same pass, before any Update.</summary>
        static void RunStarts()
        {
            MonoBehaviour[] waiting;
            while ((waiting = behaviours.Where(b => !b.destroyed && b.enabledState && !b.started).ToArray()).Length > 0)
            {
                foreach (MonoBehaviour b in waiting)
                {
                    if (b.destroyed || !b.enabledState || b.started) continue;
                    b.started = true;
                    if (Call(b, "Start") is IEnumerator routine) b.StartCoroutine(routine);
                }
            }
        }

        /// <summary>Runs frames until done() holds; false when the real-time timeout passed first.</summary>
        public static bool RunUntil(Func<bool> done, float timeoutSeconds = 10f, float deltaTime = 0.02f)
        {
            DateTime end = DateTime.UtcNow.AddSeconds(timeoutSeconds);
            while (!done())
            {
                if (DateTime.UtcNow > end) return false;
                Frame(deltaTime);
                if (posted.IsEmpty) Thread.Sleep(2);
            }
            return true;
        }

        /// <summary>Runs frames until no work is in flight and nothing is left to hand back.</summary>
        public static bool RunUntilIdle(float timeoutSeconds = 10f, float deltaTime = 0f)
        {
            Frame(deltaTime);
            return RunUntil(() => pending == 0 && posted.IsEmpty, timeoutSeconds, deltaTime);
        }

        /// <summary>Destroys every scene object at once (also those an OnDestroy makes) and clears the loop's queues, for a fresh start.</summary>
        public static void Reset()
        {
            while (roots.Any(go => !go.destroyed)) foreach (GameObject go in roots.ToArray()) DestroyNow(go);
            roots.Clear();
            behaviours.Clear();
            coroutines.Clear();
            destroyQueue.Clear();
            posted.Clear();
            Tick = null;
            Errors.Clear();
        }

        internal static void Register(GameObject go)
        {
            if (!roots.Contains(go)) roots.Add(go);
        }

        internal static IEnumerable<GameObject> SceneObjects() =>
            roots.Where(go => go.transform.parent == null && !go.isPrefab && !go.destroyed).ToArray().SelectMany(go => go.Subtree());

        internal static void Wake(Component c)
        {
            if (!c.awoken)
            {
                c.awoken = true;
                if (c is MonoBehaviour b) behaviours.Add(b);
                Call(c, "Awake");
            }
            if (!c.destroyed && !c.enabledState && c.IsEnabled && c.go.activeInHierarchy)
            {
                c.enabledState = true;
                Call(c, "OnEnable");
            }
        }

        internal static void Sleep(Component c)
        {
            if (c.enabledState)
            {
                c.enabledState = false;
                Call(c, "OnDisable");
            }
            if (!c.go.activeInHierarchy) StopCoroutines(c);
        }

        static void StopCoroutines(Component c)
        {
            foreach (Coroutine routine in coroutines.Where(r => r.owner == (object)c)) routine.done = true;
        }

        static void DestroyNow(Object o)
        {
            if (o.destroyed) return;
            if (o is GameObject go)
            {
                foreach (GameObject g in go.Subtree().ToArray())
                {
                    foreach (Component c in g.components.ToArray()) DestroyComponent(c);
                    g.destroyed = true;
                }
                go.transform._parent?.children.Remove(go.transform);
                roots.Remove(go);
            }
            else if (o is Component c)
            {
                DestroyComponent(c);
                c.go.components.Remove(c);
            }
            else
            {
                o.destroyed = true;
            }
        }

        static void DestroyComponent(Component c)
        {
            Sleep(c);
            StopCoroutines(c);
            if (c.awoken) Call(c, "OnDestroy");
            c.destroyed = true;
            if (c is MonoBehaviour b) behaviours.Remove(b);
        }

        static void ResumeCoroutines(bool endOfFrame)
        {
            foreach (Coroutine c in coroutines.ToArray())
            {
                if (c.done || c.owner.destroyed) continue;
                bool ready = c.waitingOn switch
                {
                    WaitForEndOfFrame _ => endOfFrame,
                    WaitForSeconds _ => !endOfFrame && Time.time >= c.resumeAt && Time.frameCount > c.yieldFrame,
                    Coroutine other => !endOfFrame && other.done,
                    _ => !endOfFrame && Time.frameCount > c.yieldFrame
                };
                if (ready) Step(c);
            }
            coroutines.RemoveAll(c => c.done || c.owner.destroyed);
        }

        /// <summary>Moves a coroutine on to its next yield; a nested enumerator runs in its place.</summary>
        internal static void Step(Coroutine c)
        {
            while (c.stack.Count > 0)
            {
                IEnumerator top = c.stack.Peek();
                bool more = false;
                Guard(() => more = top.MoveNext());
                if (!more)
                {
                    c.stack.Pop();
                    continue;
                }
                if (top.Current is IEnumerator nested)
                {
                    c.stack.Push(nested);
                    continue;
                }
                c.waitingOn = top.Current;
                c.yieldFrame = Time.frameCount;
                if (top.Current is WaitForSeconds wait) c.resumeAt = Time.time + wait.seconds;
                return;
            }
            c.done = true;
        }

        internal static object Call(Component c, string method)
        {
            Type type = c.GetType();
            if (!methods.TryGetValue((type, method), out MethodInfo m))
            {
                for (Type t = type; m == null && t != typeof(Component); t = t.BaseType)
                {
                    m = t.GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                }
                methods[(type, method)] = m;
            }
            object result = null;
            if (m != null) Guard(() => result = m.Invoke(c, null));
            return result;
        }

        static void Guard(Action action)
        {
            try
            {
                action();
            }
            catch (Exception e)
            {
                Exception inner = e is TargetInvocationException t && t.InnerException != null ? t.InnerException : e;
                Errors.Add(inner);
                Debug.LogException(inner);
            }
        }
    }
}
