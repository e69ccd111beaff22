/*
 * Shows the startup splash with a horizontal fill bar that follows InitBoostrapper's progress.
 * Show re-enables every canvas and canvas group under the splash and starts a coroutine. That
 * coroutine sets the bar to 5%, waits a second, then copies the bootstrapper's progress each frame
 * until it reaches 1. EndSplash stops that coroutine and, over about two seconds, fades out the
 * bar's container, hides the whole splash and then calls back. When the bar is not assigned in the
 * inspector, its references fall back to a search of the child images.
 */
using System.Collections;
using DG.Tweening;
using JalleVik.CoreSystems.Init.InitBoostrapper;
using JalleVik.Core.UISystem.UICoreSystem;
using UnityEngine;
using UnityEngine.UI;

namespace JalleVik.Module.UISystem.Splash
{
    [DisallowMultipleComponent]
    [AddComponentMenu("PribeNo/UISystem/UISplash")]
    public class UISplash : UIBase
    {
        [Header("REFERENCE COMPONENTS")]
        [SerializeField] private Image progressFillImage;
        [SerializeField] private RectTransform sliderContainer;

        /// <summary>
        /// Delays and fades are in seconds; progress values are fill fractions from 0 to 1.
        /// </summary>
        private readonly float SPLASH_DELAY_TIME = 1f;
        private readonly float FILL_AMOUNT_INITIAL = 0.05f;
        private readonly float PERCENT_INIT_COMPLETE = 1f;
        private readonly float CHANGE_DURATION = 1f;
        private Coroutine initProgressCoroutine;

        public override void Show(params object[] parameter)
        {
            // Stopping first keeps two progress coroutines from writing the bar at once when Show
            // is called again.
            StopInitProgressCoroutine();
            ResolveReferences();
            // Turns the slider back on after an earlier end of the splash faded and switched it
            // off.
            ResolveLoadingCanvasGroup()?.gameObject.SetActive(true);
            EnableCanvasRendering();
            initProgressCoroutine = StartCoroutine(UpdateInitProgress());
            base.Show(parameter);
        }

        private IEnumerator UpdateInitProgress()
        {
            SetProgress(FILL_AMOUNT_INITIAL);

            yield return new WaitForSeconds(SPLASH_DELAY_TIME);

            // Progress is read every frame; if it never reaches 1, the loop keeps running until
            // EndSplash or OnRelease stops it.
            while (InitBoostrapper.GetInitProgress() < PERCENT_INIT_COMPLETE)
            {
                float currentProgress = InitBoostrapper.GetInitProgress();
                SetProgress(currentProgress);

                if (currentProgress >= PERCENT_INIT_COMPLETE)
                {
                    break;
                }

                yield return null;
            }

            SetProgress(1f);
        }

        public void EndSplash(System.Action onComplete = null)
        {
            StartCoroutine(EndSplashCoroutine(onComplete));
        }

        private IEnumerator EndSplashCoroutine(System.Action onComplete = null)
        {
            // Stopping the progress loop first keeps it from overwriting the full bar that the
            // fade step sets.
            StopInitProgressCoroutine();
            // Timeline: a one-second pause, then the fade starts, then one more second for the
            // fade to finish, then the hide and the callback, about two seconds in all.
            yield return new WaitForSeconds(CHANGE_DURATION);

            HideLoadingSliderAnimation();

            yield return new WaitForSeconds(CHANGE_DURATION);

            HideImmediately();
            onComplete?.Invoke();
        }

        public void HideImmediately()
        {
            // Kills the tweens running on the splash, the fill image and the container before
            // hiding, so none of them finishes later on a hidden object.
            transform.DOKill();
            progressFillImage?.DOKill();
            progressFillImage?.transform.DOKill();
            sliderContainer?.DOKill();
            DisableCanvasRendering();
            // Both the handler's UI instance and this object are deactivated.
            Handler?.GetUIInstance()?.SetActive(false);
            gameObject.SetActive(false);
        }

