// Part of the Unity stand-in, with no Unity counterpart: the player loop that the Player program
// (and the tests) tick with a fixed delta. It owns the order of a frame: time, Start, Update,
// coroutines, awaited continuations, LateUpdate, tweens, end of frame, then destroys. Reset puts
// the whole stand-in back to its start for tests.
using System;
using System.Collections.Generic;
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

        /// <summary>After the tweens, before the destroys: WaitForEndOfFrame and LoadScene finish here.</summary>
        public static event Action OnEndOfFrame;

        /// <summary>Raised by Reset once every object is gone, so other parts of the stand-in can clear their state (tweens, say).</summary>
        public static event Action OnReset;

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

        public static bool IsDontDestroyOnLoad(UnityEngine.Object target) => World.IsDontDestroyOnLoad(target) || dontDestroyOnLoad.Contains(target);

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
        public static object InvokeMessage(object target, string methodName) => Messages.Send(target, methodName);

        /// <summary>
        /// Back to a clean world for tests: every object of every scene is destroyed now (with
        /// OnDisable/OnDestroy), pending continuations, pollers, destroys, coroutines and scene
        /// loads are dropped, Time starts again from zero, and the single loaded, active
        /// "InitGameScene" is restored. Loaded Resources assets are kept.
        /// </summary>
        public static void Reset()
        {
            World.DestroyEverything();
            lock (posted)
            {
                posted.Clear();
            }
            lock (pollers)
            {
                pollers.Clear();
            }
            pendingDestroys.Clear();
            dontDestroyOnLoad.Clear();
            Time.timeScale = 1f;
            Time.deltaTime = 0f;
            Time.unscaledDeltaTime = 0f;
            Time.time = 0f;
            Time.unscaledTime = 0f;
            Time.frameCount = 0;
            try
            {
                OnReset?.Invoke();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
            World.RestoreInitialScenes();
            lock (posted)
            {
                posted.Clear();
            }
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
            OnEndOfFrame?.Invoke();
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
                WaitForBackgroundWork();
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
            Thread.Sleep(1);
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
    }
}
