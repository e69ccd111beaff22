/*
 * Stamps a popup in: it fades in while still at zero scale, then scales up past the target size
 * and settles. Alpha and scale are preset each time the sequence is built. The steps add up to one
 * duration, and the scale ends at settleScale rather than at any scale the target had before.
 */
using DG.Tweening;
using JalleVik.Core.UISystem.Animations.Dotween.Base;
using UnityEngine;

namespace JalleVik.Core.UISystem.Animations.Dotween.Popups
{
    [AddComponentMenu("PribeNo/Core/UISystem/Animations/SequencePopupRoyalSealStampIn")]
    public class SequencePopupRoyalSealStampIn : PlayableTweenBase
    {
        [SerializeField]
        private RectTransform targetRectTransform;
        [SerializeField]
        private CanvasGroup targetCanvasGroup;
        [SerializeField]
        private float stampOvershootScale = 1.15f;
        [SerializeField]
        private float settleScale = 1f;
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
            // Zero scale keeps the target invisible during the fade, so it first appears in the
            // scale-up.
            targetCanvasGroup.alpha = 0f;
            targetRectTransform.localScale = Vector3.zero;

            // With duration 1, the fade runs from 0 to 0.25, the scale-up to stampOvershootScale
            // from 0.25 to 0.8 (OutBack briefly passes it), and the settle from 0.8 to 1.0.
            Sequence sequence = DOTween.Sequence();

            // Fade in
            sequence.Append(targetCanvasGroup.DOFade(1f, duration * 0.25f));

            // Hammer hit
            sequence.Append(targetRectTransform.DOScale(stampOvershootScale, duration * 0.55f)
                .SetEase(Ease.OutBack));
                
            // Rest
            sequence.Append(targetRectTransform.DOScale(settleScale, duration * 0.2f)
                .SetEase(Ease.OutQuad));

            return sequence;
        }
    }
}
