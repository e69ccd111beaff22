// Stand-in for DOTween's Tween, Sequence and TweenerCore (DG.Tweening). A tween plays as soon as
// it is made and is advanced by the player loop (see DOTween.cs). Start values are read when it starts,
// after its delay; OnStart, OnUpdate, OnComplete and OnKill run from the loop or from the control
// calls, never while the tween is being built. A tween put in a sequence is driven by it: its
// delay is dropped, endless loops become one, and it cannot be controlled on its own.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    /// <summary>DOTween's numbering, which serialized fields keep. Sine, Quad, Cubic, ..., Back come in In/Out/InOut threes from 2.</summary>
    public enum Ease
    {
        Linear = 1,
        OutSine = 3,
        InOutSine = 4,
        InQuad = 5,
        OutQuad = 6,
        InCubic = 8,
        OutCubic = 9,
        InOutCubic = 10,
        InBack = 26,
        OutBack = 27,
        INTERNAL_Custom = 37
    }

    public enum LoopType
    {
        Restart,
        Yoyo
    }

    public abstract class Tween
    {
        public float timeScale = 1f;

        internal object target;
        internal float duration;
        internal float delay;
        internal float delayLeft;
        internal float elapsed;
        internal float position;
        internal int loops = 1;
        internal LoopType loopType;
        internal Ease ease = Ease.OutQuad;
        internal AnimationCurve easeCurve;
        internal bool autoKill = true;
        internal bool independentUpdate;
        internal bool playing = true;
        internal bool backwards;
        internal bool started;
        internal bool complete;
        internal bool killed;
        internal Sequence parent;
        internal TweenCallback onStart;
        internal TweenCallback onUpdate;
        internal TweenCallback onComplete;
        internal TweenCallback onKill;

        internal float FullDuration => this.loops < 0 ? float.PositiveInfinity : this.duration * this.loops;

        private bool Controllable => !this.killed && this.parent == null;

        internal virtual bool TargetGone => this.target is UnityEngine.Object o && o == null;

        public void Play()
        {
            if (this.Controllable && (!this.complete || this.backwards))
            {
                this.playing = true;
            }
        }

        public void Pause()
        {
            if (this.Controllable)
            {
                this.playing = false;
            }
        }

        /// <summary>Plays towards the start; at the start it stops, paused and not complete.</summary>
        public void PlayBackwards()
        {
            if (this.Controllable)
            {
                this.backwards = true;
                this.playing = this.elapsed > 0f;
            }
        }

        /// <summary>Back to the start values and its delay, playing forwards.</summary>
        public void Restart()
        {
            if (!this.Controllable)
            {
                return;
            }
            this.backwards = false;
            this.playing = true;
            this.delayLeft = this.delay;
            this.elapsed = 0f;
            if (this.started)
            {
                this.Goto(0f);
            }
        }

        /// <summary>Jumps to the end and calls OnComplete; does nothing when endless or already complete.</summary>
        public void Complete()
        {
            if (this.Controllable && this.loops >= 0 && !this.complete)
            {
                this.backwards = false;
                this.delayLeft = 0f;
                this.Goto(this.FullDuration);
            }
        }

        public void Kill(bool complete = false)
        {
            if (!this.Controllable)
            {
                return;
            }
            if (complete)
            {
                this.Complete();
            }
            if (!this.killed)
            {
                this.Killed();
            }
        }

        public bool IsPlaying() => !this.killed && this.playing;

        public bool IsComplete() => !this.killed && this.complete;

        public float Duration(bool includeLoops = true) => includeLoops ? this.FullDuration : this.duration;

        public float Elapsed(bool includeLoops = true) => includeLoops ? this.elapsed : this.LocalTime(this.elapsed);

        public float ElapsedPercentage(bool includeLoops = true)
        {
            var whole = includeLoops ? this.FullDuration : this.duration;
            return whole > 0f ? this.Elapsed(includeLoops) / whole : this.complete ? 1f : 0f;
        }

        /// <summary>One frame of the loop for a tween that is not in a sequence.</summary>
        internal void Update(float deltaTime)
        {
            deltaTime *= this.timeScale;
            if (!this.backwards && this.delayLeft > 0f)
            {
                this.delayLeft -= deltaTime;
                if (this.delayLeft > 0f)
                {
                    return;
                }
                deltaTime = -this.delayLeft;
                this.delayLeft = 0f;
            }
            this.Goto(this.elapsed + (this.backwards ? -deltaTime : deltaTime));
        }

        /// <summary>Sets the tween at a time (loops included) and raises its callbacks.</summary>
        internal void Goto(float time)
        {
            this.elapsed = Mathf.Clamp(time, 0f, this.FullDuration);
            if (!this.started)
            {
                this.started = true;
                this.Startup();
                this.onStart?.Invoke();
            }
            this.Apply(this.LocalTime(this.elapsed));
            this.onUpdate?.Invoke();
            if (this.elapsed < this.FullDuration)
            {
                this.complete = false;
                this.playing &= !(this.backwards && this.elapsed <= 0f);
                return;
            }
            if (!this.complete)
            {
                this.complete = true;
                this.playing = false;
                this.onComplete?.Invoke();
                if (this.autoKill && this.complete && this.Controllable)
                {
                    this.Killed();
                }
            }
        }

        /// <summary>The time within the current loop, mirrored on the way back of a yoyo loop.</summary>
        private float LocalTime(float time)
        {
            if (this.duration <= 0f)
            {
                return 0f;
            }
            if (time >= this.FullDuration)
            {
                // The end, exactly: a yoyo with an even number of loops ends back at its start.
                return this.loopType == LoopType.Yoyo && this.loops % 2 == 0 ? 0f : this.duration;
            }
            var loop = (int)(time / this.duration);
            if (this.loops > 0 && loop >= this.loops)
            {
                loop = this.loops - 1;
            }
            var local = time - loop * this.duration;
            return this.loopType == LoopType.Yoyo && loop % 2 == 1 ? this.duration - local : local;
        }

        internal float Eased(float fraction)
        {
            if (this.ease == Ease.INTERNAL_Custom)
            {
                return this.easeCurve != null ? this.easeCurve.Evaluate(fraction) : fraction;
            }
            var code = (int)this.ease - 2;
            if (code < 0 || code >= 30)
            {
                return fraction;
            }
            var family = code / 3;
            Func<float, float> easeIn = x => family == 0 ? 1f - Mathf.Cos(x * Mathf.PI / 2f) : family == 8 ? x * x * (2.70158f * x - 1.70158f) : Mathf.Pow(x, family + 1);
            return (code % 3) switch
            {
                0 => easeIn(fraction),
                1 => 1f - easeIn(1f - fraction),
                _ => fraction < 0.5f ? easeIn(fraction * 2f) / 2f : 1f - easeIn(2f - fraction * 2f) / 2f
            };
        }

        internal virtual void Startup()
        {
        }

        /// <summary>Sets the targets for a time within one loop.</summary>
        internal abstract void Apply(float localTime);

        internal virtual void Killed()
        {
            this.killed = true;
            this.playing = false;
            DOTween.Remove(this);
            this.onKill?.Invoke();
        }
    }

    public sealed class Sequence : Tween
    {
        private readonly List<Tween> children = new List<Tween>();
        private float lastInsert;
        private float lastLocal;

        internal Sequence()
        {
            this.ease = Ease.Linear;
        }

        internal override bool TargetGone => base.TargetGone || this.children.Exists(child => child.TargetGone);

        public Sequence Append(Tween t) => this.Insert(this.duration, t);

        /// <summary>Starts with the tween or interval added last.</summary>
        public Sequence Join(Tween t) => this.Insert(this.lastInsert, t);

        public Sequence Insert(float atPosition, Tween t)
        {
            DOTween.Remove(t);
            t.parent = this;
            t.position = atPosition;
            t.delay = t.delayLeft = 0f;
            t.loops = t.loops < 0 ? 1 : t.loops;
            this.children.Add(t);
            this.lastInsert = atPosition;
            this.duration = Math.Max(this.duration, atPosition + t.FullDuration);
            return this;
        }

        public Sequence AppendInterval(float interval)
        {
            this.lastInsert = this.duration;
            this.duration += interval;
            return this;
        }

        /// <summary>
        /// Moves every child that has started, or whose start is reached, to its own time; going
        /// back, the children are visited last first so earlier ones end on their values.
        /// </summary>
        internal override void Apply(float localTime)
        {
            if (this.duration > 0f && localTime < this.duration)
            {
                localTime = this.Eased(localTime / this.duration) * this.duration;
            }
            var forward = localTime >= this.lastLocal;
            this.lastLocal = localTime;
            for (var n = 0; n < this.children.Count; n++)
            {
                var child = this.children[forward ? n : this.children.Count - 1 - n];
                // At the sequence's end every child is at its own end, whatever the rounding.
                var time = localTime >= this.duration ? child.FullDuration : Mathf.Clamp(localTime - child.position, 0f, child.FullDuration);
                if ((child.started || localTime >= child.position) && !(child.started && time == child.elapsed))
                {
                    child.Goto(time);
                }
            }
        }

        internal override void Killed()
        {
            base.Killed();
            foreach (var child in this.children)
            {
                child.Killed();
            }
        }
    }
}

namespace DG.Tweening.Core
{
    public delegate T DOGetter<out T>();

    public delegate void DOSetter<in T>(T pNewValue);

    /// <summary>Tweens one value from the getter's value at start (or the From value) to the end value.</summary>
    public sealed class TweenerCore<T> : Tween
    {
        internal DOGetter<T> getter;
        internal DOSetter<T> setter;
        internal Func<T, T, float, T> lerp;
        internal T startValue;
        internal T endValue;
        private bool hasFrom;

        /// <summary>Starts from fromValue instead, set on the target at once.</summary>
        public TweenerCore<T> From(T fromValue)
        {
            this.startValue = fromValue;
            this.hasFrom = true;
            this.setter(fromValue);
            return this;
        }

        internal override void Startup()
        {
            if (!this.hasFrom)
            {
                this.startValue = this.getter();
            }
        }

        /// <summary>At its end the target gets the end value itself, as DOTween leaves it.</summary>
        internal override void Apply(float localTime) =>
            this.setter(localTime >= this.duration ? this.endValue : this.lerp(this.startValue, this.endValue, this.Eased(localTime / this.duration)));
    }
}
