// Stand-in for DOTween's entry points (DG.Tweening): DOTween, DOVirtual, the settings extensions
// and the shortcuts the game calls. Tweens that are not in a sequence advance in the player
// loop's tween step (StandIn.EngineLoop.OnTweens) by Time.deltaTime, or Time.unscaledDeltaTime
// after SetUpdate(true). A tween whose target has been destroyed is killed there; the loop's
// Reset kills every tween without callbacks. A shortcut's target is the component it was called on.
using System;
using System.Collections.Generic;
using DG.Tweening.Core;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    /// <summary>
    /// Holds one list of the running tweens that are not in a sequence. The static constructor
    /// hooks that list to the player loop, so nothing is advanced until DOTween is first touched.
    /// Each frame, Update walks a copy of the list, so tweens added or killed by callbacks do not
    /// disturb the walk. The shortcuts and settings extensions build their tweens through To and
    /// return them for chaining.
    /// </summary>
    public static class DOTween
    {
        private static readonly List<Tween> tweens = new List<Tween>();

        static DOTween()
        {
            StandIn.EngineLoop.OnTweens += Update;
            StandIn.EngineLoop.OnReset += () =>
            {
                tweens.ForEach(tween => tween.killed = true);
                tweens.Clear();
            };
        }

        public static Sequence Sequence() => Add(new Sequence());

        public static TweenerCore<float> To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration) =>
            To(getter, setter, endValue, duration, Mathf.LerpUnclamped);

        /// <summary>Kills the tweens (not in a sequence) whose target is targetOrId; returns how many.</summary>
        public static int Kill(object targetOrId, bool complete = false)
        {
            // Only the target, set by SetTarget or a shortcut, is compared here; real DOTween.Kill
            // also kills tweens whose id matches targetOrId.
            var matches = tweens.FindAll(tween => targetOrId != null && Equals(tween.target, targetOrId));
            matches.ForEach(tween => tween.Kill(complete));
            return matches.Count;
        }

        internal static TweenerCore<T> To<T>(DOGetter<T> getter, DOSetter<T> setter, T endValue, float duration, Func<T, T, float, T> lerp) =>
            Add(new TweenerCore<T> { getter = getter, setter = setter, endValue = endValue, duration = duration, lerp = lerp });

        internal static void Remove(Tween tween) => tweens.Remove(tween);

        private static T Add<T>(T tween) where T : Tween
        {
            tweens.Add(tween);
            return tween;
        }

        private static void Update()
        {
            foreach (var tween in tweens.ToArray())
            {
                if (tween.killed || !tween.playing)
                {
                    continue;
                }
                if (tween.TargetGone)
                {
                    tween.Kill();
                    continue;
                }
                tween.Update(tween.independentUpdate ? Time.unscaledDeltaTime : Time.deltaTime);
            }
        }
    }

    public static class DOVirtual
    {
        public static Tween DelayedCall(float delay, TweenCallback callback, bool ignoreTimeScale = true) =>
            DOTween.Sequence().AppendInterval(delay).OnComplete(callback).SetUpdate(ignoreTimeScale);
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            t.ease = ease;
            return t;
        }

        public static T SetEase<T>(this T t, AnimationCurve animCurve) where T : Tween
        {
            t.ease = Ease.INTERNAL_Custom;
            t.easeCurve = animCurve;
            return t;
        }

        /// <summary>-1 loops for ever; 0 is one play.</summary>
        public static T SetLoops<T>(this T t, int loops, LoopType loopType = LoopType.Restart) where T : Tween
        {
            t.loops = loops == 0 ? 1 : loops;
            t.loopType = loopType;
            return t;
        }

        public static T SetDelay<T>(this T t, float delay) where T : Tween
        {
            t.delay = t.delayLeft = delay;
            return t;
        }

        public static T SetUpdate<T>(this T t, bool isIndependentUpdate) where T : Tween
        {
            t.independentUpdate = isIndependentUpdate;
            return t;
        }

        public static T SetAutoKill<T>(this T t, bool autoKillOnCompletion = true) where T : Tween
        {
            t.autoKill = autoKillOnCompletion;
            return t;
        }

        public static T SetTarget<T>(this T t, object target) where T : Tween
        {
            t.target = target;
            return t;
        }

        public static T OnStart<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onStart = action;
            return t;
        }

        public static T OnUpdate<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onUpdate = action;
            return t;
        }

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onComplete = action;
            return t;
        }

        public static T OnKill<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onKill = action;
            return t;
        }

        /// <summary>With snapping the values are rounded to whole numbers.</summary>
        public static TweenerCore<Vector2> SetOptions(this TweenerCore<Vector2> t, bool snapping)
        {
            var set = t.setter;
            t.setter = snapping ? v => set(new Vector2(Mathf.Round(v.x), Mathf.Round(v.y))) : set;
            return t;
        }
    }

    public static class ShortcutExtensions
    {
        public static int DOKill(this Component target, bool complete = false) => DOTween.Kill(target, complete);

        public static TweenerCore<Vector3> DOScale(this Transform target, Vector3 endValue, float duration) =>
            DOTween.To(() => target.localScale, v => target.localScale = v, endValue, duration, Vector3.LerpUnclamped).SetTarget(target);

        public static TweenerCore<Vector3> DOScale(this Transform target, float endValue, float duration) =>
            target.DOScale(new Vector3(endValue, endValue, endValue), duration);

        /// <summary>Each angle takes the short way round.</summary>
        public static TweenerCore<Vector3> DOLocalRotate(this Transform target, Vector3 endValue, float duration) =>
            DOTween.To(() => target.localEulerAngles, v => target.localEulerAngles = v, endValue, duration, (a, b, t) =>
                a + new Vector3(Mathf.Repeat(b.x - a.x + 180f, 360f) - 180f, Mathf.Repeat(b.y - a.y + 180f, 360f) - 180f, Mathf.Repeat(b.z - a.z + 180f, 360f) - 180f) * t).SetTarget(target);

        /// <summary>Normalized blend along the shorter arc.</summary>
        public static TweenerCore<Quaternion> DOLocalRotateQuaternion(this Transform target, Quaternion endValue, float duration) =>
            DOTween.To(() => target.localRotation, q => target.localRotation = q, endValue, duration, (a, b, t) =>
            {
                var sign = a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w < 0f ? -1f : 1f;
                var q = new Vector4(a.x + (sign * b.x - a.x) * t, a.y + (sign * b.y - a.y) * t, a.z + (sign * b.z - a.z) * t, a.w + (sign * b.w - a.w) * t);
                var length = Mathf.Sqrt(q.x * q.x + q.y * q.y + q.z * q.z + q.w * q.w);
                return new Quaternion(q.x / length, q.y / length, q.z / length, q.w / length);
            }).SetTarget(target);

        public static TweenerCore<Vector2> DOAnchorPos(this RectTransform target, Vector2 endValue, float duration, bool snapping = false) =>
            DOTween.To(() => target.anchoredPosition, v => target.anchoredPosition = v, endValue, duration, Vector2.LerpUnclamped).SetOptions(snapping).SetTarget(target);

        public static TweenerCore<float> DOAnchorPosX(this RectTransform target, float endValue, float duration) =>
            DOTween.To(() => target.anchoredPosition.x, x => target.anchoredPosition = new Vector2(x, target.anchoredPosition.y), endValue, duration).SetTarget(target);

        public static TweenerCore<float> DOAnchorPosY(this RectTransform target, float endValue, float duration) =>
            DOTween.To(() => target.anchoredPosition.y, y => target.anchoredPosition = new Vector2(target.anchoredPosition.x, y), endValue, duration).SetTarget(target);

        public static TweenerCore<float> DOFade(this CanvasGroup target, float endValue, float duration) =>
            DOTween.To(() => target.alpha, a => target.alpha = a, endValue, duration).SetTarget(target);

        public static TweenerCore<float> DOFade(this Graphic target, float endValue, float duration) =>
            DOTween.To(() => target.color.a, a => target.color.a = a, endValue, duration).SetTarget(target);

        public static TweenerCore<Color> DOColor(this Graphic target, Color endValue, float duration) =>
            DOTween.To(() => target.color, c => target.color = c, endValue, duration, Color.LerpUnclamped).SetTarget(target);

        /// <summary>The colour follows the gradient from its start to its end.</summary>
        public static TweenerCore<float> DOGradientColor(this Image target, Gradient gradient, float duration) =>
            DOTween.To(() => 0f, t => target.color = gradient.Evaluate(t), 1f, duration).SetTarget(target);

        /// <summary>
        /// Adds the change towards endValue (measured now) to the colour frame by frame, so other
        /// blendable tweens on the same graphic add theirs too.
        /// </summary>
        public static TweenerCore<Color> DOBlendableColor(this Graphic target, Color endValue, float duration)
        {
            var applied = new Color(0f, 0f, 0f, 0f);
            return DOTween.To(() => applied, c =>
            {
                target.color += c + applied * -1f;
                applied = c;
            }, endValue + target.color * -1f, duration, Color.LerpUnclamped).SetTarget(target);
        }
    }
}
