// Part of the Unity stand-in, with no Unity counterpart: the player loop that the Player program
// (and the tests) tick with a fixed delta. It owns the order of a frame: time, Start, Update,
// coroutines, awaited continuations, LateUpdate, tweens, then end-of-frame destroys.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading;
using UnityEngine;

namespace StandIn
{
    public static class EngineLoop
    {
        private static readonly Queue<Action> posted = new Queue<Action>();
        private static readonly List<Func<bool>> pollers = new List<Func<bool>>();
        private static readonly List<(UnityEngine.Object target, float time)> pendingDestroys = new List<(UnityEngine.Object, float)>();
        private static readonly HashSet<UnityEngine.Object> dontDestroyOnLoad = new HashSet<UnityEngine.Object>();
        private static int loopThreadId = -1;

        /// <summary>The fixed delta that Tick uses when none is given.</summary>
        public const float DefaultDeltaTime = 1f / 30f;

        /// <summary>Phases that other parts of the stand-in hook into, run in this order each frame.</summary>
        public static event Action OnUpdate;
        public static event Action OnCoroutines;
        public static event Action OnLateUpdate;
        public static event Action OnTweens;

        /// <summary>Finds live objects of a type; the scene model of the stand-in provides it.</summary>
        public static Func<Type, IEnumerable<UnityEngine.Object>> ObjectFinder { get; set; } = _ => Array.Empty<UnityEngine.Object>();

        /// <summary>Queues an action for the loop's thread; awaited continuations come through here.</summary>
        public static void Post(Action action)
        {
            lock (posted)
            {
                posted.Enqueue(action);
            }
        }

        /// <summary>Calls done once a frame until it returns true.</summary>
        public static void AddPoller(Func<bool> done)
        {
            lock (pollers)
            {
                pollers.Add(done);
            }
        }

        public static bool IsDontDestroyOnLoad(UnityEngine.Object target) => dontDestroyOnLoad.Contains(target);

        internal static void MarkDontDestroyOnLoad(UnityEngine.Object target)
        {
            if (!ReferenceEquals(target, null))
            {
                dontDestroyOnLoad.Add(target);
            }
        }

        internal static void ScheduleDestroy(UnityEngine.Object target, float delay)
        {
            pendingDestroys.Add((target, Time.time + delay));
        }

        internal static IEnumerable<UnityEngine.Object> FindObjects(Type type) => ObjectFinder(type);

        /// <summary>Calls a parameterless method by name, public or not, if the object's class declares one.</summary>
        public static object InvokeMessage(object target, string methodName)
        {
            for (var type = target.GetType(); type != null && type != typeof(UnityEngine.Object); type = type.BaseType)
            {
                var method = type.GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                if (method != null)
                {
                    try
                    {
                        return method.Invoke(target, null);
                    }
                    catch (TargetInvocationException e)
                    {
                        Debug.LogException(e.InnerException ?? e);
                        return null;
                    }
                }
            }
            return null;
        }

        private sealed class LoopContext : SynchronizationContext
        {
            public override void Post(SendOrPostCallback d, object state) => EngineLoop.Post(() => d(state));

            public override SynchronizationContext CreateCopy() => this;
        }

        private static readonly LoopContext context = new LoopContext();

        /// <summary>Makes the calling thread the loop's thread: awaits made on it come back through the loop.</summary>
        public static void Install()
        {
            loopThreadId = Environment.CurrentManagedThreadId;
            SynchronizationContext.SetSynchronizationContext(context);
        }

        /// <summary>Runs one frame of deltaTime seconds.</summary>
        public static void Tick(float deltaTime = DefaultDeltaTime)
        {
            Install();
            Time.frameCount++;
            Time.unscaledDeltaTime = deltaTime;
            Time.unscaledTime += deltaTime;
            Time.deltaTime = deltaTime * Time.timeScale;
            Time.time += Time.deltaTime;

            RunPosted();
            OnUpdate?.Invoke();
            RunPollers();
            OnCoroutines?.Invoke();
            RunPosted();
            OnLateUpdate?.Invoke();
            OnTweens?.Invoke();
            RunPosted();
            RunDestroys();
        }

        /// <summary>Ticks until done returns true or maxSeconds of game time pass; returns done's last answer.</summary>
        public static bool RunUntil(Func<bool> done, float maxSeconds = 30f, float deltaTime = DefaultDeltaTime)
        {
            var end = Time.unscaledTime + maxSeconds;
            while (!done())
            {
                if (Time.unscaledTime >= end)
                {
                    return false;
                }
                Tick(deltaTime);
                WaitForBackgroundWork();
            }
            return true;
        }

        /// <summary>Ticks for the given seconds of game time.</summary>
        public static void RunFor(float seconds, float deltaTime = DefaultDeltaTime)
        {
            var end = Time.unscaledTime + seconds - deltaTime / 2f;
            while (Time.unscaledTime < end)
            {
                Tick(deltaTime);
            }
        }

        private static void WaitForBackgroundWork()
        {
            // File reads complete on the thread pool; give them a moment to post back.
            lock (posted)
            {
                if (posted.Count > 0)
                {
                    return;
                }
            }
            Thread.Sleep(0);
        }

        private static void RunPosted()
        {
            while (true)
            {
                Action next;
                lock (posted)
                {
                    if (posted.Count == 0)
                    {
                        return;
                    }
                    next = posted.Dequeue();
                }
                try
                {
                    next();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }

        private static void RunPollers()
        {
            List<Func<bool>> current;
            lock (pollers)
            {
                current = new List<Func<bool>>(pollers);
            }
            foreach (var poller in current)
            {
                bool done;
                try
                {
                    done = poller();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    done = true;
                }
                if (done)
                {
                    lock (pollers)
                    {
                        pollers.Remove(poller);
                    }
                }
            }
        }

        private static void RunDestroys()
        {
            var due = pendingDestroys.FindAll(d => d.time <= Time.time);
            pendingDestroys.RemoveAll(d => d.time <= Time.time);
            foreach (var (target, _) in due)
            {
                if (target != null)
                {
                    target.DestroyNow();
                }
                dontDestroyOnLoad.Remove(target);
            }
        }

        /// <summary>True when called on the thread that ticks the loop (or before the first tick).</summary>
        public static bool IsLoopThread => loopThreadId < 0 || loopThreadId == Environment.CurrentManagedThreadId;
    }
}
