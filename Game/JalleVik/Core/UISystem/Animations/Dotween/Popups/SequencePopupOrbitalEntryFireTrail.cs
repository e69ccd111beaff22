/*
 * Brings a popup in along a spiral that shrinks from initialRadius around its cached rest
 * position, then dips by finalFallDistance and bounces back. The first step's own position tween
 * is overwritten in its OnUpdate, so the spiral formula decides the path. The fall and bounce add
 * half a duration, for 1.5 durations in all.
 */
using DG.Tweening;
using JalleVik.Core.UISystem.Animations.Dotween.Base;
using UnityEngine;

namespace JalleVik.Core.UISystem.Animations.Dotween.Popups
{
    [AddComponentMenu("PribeNo/Core/UISystem/Animations/SequencePopupOrbitalEntryFireTrail")]
    public class SequencePopupOrbitalEntryFireTrail : PlayableTweenBase
    {
        [SerializeField]
        private RectTransform targetRectTransform;
        [SerializeField]
        private float initialRadius = 250f;
        [SerializeField]
        private int rotations = 2;
        [SerializeField]
        private float finalFallDistance = 80f;
        private Vector2 initialPosition;
        [ContextMenu("RELOAD POPUP COMPONENTS")]
        private void OnReloadPopupComponents()
        {
            targetRectTransform = GetComponent<RectTransform>();
        }

        private void Reset()
        {
            OnReloadPopupComponents();
        }

        protected override void Awake()
        {
            base.Awake();
            // Center of the spiral and the end point of every step.
            initialPosition = targetRectTransform.anchoredPosition;
        }

        public override Tween CreateTween()
        {
            return null;
        }

        public override Sequence CreateSequence()
        {
            // This is the spiral's point at t 0, where the angle is 0 and the radius is full, so
            // the first update does not jump. With initialPosition (0, 0) and initialRadius 250,
            // it is (250, 0).
            Vector2 fireOrigin = initialPosition + new Vector2(initialRadius, 0f);
            targetRectTransform.anchoredPosition = fireOrigin;

            Sequence sequence = DOTween.Sequence();

            // Lasts one duration and gives the sequence its first segment and a per-update
            // callback; the position it sets itself is replaced in OnUpdate.
            Tween orbitTween = targetRectTransform.DOAnchorPos(initialPosition, duration)
                .SetEase(Ease.OutCubic)
                .SetOptions(false)
                .OnUpdate(() =>
                {
                    // t is the progress of the orbit alone, the first duration of each loop of the
                    // sequence, so the spiral reaches its center as the orbit tween ends.
                    float t = Mathf.Clamp01(sequence.Elapsed(false) / duration);
                    // The radius shrinks linearly to 0 at t 1, so the spiral ends exactly on
                    // initialPosition.
                    float radius = Mathf.Lerp(initialRadius, 0f, t);
                    // With rotations 2, t 0.25 gives 180 degrees and radius 187.5, so the offset
                    // is (-187.5, 0); t 0.5 gives 360 degrees and radius 125, so the offset is
                    // (125, 0).
                    float angle = Mathf.Lerp(0f, rotations * 360f, t) * Mathf.Deg2Rad;
                    Vector2 offset = new Vector2(Mathf.Cos(angle), Mathf.Sin(angle)) * radius;
                    targetRectTransform.anchoredPosition = initialPosition + offset;
                });
            sequence.Append(orbitTween);

            // Starts from initialPosition, where the spiral ended, and moves down by
            // finalFallDistance over a quarter of a duration.
            sequence.Append(targetRectTransform.DOAnchorPosY(initialPosition.y - finalFallDistance, duration * 0.25f));
                
            // OutBack overshoots above initialPosition.y before settling on it.
            sequence.Append(targetRectTransform.DOAnchorPosY(initialPosition.y, duration * 0.25f)
                .SetEase(Ease.OutBack));

            return sequence;
        }
    }
}
