/*
 * Tweens a UI Image's color, alpha included, to targetColor over duration as one tween, which the
 * base class configures and plays; CreateSequence returns null, so the tween plays alone.
 */
using DG.Tweening;
using JalleVik.Core.UISystem.Animations.Dotween.Base;
using UnityEngine;
using UnityEngine.UI;

namespace JalleVik.Core.UISystem.Animations.Dotween.Images
{
    [AddComponentMenu("PribeNo/Core/UISystem/Animations/TweenImageColor")]
    public class TweenImageColor : PlayableTweenBase
    {
        [SerializeField]
        private Image targetImage;
        [SerializeField]
        private Color targetColor = Color.white;

        [ContextMenu("RELOAD IMAGE COMPONENT")]
        private void OnReloadImageComponent()
        {
            // Takes the Image on this GameObject; Unity's Reset and the context menu entry both
            // call it.
            targetImage = GetComponent<Image>();
        }

        private void Reset()
        {
            OnReloadImageComponent();
        }

        public override Sequence CreateSequence() => null;

        public override Tween CreateTween()
        {
            // The color tween starts from the image's color at the moment Play builds it.
            return targetImage.DOColor(targetColor, duration).SetEase(easeType);
        }
    }
}