        private void DisableCanvasRendering()
        {
            // Inactive children are included, so canvases under hidden objects are switched off
            // too.
            foreach (Canvas canvas in GetComponentsInChildren<Canvas>(true))
            {
                canvas.enabled = false;
            }

            foreach (CanvasGroup canvasGroup in GetComponentsInChildren<CanvasGroup>(true))
            {
                canvasGroup.alpha = 0;
                canvasGroup.interactable = false;
                canvasGroup.blocksRaycasts = false;
            }
        }

        private void EnableCanvasRendering()
        {
            foreach (Canvas canvas in GetComponentsInChildren<Canvas>(true))
            {
                canvas.enabled = true;
            }

            foreach (CanvasGroup canvasGroup in GetComponentsInChildren<CanvasGroup>(true))
            {
                canvasGroup.alpha = 1;
                canvasGroup.interactable = true;
                canvasGroup.blocksRaycasts = true;
            }
        }

        public void HideLoadingSliderAnimation()
        {
            SetProgress(1f);

            CanvasGroup canvasGroup = ResolveLoadingCanvasGroup();
            if (canvasGroup != null)
            {
                // Fades the whole container and switches it off when done; Show switches it back
                // on.
                canvasGroup.DOFade(0f, CHANGE_DURATION).OnComplete(() =>
                {
                    canvasGroup.gameObject.SetActive(false);
                });
                return;
            }

            if (progressFillImage != null)
            {
                progressFillImage.DOFade(0f, CHANGE_DURATION).OnComplete(() =>
                {
                    progressFillImage.gameObject.SetActive(false);
                });
            }
        }

        private void SetProgress(float value)
        {
            ResolveReferences();

            if (progressFillImage == null)
            {
                return;
            }

            // Any image that is not already filled is switched to a horizontal fill from the left,
            // so fillAmount has a visible effect.
            if (progressFillImage.type != Image.Type.Filled)
            {
                progressFillImage.type = Image.Type.Filled;
                progressFillImage.fillMethod = Image.FillMethod.Horizontal;
                progressFillImage.fillOrigin = (int)Image.OriginHorizontal.Left;
            }

            progressFillImage.fillAmount = Mathf.Clamp01(value);
        }

        private CanvasGroup ResolveLoadingCanvasGroup()
        {
            if (sliderContainer != null)
            {
                // Adds a CanvasGroup when the container has none, so the fade has a component to
                // act on.
                return sliderContainer.GetComponent<CanvasGroup>() ?? sliderContainer.gameObject.AddComponent<CanvasGroup>();
            }

            if (progressFillImage != null)
            {
                return progressFillImage.GetComponent<CanvasGroup>() ?? progressFillImage.gameObject.AddComponent<CanvasGroup>();
            }

            return null;
        }

        private void ResolveReferences()
        {
            if (progressFillImage == null)
            {
                progressFillImage = FindProgressFillImage();
            }

            if (sliderContainer == null && progressFillImage != null)
            {
                // Without an assigned container, the fill image's parent is taken as the
                // container.
                sliderContainer = progressFillImage.transform.parent as RectTransform;
            }
        }

        private Image FindProgressFillImage()
        {
            // Returns the first child image, in hierarchy order and including inactive ones, whose
            // name contains "Fill" in any case or that already uses the Filled type.
            foreach (Image image in GetComponentsInChildren<Image>(true))
            {
                if (image.name.IndexOf("Fill", System.StringComparison.OrdinalIgnoreCase) >= 0)
                {
                    return image;
                }

                if (image.type == Image.Type.Filled)
                {
                    return image;
                }
            }

            return null;
        }

        private void OnDestroy()
        {
            OnRelease();
        }

        public void OnRelease()
        {
            // Only the progress coroutine is stopped here.
            StopInitProgressCoroutine();
        }

        private void StopInitProgressCoroutine()
        {
            if (initProgressCoroutine != null)
            {
                StopCoroutine(initProgressCoroutine);
                initProgressCoroutine = null;
            }
        }
    }
}
