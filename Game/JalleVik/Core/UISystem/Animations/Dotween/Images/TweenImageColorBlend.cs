/*
 * Tweens an Image's color toward targetColor with DOTween's blendable color tween, using the
 * duration and easeType from PlayableTweenBase. The Image is taken from the same GameObject when
 * the component is reset or through its context menu.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using JalleVik.Core.UISystem.Animations.Dotween.Base;

namespace JalleVik.Core.UISystem.Animations.Dotween.Images
{
    [AddComponentMenu("PribeNo/Core/UISystem/Animations/TweenImageColorBlend")]
    public class TweenImageColorBlend : PlayableTweenBase
    {
        [SerializeField] private Image targetImage;
        [SerializeField] private Color targetColor = Color.white;

        [ContextMenu("RELOAD IMAGE COMPONENT")]
        private void OnReloadImageComponent()
        {
            // Overwrites any Image set in the inspector with the one on this GameObject, or with
            // null if it has none.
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
            // A blendable tween changes the color by its difference from the start, so several
            // such tweens on one Image can run together and add up.
            return targetImage.DOBlendableColor(targetColor, duration).SetEase(easeType);
        }
    }
}
