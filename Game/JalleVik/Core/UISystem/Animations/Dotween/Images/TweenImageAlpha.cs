/*
 * Fades a UI Image's alpha to targetAlpha over duration as one tween, which the base class
 * configures and plays; CreateSequence returns null, so the tween plays alone.
 */
using DG.Tweening;
using JalleVik.Core.UISystem.Animations.Dotween.Base;
using UnityEngine;
using UnityEngine.UI;

namespace JalleVik.Core.UISystem.Animations.Dotween.Images
{
    [AddComponentMenu("PribeNo/Core/UISystem/Animations/TweenImageAlpha")]
    public class TweenImageAlpha : PlayableTweenBase
    {
        [SerializeField]
        private Image targetImage;
        [SerializeField, Range(0f, 1f)]
        private float targetAlpha = 1f;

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
            // The fade starts from the image's alpha at the moment Play builds it.
            return targetImage.DOFade(targetAlpha, duration).SetEase(easeType);
        }
    }
}
