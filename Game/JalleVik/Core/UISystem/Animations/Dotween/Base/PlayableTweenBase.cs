/*
 * Runs a UI animation built with DOTween. Each subclass builds a fresh Tween or Sequence in
 * CreateTween or CreateSequence. On each call, Play discards the previous build (completing it
 * first unless autoKill is set), builds anew, applies the shared inspector settings and starts the
 * result. The last build is kept in tweenCurrent and sequenceCurrent, which the playback and query
 * methods read and KillSafe clears. Start plays automatically when autoPlay is set, OnDisable
 * pauses, and OnDestroy kills.
 */
using DG.Tweening;
using UnityEngine;

namespace JalleVik.Core.UISystem.Animations.Dotween.Base
{
    [AddComponentMenu("PribeNo/Core/UISystem/Animations/PlayableTweenBase")]
    public abstract class PlayableTweenBase : MonoBehaviour, IPlayableTween
    {
        /// <summary>
        /// Only compared with ONE_SHOT, in ApplyLoopSettings; any other value lets loops and
        /// loopType apply.
        /// </summary>
        [SerializeField]
        protected PlayBehaviour playBehaviour;
        /// <summary>
        /// Chooses what Stop does; a value that Stop's switch does not list makes Stop do nothing.
        /// </summary>
        [SerializeField]
        protected ActionOnStop actionOnStop = ActionOnStop.COMPLETED;
        /// <summary>
        /// Length in seconds of a single tween; the sequence subclasses split it into steps by
        /// fractions, so their total length can differ from it.
        /// </summary>
        [SerializeField]
        protected float duration = 1f;
        /// <summary>
        /// Passed to SetAutoKill, and also decides in Play whether the previous tweens are
        /// completed before they are killed.
        /// </summary>
        [SerializeField]
        protected bool autoKill = false;
        /// <summary>
        /// Read only in Start, so changing it after Start has run does not start anything.
        /// </summary>
        [SerializeField]
        protected bool autoPlay = false;
        /// <summary>
        /// Passed to SetUpdate as the independent-update flag, so true keeps the animation moving
        /// while Time.timeScale is 0.
        /// </summary>
        [SerializeField]
        protected bool ignoreTimeScale = false;
        [SerializeField]
        protected Ease easeType = Ease.Linear;
        [SerializeField]
        protected float delay = 0f;
        /// <summary>
        /// Used only when easeType is Ease.INTERNAL_Custom.
        /// </summary>
        [SerializeField]
        protected AnimationCurve easeCurve;
        /// <summary>
        /// -1 means endless loops, used only when playBehaviour is not ONE_SHOT.
        /// </summary>
        [SerializeField]
        protected int loops = -1;
        [SerializeField]
        protected LoopType loopType = LoopType.Restart;

        /// <summary>
        /// Null before the first Play and after KillSafe; the null checks and ?. calls below rely
        /// on this.
        /// </summary>
        protected Tween tweenCurrent;
        protected Sequence sequenceCurrent;

        /// <summary>
        /// Play calls both factories on every Play, just after killing the previous results, so
        /// each call must build new objects; a subclass returns null from the one it does not use.
        /// </summary>
        public abstract Tween CreateTween();
        public abstract Sequence CreateSequence();

        public PlayBehaviour PlayBehaviourSetting => playBehaviour;
        public ActionOnStop ActionOnStopSetting => actionOnStop;

        /// <summary>
        /// Empty so that subclasses can override it and call base; the popup subclasses cache the
        /// target's rest pose here, before any animation moves it.
        /// </summary>
        protected virtual void Awake()
        {
        }

        /// <summary>
        /// Start runs after Awake, so subclasses have cached their rest pose before an autoplay
        /// builds its tweens.
        /// </summary>
        protected virtual void Start()
        {
            if (autoPlay)
            {
                Play();
            }
        }

        public void DisableAutoPlay()
        {
            autoPlay = false;
        }

        public void EnableAutoPlay()
        {
            autoPlay = true;
        }

        public void Play()
        {
            // With autoKill off the old tweens are completed, which snaps the targets to their end
            // values before the new build reads or sets them, and then killed, since completing
            // stops neither an endless loop nor DOTween keeping the tween.
            if (autoKill)
            {
                KillSafe();
            }
            else
            {
                Complete();
                KillSafe();
            }

            // Subclasses that preset their target inside CreateSequence do so here, after the old
            // tweens were stopped and before anything new starts.
            tweenCurrent = CreateTween();
            sequenceCurrent = CreateSequence();

            bool hasSequence = sequenceCurrent != null;
            bool hasTween = tweenCurrent != null;

            if (hasTween)
            {
                ApplyBasicSettings(tweenCurrent);
            }

            if (hasSequence)
            {
                ApplyBasicSettings(sequenceCurrent);
            }

            // When both objects exist, the loops go to the sequence alone, and only the sequence
            // gets an explicit Play call. When neither exists, ApplyLoopSettings receives null and
            // returns.
            ApplyLoopSettings(hasSequence ? sequenceCurrent : tweenCurrent);

            if (hasSequence)
            {
                sequenceCurrent.Play();
            }
            else if (hasTween)
            {
                tweenCurrent.Play();
            }
        }

