/*
 * Acts as the view side of a screen: it keeps a link to the UIBaseHandler that drives it, two
 * lists of tweens for showing and hiding, and empty hook methods. The handler calls
 * PlayShowAnimations or PlayHideAnimations, and each one starts all listed tweens at once and
 * reports completion through a single delayed callback. Show and Hide forward to the handler and
 * are meant to be overridden by subclasses.
 */
using JalleVik.Core.UISystem.Animations.Dotween.Base;
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

namespace JalleVik.Core.UISystem.UICoreSystem
{
    [DisallowMultipleComponent]
    [AddComponentMenu("PribeNo/Core/UISystem/UIBase")]
    public abstract class UIBase : MonoBehaviour
    {
        [Header("UI HANDLER SETTINGS")]
        [SerializeField] UIBaseHandler handler;

        #region HANDLER
        public T GetHandlerAs<T>() where T : UIBaseHandler => handler as T;
        public UIBaseHandler Handler => handler;

        /// <summary>
        /// UIBaseHandler.ResetUIBase calls this so the view points back at the handler that
        /// instantiated it.
        /// </summary>
        public void SetHandler(UIBaseHandler handler)
        {
            this.handler = handler;
        }
        #endregion

        [Header("UI ANIMATION SETTINGS")]
        [SerializeField] List<PlayableTweenBase> showAnimations = new List<PlayableTweenBase>();
        [SerializeField] List<PlayableTweenBase> hideAnimations = new List<PlayableTweenBase>();

        #region ANIMATION
        public void AddShowAnimation(PlayableTweenBase animation)
        {
            showAnimations.Add(animation);
        }
        public void AddHideAnimation(PlayableTweenBase animation)
        {
            hideAnimations.Add(animation);
        }
        public List<PlayableTweenBase> ShowAnimations => showAnimations;
        public List<PlayableTweenBase> HideAnimations => hideAnimations;

        public void PlayShowAnimations(Action actionOnComplete = null)
        {
            showAnimations.ForEach(animation => {
                animation.Play();
            });
            DelayLongestAnimation(showAnimations, actionOnComplete);
        }
        public void PlayHideAnimations(Action actionOnComplete = null)
        {
            hideAnimations.ForEach(animation => {
                animation.Play();
            });
            DelayLongestAnimation(hideAnimations, actionOnComplete);
        }

        /// <summary>
        /// Completion is timed by the longest tween, not tracked per tween: with durations 0.3 and
        /// 0.8 the callback fires after 0.8 seconds. An empty list gives a delay of 0.
        /// </summary>
        void DelayLongestAnimation(List<PlayableTweenBase> animations, Action actionOnComplete)
        {
            float longestDuration = 0f;
            foreach (var animation in animations) {
                if (animation.GetDuration() > longestDuration) {
                    longestDuration = animation.GetDuration();
                }
            }
            DOVirtual.DelayedCall(longestDuration, () => actionOnComplete?.Invoke());
        }

        public void EndAllAnimations()
        {
            EndShowAnimations();
            EndHideAnimations();
        }
        public void EndShowAnimations()
        {
            showAnimations.ForEach(animation => {
                animation.Stop();
            });
        }
        public void EndHideAnimations()
        {
            hideAnimations.ForEach(animation => {
                animation.Stop();
            });
        }
        #endregion

        /// <summary>
        /// Without an override, this call re-enters the handler, whose status is already SHOWING or
        /// HIDING at that point, so the re-entry changes nothing.
        /// </summary>
        public virtual void Show(params object[] parameter)
        {
            handler?.Show(parameter);
        }

        public virtual void Show(ViewData viewData)
        {
            handler?.Show(viewData);
        }

        public virtual void Hide(ViewData viewData)
        {
            handler?.Hide(viewData);
        }

        public virtual void Hide(params object[] parameter)
        {
            handler?.Hide(parameter);
        }

        #region HOOKS ACTION SHOW HIDE
        /// <summary>
        /// The handler subscribes these to its matching events in ResetUIBase, so they run at each
        /// start and end of a transition.
        /// </summary>
        public virtual void OnBeginShowing() { }
        public virtual void OnEndShowing() { }
        public virtual void OnBeginHiding() { }
        public virtual void OnEndHiding() { }
        #endregion
    }
}
