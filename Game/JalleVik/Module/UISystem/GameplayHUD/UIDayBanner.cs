/*
 * Plays a one-shot day banner. ShowDay sets the day text and runs a sequence that fades the rect
 * in while sliding it from a start offset to its resting position, then slides it on to an end
 * offset while fading out. At the end the canvas group is reset to hidden. The resting position is
 * read once in Awake, and both offsets are relative to it. References are resolved in Awake and
 * again on each ShowDay, and a CanvasGroup is added when none is found.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;

namespace JalleVik.Module.UISystem.GameplayHUD
{
    [DisallowMultipleComponent]
    [AddComponentMenu("FarmDesk/UISystem/UIDayBanner")]
    public class UIDayBanner : MonoBehaviour
    {
        [SerializeField]
        private TextMeshProUGUI dayText;

        [SerializeField]
        private CanvasGroup canvasGroup;

        [SerializeField]
        private RectTransform bannerRect;

        [SerializeField]
        private Vector2 startOffset = new Vector2(-180f, 0f);

        [SerializeField]
        private Vector2 endOffset = new Vector2(180f, 0f);

        [SerializeField]
        private float fadeInDuration = 0.18f;

        [SerializeField]
        private float slideDuration = 1.05f;

        [SerializeField]
        private float fadeOutDuration = 0.35f;

        [SerializeField]
        private Ease slideEase = Ease.OutCubic;

        [SerializeField]
        private Ease fadeOutEase = Ease.InQuad;

        private Sequence animationSequence;
        /// <summary>
        /// Every run starts and ends relative to this position, even though a finished run leaves
        /// the rect at the end offset.
        /// </summary>
        private Vector2 baseAnchoredPosition;

        private void Awake()
        {
            ResolveReferences();
            baseAnchoredPosition = bannerRect != null ? bannerRect.anchoredPosition : Vector2.zero;
            SetHidden();
        }

        private void OnDisable()
        {
            // The killed sequence never reaches its hide callback, so the banner is hidden here.
            KillAnimation();
            SetHidden();
        }

        private void OnDestroy()
        {
            KillAnimation();
        }

        public void ShowDay(int day)
        {
            ResolveReferences();

            if (bannerRect == null)
            {
                return;
            }

            // Negative days show as DAY 0.
            dayText?.SetText("DAY {0}", Mathf.Max(0, day));
            PlayAnimation();
        }

        private void PlayAnimation()
        {
            KillAnimation();

            // Reset before each run, since a finished or killed run leaves the rect offset and the
            // group faded.
            bannerRect.anchoredPosition = baseAnchoredPosition + startOffset;
            if (canvasGroup != null)
            {
                canvasGroup.alpha = 0f;
                canvasGroup.interactable = false;
                canvasGroup.blocksRaycasts = false;
            }

            // Independent update ignores Time.timeScale, and the target ties the sequence to this
            // component for DOTween lookups by target.
            animationSequence = DOTween.Sequence()
                .SetUpdate(true)
                .SetTarget(this);

            if (canvasGroup != null)
            {
                // Durations are floored at 0.01 s, so a zero or negative setting still gives a
                // short step.
                animationSequence.Append(canvasGroup.DOFade(1f, Mathf.Max(0.01f, fadeInDuration)).SetEase(Ease.OutQuad));
            }
            else
            {
                animationSequence.AppendInterval(Mathf.Max(0.01f, fadeInDuration));
            }

            // Joined with the fade-in: with defaults the rect moves from 180 left of rest to rest
            // in 0.18 s.
            animationSequence.Join(bannerRect.DOAnchorPos(baseAnchoredPosition, Mathf.Max(0.01f, fadeInDuration))
                .SetEase(slideEase));
            // The fade-out is joined to the start of this slide, so with defaults the banner is
            // invisible after 0.35 s of the 1.05 s slide; the run lasts 0.18 + 1.05 = 1.23 s.
            animationSequence.Append(bannerRect.DOAnchorPos(baseAnchoredPosition + endOffset, Mathf.Max(0.01f, slideDuration))
                .SetEase(slideEase));

            if (canvasGroup != null)
            {
                animationSequence.Join(canvasGroup.DOFade(0f, Mathf.Max(0.01f, fadeOutDuration))
                    .SetEase(fadeOutEase));
            }

            animationSequence.OnComplete(SetHidden);
        }

        private void SetHidden()
        {
            if (canvasGroup == null)
            {
                return;
            }

            canvasGroup.alpha = 0f;
            canvasGroup.interactable = false;
            canvasGroup.blocksRaycasts = false;
        }

        private void KillAnimation()
        {
            if (animationSequence == null)
            {
                return;
            }

            animationSequence.Kill();
            animationSequence = null;
        }

        private void ResolveReferences()
        {
            // Only a truly null field is replaced, and an assigned reference is kept.
            if (ReferenceEquals(bannerRect, null))
            {
                bannerRect = transform as RectTransform;
            }

            if (ReferenceEquals(canvasGroup, null))
            {
                canvasGroup = GetComponent<CanvasGroup>();
            }

            // Unity's null test also catches a failed lookup, and adding a group gives the fades a
            // target.
            if (canvasGroup == null)
            {
                canvasGroup = gameObject.AddComponent<CanvasGroup>();
            }

            if (ReferenceEquals(dayText, null))
            {
                // First text found on this object or its children, inactive ones included.
                dayText = GetComponentInChildren<TextMeshProUGUI>(true);
            }
        }
    }
}
