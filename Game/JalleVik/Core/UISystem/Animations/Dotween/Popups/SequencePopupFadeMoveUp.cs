/*
 * Brings a popup in by fading its CanvasGroup from 0 to 1 while moving its RectTransform up to the
 * rest position cached in Awake. Both steps share the full duration, so the sequence lasts one
 * duration. The move's starting offset is applied in the sequence's OnStart callback rather than
 * at build time.
 */
using DG.Tweening;
using JalleVik.Core.UISystem.Animations.Dotween.Base;
using UnityEngine;

namespace JalleVik.Core.UISystem.Animations.Dotween.Popups
{
    [AddComponentMenu("PribeNo/Core/UISystem/Animations/SequencePopupFadeMoveUp")]
    public class SequencePopupFadeMoveUp : PlayableTweenBase
    {
        [SerializeField]
        private RectTransform targetRectTransform;
        [SerializeField]
        private CanvasGroup targetCanvasGroup;
        [SerializeField]
        private float moveUpDistance = 100f;
        private Vector2 initialPosition;

        [ContextMenu("RELOAD POPUP COMPONENTS")]
        private void OnReloadPopupComponents()
        {
            targetCanvasGroup = GetComponent<CanvasGroup>();
            targetRectTransform = GetComponent<RectTransform>();
        }

        protected void Reset()
        {
            OnReloadPopupComponents();
        }

        protected override void Awake()
        {
            base.Awake();
            // Rest position that the upward move ends on; it must be read before any play has
            // moved the target.
            initialPosition = targetRectTransform.anchoredPosition;
        }

        public override Tween CreateTween()
        {
            return null;
        }

        public override Sequence CreateSequence()
        {
            // With initialPosition.y 0 and moveUpDistance 100, OnStart places the target at y
            // -100, and the joined tween ends it at y 0. The sequence ease set here is replaced by
            // ApplyBasicSettings with the same value.
            return DOTween
                .Sequence()
                .Append(targetCanvasGroup.DOFade(1f, duration).From(0f).SetEase(easeType))
                .Join(targetRectTransform.DOAnchorPosY(initialPosition.y, duration))
                .SetEase(easeType)
                .OnStart(() =>
                {
                    targetRectTransform.anchoredPosition =
                        new Vector2(initialPosition.x, initialPosition.y - moveUpDistance);
                });
        }
    }
}
