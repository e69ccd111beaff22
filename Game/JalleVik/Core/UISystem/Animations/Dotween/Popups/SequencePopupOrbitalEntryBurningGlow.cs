/*
 * Brings a popup in from an enlarged, half-faded look: it shrinks to its cached rest scale while
 * fading to full alpha, then pulses 5% larger and back. The start pose is preset each time the
 * sequence is built, so each Play begins from it. The steps add up to one duration.
 */
using DG.Tweening;
using JalleVik.Core.UISystem.Animations.Dotween.Base;
using UnityEngine;

namespace JalleVik.Core.UISystem.Animations.Dotween.Popups
{
    [AddComponentMenu("PribeNo/Core/UISystem/Animations/SequencePopupOrbitalEntryBurningGlow")]
    public class SequencePopupOrbitalEntryBurningGlow : PlayableTweenBase
    {
        [SerializeField]
        private CanvasGroup canvasGroup;
        [SerializeField]
        private RectTransform targetRectTransform;
        [SerializeField]
        private float glowScale = 1.25f;
        [SerializeField]
        private float glowFade = 0.7f;
        private Vector3 initialScale;
        [ContextMenu("RELOAD POPUP COMPONENTS")]
        private void OnReloadPopupComponents()
        {
            canvasGroup = GetComponent<CanvasGroup>();
            targetRectTransform = GetComponent<RectTransform>();
        }

        private void Reset()
        {
            OnReloadPopupComponents();
        }

        protected override void Awake()
        {
            base.Awake();
            // Rest scale that every step is scaled from and returns to.
            initialScale = targetRectTransform.localScale;
        }

        public override Tween CreateTween()
        {
            return null;
        }

        public override Sequence CreateSequence()
        {
            // With a rest scale of 1, glowScale 1.25 and glowFade 0.7, the target starts at scale
            // 1.25 and alpha 0.7.
            targetRectTransform.localScale = initialScale * glowScale;
            canvasGroup.alpha = glowFade;

            Sequence sequence = DOTween.Sequence();

            sequence.Append(canvasGroup.DOFade(1f, duration * 0.6f)
                .SetEase(Ease.OutCubic));

            // OutBack carries the scale briefly below the rest scale before it settles on it.
            sequence.Join(targetRectTransform.DOScale(initialScale, duration * 0.6f)
                .SetEase(Ease.OutBack));

            // With duration 1, the pulse grows from 0.6 to 0.8 and shrinks back from 0.8 to 1.0.
            sequence.Append(targetRectTransform.DOScale(initialScale * 1.05f, duration * 0.2f)
                .SetEase(Ease.InOutSine));
            sequence.Append(targetRectTransform.DOScale(initialScale, duration * 0.2f)
                .SetEase(Ease.OutSine));

            return sequence;
        }
    }
}
