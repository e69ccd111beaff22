/*
 * Stamps a popup out: it shrinks to liftScale while fading to fadeOutAlpha, then shrinks to zero.
 * Nothing is preset, so both steps start from the target's current scale and alpha. The steps add
 * up to one duration.
 */
using DG.Tweening;
using JalleVik.Core.UISystem.Animations.Dotween.Base;
using UnityEngine;
using UnityEngine.UI;

namespace JalleVik.Core.UISystem.Animations.Dotween.Popups
{
    [AddComponentMenu("PribeNo/Core/UISystem/Animations/SequencePopupRoyalSealStampOut")]
    public class SequencePopupRoyalSealStampOut : PlayableTweenBase
    {
        [SerializeField]
        private RectTransform targetRectTransform;
        [SerializeField]
        private CanvasGroup targetCanvasGroup;
        [SerializeField]
        private float liftScale = 0.85f;
        [SerializeField]
        private float fadeOutAlpha = 0f;
        [ContextMenu("RELOAD POPUP COMPONENTS")]
        private void OnReloadPopupComponents()
        {
            targetCanvasGroup = GetComponent<CanvasGroup>();
            targetRectTransform = GetComponent<RectTransform>();
        }

        private void Reset()
        {
            OnReloadPopupComponents();
        }

        public override Tween CreateTween()
        {
            return null;
        }

        public override Sequence CreateSequence()
        {
            Sequence sequence = DOTween.Sequence();

            // Stamp lifts off the document
            sequence.Append(targetRectTransform.DOScale(liftScale, duration * 0.6f)
                .SetEase(Ease.InQuad));
            // Joined to the lift, so it runs over the same 0.6 of the duration.
            sequence.Join(targetCanvasGroup.DOFade(fadeOutAlpha, duration * 0.6f));

            // Shrink and vanish
            sequence.Append(targetRectTransform.DOScale(0f, duration * 0.4f)
                .SetEase(Ease.InBack));

            // With duration 1, the final shrink runs from 0.6 to 1.0; InBack first grows slightly
            // past liftScale before it drops to zero. The target is left at scale 0 and alpha
            // fadeOutAlpha.
            return sequence;
        }
    }
}