        public void PlayReverse()
        {
            tweenCurrent?.PlayBackwards();
            sequenceCurrent?.PlayBackwards();
        }

        /// <summary>
        /// Replays the existing objects without calling the factories, so presets that a subclass
        /// applies inside CreateSequence are not run again.
        /// </summary>
        public void Restart()
        {
            tweenCurrent?.Restart();
            sequenceCurrent?.Restart();
        }

        public void Pause()
        {
            tweenCurrent?.Pause();
            sequenceCurrent?.Pause();
        }

        public void Complete()
        {
            tweenCurrent?.Complete();
            sequenceCurrent?.Complete();
        }

        public void Stop()
        {
            switch (actionOnStop)
            {
                case ActionOnStop.KILL:
                    KillSafe();
                    break;

                case ActionOnStop.COMPLETED:
                    Complete();
                    break;

                case ActionOnStop.PAUSE:
                    Pause();
                    break;
            }
        }

        /// <summary>
        /// Runs after CreateTween and CreateSequence. Its settings therefore replace any autoKill,
        /// delay, update mode or ease that a subclass set on the returned object itself. Eases set
        /// on steps inside a sequence are kept, and the sequence ease is laid across the sequence's
        /// whole timeline.
        /// </summary>
        protected virtual void ApplyBasicSettings(Tween tween)
        {
            tween.SetAutoKill(autoKill);
            tween.SetDelay(delay);
            tween.SetUpdate(ignoreTimeScale);

            if (easeType == Ease.INTERNAL_Custom)
            {
                tween.SetEase(easeCurve);
            }
            else
            {
                tween.SetEase(easeType);
            }
        }

        protected virtual void ApplyLoopSettings(Tween tween)
        {
            // ONE_SHOT keeps the tween to a single run, whatever loops holds.
            if (playBehaviour == PlayBehaviour.ONE_SHOT || tween == null)
            {
                return;
            }

            // With the default loops of -1, the tween or the whole sequence repeats endlessly.
            tween.SetLoops(loops, loopType);
        }

        /// <summary>
        /// The tween is checked first and the sequence only when there is no tween; this file's
        /// other queries follow the same order.
        /// </summary>
        public bool IsPlaying()
        {
            if (tweenCurrent != null)
            {
                return tweenCurrent.IsPlaying();
            }

            if (sequenceCurrent != null)
            {
                return sequenceCurrent.IsPlaying();
            }

            return false;
        }

        public float GetDuration()
        {
            if (tweenCurrent != null)
            {
                return tweenCurrent.Duration();
            }

            if (sequenceCurrent != null)
            {
                return sequenceCurrent.Duration();
            }

            // 0 when nothing is built, or after KillSafe has cleared both references.
            return 0f;
        }

        public float GetElapsed()
        {
            if (tweenCurrent != null)
            {
                return tweenCurrent.Elapsed();
            }

            if (sequenceCurrent != null)
            {
                return sequenceCurrent.Elapsed();
            }

            return 0f;
        }

        public float GetProgress()
        {
            if (tweenCurrent != null)
            {
                return tweenCurrent.ElapsedPercentage();
            }

            if (sequenceCurrent != null)
            {
                return sequenceCurrent.ElapsedPercentage();
            }

            return 0f;
        }

        public bool IsComplete()
        {
            if (tweenCurrent != null)
            {
                return tweenCurrent.IsComplete();
            }

            if (sequenceCurrent != null)
            {
                return sequenceCurrent.IsComplete();
            }

            return false;
        }

        /// <summary>
        /// Affects only the objects now built; Play builds new ones with DOTween's default time
        /// scale of 1, so call this again after each Play.
        /// </summary>
        public void SetTimeScale(float timeScale)
        {
            if (tweenCurrent != null)
            {
                tweenCurrent.timeScale = timeScale;
            }

            if (sequenceCurrent != null)
            {
                sequenceCurrent.timeScale = timeScale;
            }
        }

        /// <summary>
        /// Disabling only pauses, so a later Play or Restart can go on; destroying kills the tweens,
        /// so none stays in DOTween holding destroyed targets.
        /// </summary>
        protected virtual void OnDestroy()
        {
            KillSafe();
        }

        protected virtual void OnDisable()
        {
            Pause();
        }

        /// <summary>
        /// Clears the references after killing, so the guards above treat the component as idle and
        /// a second call does nothing.
        /// </summary>
        protected virtual void KillSafe()
        {
            tweenCurrent?.Kill();
            sequenceCurrent?.Kill();
            tweenCurrent = null;
            sequenceCurrent = null;
        }
    }
}
