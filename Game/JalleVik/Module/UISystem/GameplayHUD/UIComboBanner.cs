/*
 * Shows a timed banner for a scored combo. Show takes a Data snapshot, toggles the combo and
 * momentum rows, fills the texts and replaces the previous fruit-slot and momentum-point clones
 * with fresh copies of their prefabs. It then forces the layouts and plays a fade-and-scale
 * sequence. Layouts are rebuilt once at once and again at the end of the frame, and any earlier
 * coroutine or sequence is stopped first, so a new Show replaces the previous one. After the
 * sequence ends the object stays active and is hidden only by alpha zero.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using DG.Tweening;
using FarmDesk.Gameplay.Feature.Card;
using FarmDesk.Gameplay.Feature.Scoring;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace JalleVik.Module.UISystem.GameplayHUD
{
    [DisallowMultipleComponent]
    [AddComponentMenu("FarmDesk/UISystem/UIComboBanner")]
    public class UIComboBanner : MonoBehaviour
    {
        /// <summary>
        /// Values for one Show call, read while building the banner and not kept afterwards.
        /// </summary>
        public class Data
        {
            public ComboType ComboType;
            public string ComboName;
            public float ComboMultiplier;
            /// <summary>
            /// Null gives no fruit slots, and None entries are skipped rather than shown as empty
            /// slots.
            /// </summary>
            public IReadOnlyList<FruitType> Fruits;
            /// <summary>
            /// Sets both how many momentum points are created and whether the momentum row is
            /// shown; zero or below hides the row and creates no points.
            /// </summary>
            public int MomentumLevel;
            public float MomentumMultiplier;
            /// <summary>
            /// Negative payouts display as 0.
            /// </summary>
            public int Payout;
            /// <summary>
            /// May be null, in which case each slot gets a null sprite and its Setup disables the
            /// image.
            /// </summary>
            public Func<FruitType, Sprite> GetFruitIcon;
        }

        [SerializeField]
        private TextMeshProUGUI comboNameText;

        [SerializeField]
        private TextMeshProUGUI comboMultiplierText;

        [SerializeField]
        private TextMeshProUGUI momentumMultiplierText;

        [SerializeField]
        private TextMeshProUGUI payoutText;

        [SerializeField]
        private CanvasGroup canvasGroup;

        [SerializeField]
        private RectTransform comboHorizontal;

        [SerializeField]
        private RectTransform momentumHorizontal;

        [SerializeField]
        private UIComboBannerFruitSlot fruitSlotPrefab;

        [SerializeField]
        private RectTransform fruitSlotContainer;

        [SerializeField]
        private UIMomentumPoint momentumPointPrefab;

        [SerializeField]
        private RectTransform momentumPointContainer;

        [SerializeField]
        private float fadeInDuration = 0.18f;

        [SerializeField]
        private float holdDuration = 3f;

        [SerializeField]
        private float fadeOutDuration = 0.28f;

        [SerializeField]
        private Ease showEase = Ease.OutBack;

        [SerializeField]
        private Ease hideEase = Ease.InQuad;

        /// <summary>
        /// Clones made by the last Show, destroyed at the start of the next one; the prefabs
        /// themselves never enter these lists.
        /// </summary>
        private readonly List<UIComboBannerFruitSlot> fruitSlots = new List<UIComboBannerFruitSlot>();
        private readonly List<UIMomentumPoint> momentumPoints = new List<UIMomentumPoint>();

        private Sequence animationSequence;
        /// <summary>
        /// Pending end-of-frame layout pass, kept so a second Show can stop the first before
        /// starting its own.
        /// </summary>
        private Coroutine rebuildLayoutCoroutine;
        /// <summary>
        /// Resting scale captured once in Awake; every Show animates relative to it.
        /// </summary>
        private Vector3 initialScale;

        private void Awake()
        {
            // ReferenceEquals skips Unity's overloaded null test, so only a truly null field
            // triggers the lookup; the check below uses the Unity test and also treats a destroyed
            // group as missing.
            if (ReferenceEquals(canvasGroup, null))
            {
                canvasGroup = GetComponent<CanvasGroup>();
            }

            initialScale = transform.localScale;

            if (canvasGroup != null)
            {
                canvasGroup.alpha = 0f;
                canvasGroup.interactable = false;
                canvasGroup.blocksRaycasts = false;
            }
        }

        private void OnDisable()
        {
            KillAnimation();
        }

        private void OnDestroy()
        {
            KillAnimation();
        }

        /// <summary>
        /// The object is activated first because StartCoroutine fails on an inactive object, and
        /// the slots are built before the layouts are forced and the animation starts.
        /// </summary>
        public void Show(Data data)
        {
            gameObject.SetActive(true);

            // The combo row appears only from Pair upward in the enum order; reordering
            // ComboType changes which combos show it.
            var showCombo = data.ComboType >= ComboType.Pair;
            // Level 3 shows the row, a formatted multiplier and three points; level 0 hides the
            // row and blanks its text.
            var showMomentum = data.MomentumLevel > 0;

            if (comboHorizontal != null)
            {
                comboHorizontal.gameObject.SetActive(showCombo);
            }

            if (momentumHorizontal != null)
            {
                momentumHorizontal.gameObject.SetActive(showMomentum);
            }

            comboNameText?.SetText(data.ComboName ?? string.Empty);
            comboMultiplierText?.SetText(FormatMultiplier(data.ComboMultiplier));
            momentumMultiplierText?.SetText(showMomentum ? FormatMultiplier(data.MomentumMultiplier) : string.Empty);
            payoutText?.SetText("{0}", Mathf.Max(0, data.Payout));

            RebuildFruitSlots(data);
            RebuildMomentumPoints(data.MomentumLevel);
            // Destroy removes old clones only after the current update, so this immediate pass may
            // still lay them out; the end-of-frame pass runs once they are gone.
            RebuildLayouts();
            RebuildLayoutsNextFrame();
            PlayShowAnimation();
        }

        private void PlayShowAnimation()
        {
            // Killing without completing skips the previous OnComplete, and the start values below
            // are then set directly.
            KillAnimation();

            if (ReferenceEquals(canvasGroup, null))
            {
                canvasGroup = GetComponent<CanvasGroup>();
            }

            // Pops from 92% of the resting scale to full size while fading in; with defaults a run
            // is 0.18 s in, 3 s hold and 0.28 s out, 3.46 s in all.
            transform.localScale = initialScale * 0.92f;
            if (canvasGroup != null)
            {
                canvasGroup.alpha = 0f;
                canvasGroup.interactable = false;
                canvasGroup.blocksRaycasts = false;
            }

            // Independent update keeps the banner animating when Time.timeScale is zero or slowed.
            animationSequence = DOTween.Sequence().SetUpdate(true);
            animationSequence.Append(transform.DOScale(initialScale, fadeInDuration).SetEase(showEase));

            if (canvasGroup != null)
            {
                animationSequence.Join(canvasGroup.DOFade(1f, fadeInDuration).SetEase(Ease.OutQuad));
            }

            animationSequence.AppendInterval(Mathf.Max(0f, holdDuration));

            if (canvasGroup != null)
            {
                animationSequence.Append(canvasGroup.DOFade(0f, fadeOutDuration).SetEase(hideEase));
            }
            else
            {
                // Without a group the interval keeps the same timing, and the scale tween below
                // joins it.
                animationSequence.AppendInterval(fadeOutDuration);
            }

            // Join attaches to the last appended step, so this shrink to 98% runs alongside the
            // fade-out or the interval.
            animationSequence.Join(transform.DOScale(initialScale * 0.98f, fadeOutDuration).SetEase(hideEase));
            // Only the input flags are reset here; the fade leaves alpha at zero and the object
            // stays active.
            animationSequence.OnComplete(() =>
            {
                if (canvasGroup == null)
                {
                    return;
                }

                canvasGroup.interactable = false;
                canvasGroup.blocksRaycasts = false;
            });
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

        private void RebuildFruitSlots(Data data)
        {
            // Old clones are cleared before the early return, so a Show without fruits still
            // removes the previous slots.
            Clear(fruitSlots);

            if (fruitSlotPrefab == null || data.Fruits == null)
            {
                return;
            }

            // Falls back to the prefab's own parent, so a template placed in the hierarchy can
            // serve as the prefab.
            var parent = fruitSlotContainer != null ? fruitSlotContainer : fruitSlotPrefab.transform.parent;

            foreach (var fruit in data.Fruits)
            {
                if (fruit == FruitType.None)
                {
                    continue;
                }

                var slot = Instantiate(fruitSlotPrefab, parent);
                slot.gameObject.SetActive(true);
                slot.Setup(fruit, data.GetFruitIcon?.Invoke(fruit));
                fruitSlots.Add(slot);
            }

            // A template sitting under the same parent is hidden, so only the clones appear in the
            // row.
            if (fruitSlotPrefab.transform.IsChildOf(parent))
            {
                fruitSlotPrefab.gameObject.SetActive(false);
            }
        }

        private void RebuildMomentumPoints(int momentumLevel)
        {
            Clear(momentumPoints);

            if (momentumPointPrefab == null)
            {
                return;
            }

            var parent = momentumPointContainer != null ? momentumPointContainer : momentumPointPrefab.transform.parent;

            // Each point is created already lit: level 4 gives four lit points, and a negative
            // level gives none.
            for (var i = 0; i < Mathf.Max(0, momentumLevel); i++)
            {
                var point = Instantiate(momentumPointPrefab, parent);
                point.gameObject.SetActive(true);
                point.SetActiveState(true);
                momentumPoints.Add(point);
            }

            if (momentumPointPrefab.transform.IsChildOf(parent))
            {
                momentumPointPrefab.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Entries Unity reports as null, such as ones already destroyed with a parent, are skipped
        /// before the list is emptied.
        /// </summary>
        private static void Clear<T>(List<T> items) where T : MonoBehaviour
        {
            foreach (var item in items)
            {
                if (item != null)
                {
                    Destroy(item.gameObject);
                }
            }

            items.Clear();
        }

        private void RebuildLayouts()
        {
            // Inner containers are rebuilt first so their sizes settle, then the canvas updates,
            // then the outer rows are rebuilt again so they size around the new children.
            ForceRebuild(comboHorizontal);
            ForceRebuild(momentumHorizontal);
            ForceRebuild(fruitSlotContainer);
            ForceRebuild(momentumPointContainer);
            Canvas.ForceUpdateCanvases();
            ForceRebuild(comboHorizontal);
            ForceRebuild(momentumHorizontal);
        }

        private void RebuildLayoutsNextFrame()
        {
            // Only one pending pass is kept, so a rapid second Show replaces the first.
            if (rebuildLayoutCoroutine != null)
            {
                StopCoroutine(rebuildLayoutCoroutine);
            }

            rebuildLayoutCoroutine = StartCoroutine(RebuildLayoutsAtEndOfFrame());
        }

        private IEnumerator RebuildLayoutsAtEndOfFrame()
        {
            yield return new WaitForEndOfFrame();
            RebuildLayouts();
            // Cleared so the next Show finds no finished coroutine to stop.
            rebuildLayoutCoroutine = null;
        }

        private static void ForceRebuild(RectTransform rectTransform)
        {
            if (rectTransform == null)
            {
                return;
            }

            LayoutRebuilder.ForceRebuildLayoutImmediate(rectTransform);
        }

        private static string FormatMultiplier(float value)
        {
            // Up to two decimals with a dot in every locale: 1.5 gives "x1.5", 2 gives "x2" and
            // 1.256 gives "x1.26".
            return "x" + value.ToString("0.##", CultureInfo.InvariantCulture);
        }
    }
}
