/*
 * Tweens an Image's color from its current value to that value plus colorShift, with duration and
 * easeType from PlayableTweenBase. targetImage is filled from an Image on the same GameObject when
 * the component is reset or through its context menu.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using JalleVik.Core.UISystem.Animations.Dotween.Base;

namespace JalleVik.Core.UISystem.Animations.Dotween.Images
{
    [AddComponentMenu("PribeNo/Core/UISystem/Animations/TweenImageColorShift")]
    public class TweenImageColorShift : PlayableTweenBase
    {
        [SerializeField] private Image targetImage;
        [SerializeField] private Color colorShift = Color.white;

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
            // The end color is fixed when CreateTween runs and is added channel by channel. For
            // example, (0.2, 0.4, 0.6, 1) plus the default white shift ends at (1.2, 1.4, 1.6, 2).
            return targetImage.DOColor(targetImage.color + colorShift, duration).SetEase(easeType);
        }
    }
}
