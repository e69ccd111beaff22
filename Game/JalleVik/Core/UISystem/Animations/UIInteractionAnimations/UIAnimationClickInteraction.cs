/*
 * Plays the inherited tween list each time a Button is clicked, by subscribing the base class's
 * Play method to the button's onClick while this component is enabled.
 */
using JalleVik.Core.UISystem.Animations.Dotween.Base;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace JalleVik.Core.UISystem.Animations.UIInteractionAnimations
{
    [DisallowMultipleComponent]
    [AddComponentMenu("PribeNo/Core/UISystem/Animations/UIAnimationClickInteraction")]
    public class UIAnimationClickInteraction : UIAnimationInteractionBase
    {
        [Header("CLICK INTERACTION SETTINGS ---------------------------------------")]
        [SerializeField] protected Button button;

        [ContextMenu("RELOAD BUTTON COMPONENT")]
        private void OnReloadButtonComponent()
        {
            // Takes the Button on this same GameObject, so the component is meant to sit beside
            // it.
            button = GetComponent<Button>();
        }
        
        private void Reset()
        {
            OnReloadButtonComponent();
        }

        private void OnEnable()
        {
            // The add here pairs with the remove in OnDisable, so toggling the component never
            // stacks duplicate Play listeners.
            button.onClick.AddListener(Play);
        }
        
        private void OnDisable()
        {
            button.onClick.RemoveListener(Play);
        }
    }
}
