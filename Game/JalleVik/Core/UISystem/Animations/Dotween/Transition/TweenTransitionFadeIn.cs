/*
 * Fades a UI Graphic's alpha to a chosen value by giving the playable-tween base a DOTween fade
 * that uses the inherited duration and ease. The target Graphic is taken from the same GameObject
 * when the component is reset or reloaded from the context menu.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace JalleVik.Core.UISystem.Animations.Dotween.Transition
{
    [AddComponentMenu("PribeNo/Core/UISystem/Animations/TweenTransitionFadeIn")]
    public class TweenTransitionFadeIn : Dotween.Base.PlayableTweenBase
    {
        [SerializeField] private Graphic targetGraphic;
        /// <summary>
        /// The Range attribute holds the Inspector slider between fully transparent (0) and fully
        /// opaque (1).
        /// </summary>
        [SerializeField, Range(0f, 1f)] private float targetAlpha = 1f;
        
        [ContextMenu("RELOAD TRANSITION COMPONENT")]
        private void OnReloadTransitionComponent()
        {
            targetGraphic = GetComponent<Graphic>();
        }
        
        private void Reset()
        {
            OnReloadTransitionComponent();
        }
        
        public override Sequence CreateSequence()
        {
            return null;
        }

        public override Tween CreateTween()
        {
            // The fade starts from whatever alpha the graphic has when the tween is created.
            return targetGraphic.DOFade(targetAlpha, duration).SetEase(easeType);
        }
    }
}
