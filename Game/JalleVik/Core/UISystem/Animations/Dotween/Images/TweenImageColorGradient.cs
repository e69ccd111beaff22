/*
 * Tweens an Image's color through the colors of colorGradient over duration, with easeType from
 * PlayableTweenBase. targetImage is filled from an Image on the same GameObject when the component
 * is reset or through its context menu.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using JalleVik.Core.UISystem.Animations.Dotween.Base;

namespace JalleVik.Core.UISystem.Animations.Dotween.Images
{
    [AddComponentMenu("PribeNo/Core/UISystem/Animations/TweenImageColorGradient")]
    public class TweenImageColorGradient : PlayableTweenBase
    {
        [SerializeField] private Image targetImage;
        [SerializeField] private Gradient colorGradient = new Gradient();

        [ContextMenu("RELOAD IMAGE COMPONENT")]
        private void OnReloadImageComponent()
        {
            // Replaces any inspector value with this GameObject's Image, or with null if there is
            // none.
            targetImage = GetComponent<Image>();
        }

        private void Reset()
        {
            OnReloadImageComponent();
        }

        public override Sequence CreateSequence()
        {
            return null;
        }

        public override Tween CreateTween()
        {
            // The tween follows the gradient's color keys in order across the whole duration.
            return targetImage.DOGradientColor(colorGradient, duration).SetEase(easeType);
        }
    }
}
