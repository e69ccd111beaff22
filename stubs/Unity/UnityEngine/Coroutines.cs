// Stand-in for Unity's coroutine types: Coroutine, YieldInstruction, WaitForSeconds,
// WaitForSecondsRealtime, WaitForEndOfFrame, WaitForFixedUpdate, CustomYieldInstruction,
// WaitUntil and WaitWhile. StandIn.World steps the coroutines from the player loop.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction
    {
    }

    /// <summary>A running coroutine, as StartCoroutine returns it; yield it to wait for its end.</summary>
    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        internal readonly IEnumerator root;
        internal readonly string methodName;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal bool finished;

        /// <summary>What the coroutine waits for: see StandIn.World.</summary>
        internal int waitKind;
        internal int waitFrame;
        internal float waitUntilTime;
        internal object waitOn;

        internal Coroutine(MonoBehaviour owner, IEnumerator root, string methodName)
        {
            this.owner = owner;
            this.root = root;
            this.methodName = methodName;
            this.stack.Push(root);
        }

        internal void Stop()
        {
            this.finished = true;
            this.stack.Clear();
            this.waitOn = null;
        }
    }

    /// <summary>Resumes the coroutine once the given seconds of scaled game time have passed.</summary>
    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    /// <summary>Resumes the coroutine at the end of the frame, after LateUpdate and the tweens.</summary>
    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    /// <summary>There is no physics step here: waits one frame.</summary>
    public sealed class WaitForFixedUpdate : YieldInstruction
    {
    }

    /// <summary>A yield instruction that waits while keepWaiting is true, checked once a frame.</summary>
    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }

        public object Current => null;

        public bool MoveNext() => this.keepWaiting;

        public virtual void Reset() { }
    }

    /// <summary>Waits the given seconds of unscaled time, counted from its first check.</summary>
    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        private float end = -1f;

        public float waitTime { get; set; }

        public WaitForSecondsRealtime(float time)
        {
            this.waitTime = time;
        }

        public override bool keepWaiting
        {
            get
            {
                if (this.end < 0f)
                {
                    this.end = Time.realtimeSinceStartup + this.waitTime;
                }
                if (Time.realtimeSinceStartup < this.end - 1E-05f)
                {
                    return true;
                }
                this.end = -1f;
                return false;
            }
        }

        public override void Reset() => this.end = -1f;
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        private readonly Func<bool> predicate;

        public WaitUntil(Func<bool> predicate)
        {
            this.predicate = predicate;
        }

        public override bool keepWaiting => !this.predicate();
    }

    public sealed class WaitWhile : CustomYieldInstruction
    {
        private readonly Func<bool> predicate;

        public WaitWhile(Func<bool> predicate)
        {
            this.predicate = predicate;
        }

        public override bool keepWaiting => this.predicate();
    }
}
