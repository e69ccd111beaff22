/*
 * Groups a list of PlayableTweenBase components and forwards each playback command (play, reverse,
 * pause, restart, complete) to every tween in list order. Subclasses decide which input triggers
 * playback. The tweens are kept from playing on their own at Awake and are completed when this
 * component is destroyed.
 */
using System.Collections.Generic;
using JalleVik.Core.UISystem.Animations.Dotween.Base;
using UnityEngine;

namespace JalleVik.Core.UISystem.Animations.UIInteractionAnimations
{
    [AddComponentMenu("PribeNo/Core/UISystem/Animations/UIAnimationInteractionBase")]
    public abstract class UIAnimationInteractionBase : MonoBehaviour, IUIInteraction
    {
        [Header("PLAYABLE TWEENS -------------------------------------------------")]
        [SerializeField] protected List<PlayableTweenBase> playableTweenBases = new List<PlayableTweenBase>();
        
        public List<PlayableTweenBase> PlayableTweenBases => playableTweenBases;
        
        protected virtual void Awake()
        {
            // Auto-play is turned off so the tweens run only when an interaction calls Play or
            // another command.
            playableTweenBases.ForEach(tween => tween.DisableAutoPlay());
        }

        protected virtual void OnDestroy()
        {
            Complete();
        }
        
        /// <summary>
        /// Clearing first leaves exactly the PlayableTweenBase components found on this GameObject,
        /// dropping any that were assigned from other objects.
        /// </summary>
        public void LoadPlayableTweens()
        {
            playableTweenBases.Clear();
            playableTweenBases.AddRange(GetComponents<PlayableTweenBase>());
        }

        public void Play()
        {
            playableTweenBases.ForEach(tween => tween.Play());
        }

        public void PlayReverse()
        {
            playableTweenBases.ForEach(tween => tween.PlayReverse());
        }

        public void Pause()
        {
            playableTweenBases.ForEach(tween => tween.Pause());
        }

        public void Restart()
        {
            playableTweenBases.ForEach(tween => tween.Restart());
        }

        public void Complete()
        {
            playableTweenBases.ForEach(tween => tween.Complete());
        }
    }
}
