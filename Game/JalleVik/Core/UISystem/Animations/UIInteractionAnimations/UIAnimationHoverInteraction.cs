/*
 * Plays the inherited tweens forward when the pointer enters this UI element and, if
 * playBackwardsOnExit is set, plays them in reverse when it leaves, through the EventSystem
 * pointer callbacks.
 */
using JalleVik.Core.UISystem.Animations.Dotween.Base;
using UnityEngine;
using UnityEngine.EventSystems;

namespace JalleVik.Core.UISystem.Animations.UIInteractionAnimations
{
    [DisallowMultipleComponent]
    [AddComponentMenu("PribeNo/Core/UISystem/Animations/UIAnimationHoverInteraction")]
    public class UIAnimationHoverInteraction : UIAnimationInteractionBase, IPointerEnterHandler, IPointerExitHandler
    {
        [Header("HOVER INTERACTION SETTINGS ---------------------------------------")]
        [SerializeField] private bool playBackwardsOnExit = true;
        
        public void OnPointerEnter(PointerEventData eventData)
        {
            Play();
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            // With the flag off, the tweens stay wherever the enter animation left them.
            if (playBackwardsOnExit)
            {
                PlayReverse();
            }
        }
    }
}
