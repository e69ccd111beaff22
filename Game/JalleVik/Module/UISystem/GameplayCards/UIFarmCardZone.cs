/*
 * Rebuilds one zone's card views from a list of card instances, then places them either at
 * caller-supplied anchored positions (Free mode) or along an arc (Fan mode). Refresh destroys the
 * old views through Clear, creates one view per card, hands each drag-drop component the
 * controller, and passes the previous refresh's instance ids to ApplyLayout. ApplyLayout uses
 * those ids to treat unseen cards as new, dealing them in from the deck point with a per-index
 * stagger. Fan tweens are sequences targeted at each card's RectTransform, so Clear and later
 * layouts can kill them. When a card settles, its drag-drop component captures the resting layout.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using FarmDesk.Gameplay.Feature.Card;
using JalleVik.AudioSystem;
using JalleVik.Framework.Core.AudioSystem;
using UnityEngine;

namespace JalleVik.Module.UISystem.GameplayCards
{
    /// <summary>
    /// Renders one farm-specific card collection. Zone-specific layout policy lives here.
    /// </summary>
    [DisallowMultipleComponent]
    [AddComponentMenu("FarmDesk/UISystem/UIFarmCardZone")]
    public class UIFarmCardZone : MonoBehaviour
    {
        [SerializeField] private UIFarmCardZoneType zoneType;
        [SerializeField] private UIFarmCard cardViewPrefab;
        [SerializeField] private UICardStack cardStackPrefab;
        [SerializeField] private RectTransform cardContainer;
        [SerializeField] private Vector3 cardLocalScale = Vector3.one;

        [Header("LAYOUT")]
        [SerializeField] private UIFarmCardZoneLayoutMode layoutMode;
        [SerializeField] private float fanCardSpacing = 120f;
        [SerializeField] private float fanMaxAngle = 28f;
        [SerializeField] private float fanArcHeight = 34f;
        [SerializeField] private float fanCenterYOffset;
        [SerializeField] private bool fanBringCenterCardsForward = true;

        [Header("ANIMATION")]
        [SerializeField] private bool animateLayout = true;
        [SerializeField] private float layoutAnimationDuration = 0.34f;
        [SerializeField] private float dealFromDeckDuration = 0.55f;
        [SerializeField] private float dealStagger = 0.06f;
        [SerializeField] private float dealStartScale = 0.18f;
        [SerializeField] private Ease layoutEase = Ease.OutBack;
        [SerializeField] private Ease dealEase = Ease.OutCubic;

        /// <summary>
        /// Views from the latest Refresh, in card order; the index sets each card's fan slot, deal
        /// delay and sibling order.
        /// </summary>
        private readonly List<UIFarmCard> spawnedCards = new List<UIFarmCard>();
        /// <summary>
        /// Instance ids from the last Refresh. Blank ids are never stored, so a card with one
        /// counts as new on every refresh.
        /// </summary>
        private readonly HashSet<string> previousCardIds = new HashSet<string>();

        public UIFarmCardZoneType ZoneType => zoneType;
        public RectTransform CardContainer => cardContainer;
        public UICardStack CardStackPrefab => cardStackPrefab;
        public IReadOnlyList<UIFarmCard> SpawnedCards => spawnedCards;

        public void Refresh(IReadOnlyList<CardInstance> cards, UIGameplayCards controller, IReadOnlyDictionary<string, Vector2> anchoredPositions = null)
        {
            // The set is copied before it is refilled below, because the copy decides which cards
            // are new. An early return leaves the set empty, so the next refresh deals every card
            // as new.
            HashSet<string> oldCardIds = new HashSet<string>(previousCardIds);
            previousCardIds.Clear();

            // Old views go even when the early return follows, so a null list or missing prefab
            // leaves the zone empty.
            Clear();

            if (cards == null || cardViewPrefab == null)
            {
                return;
            }

            Transform parent = cardContainer != null ? cardContainer : transform;
            for (int i = 0; i < cards.Count; i++)
            {
                CardInstance cardInstance = cards[i];
                if (!string.IsNullOrWhiteSpace(cardInstance?.InstanceId))
                {
                    previousCardIds.Add(cardInstance.InstanceId);
                }

                UIFarmCard cardView = Instantiate(cardViewPrefab, parent);
                cardView.transform.localScale = cardLocalScale;
                cardView.Setup(cardInstance);

                UIFarmCardDragDrop dragDrop = cardView.GetComponent<UIFarmCardDragDrop>();
                if (dragDrop != null)
                {
                    dragDrop.SetController(controller);
                }

                spawnedCards.Add(cardView);
            }

            // Passing the old ids here is what lets the fan layout tell dealt cards from cards
            // that only shift.
            ApplyLayout(anchoredPositions, controller, oldCardIds);
        }

        public bool ContainsScreenPoint(Vector2 screenPoint, Camera eventCamera)
        {
            // Falls back to this object's own transform; if that is not a RectTransform the check
            // is false.
            RectTransform target = cardContainer != null ? cardContainer : transform as RectTransform;
            return target != null && RectTransformUtility.RectangleContainsScreenPoint(target, screenPoint, eventCamera);
        }

        public bool TryGetLocalPoint(Vector2 screenPoint, Camera eventCamera, out Vector2 localPoint)
        {
            RectTransform target = cardContainer != null ? cardContainer : transform as RectTransform;
            if (target == null)
            {
                localPoint = default;
                return false;
            }

            return RectTransformUtility.ScreenPointToLocalPointInRectangle(target, screenPoint, eventCamera, out localPoint);
        }

        public void ApplyLayout(
            IReadOnlyDictionary<string, Vector2> anchoredPositions = null,
            UIGameplayCards controller = null,
            HashSet<string> oldCardIds = null)
        {
            // Any mode other than Free or Fan leaves the views where they were instantiated.
            if (layoutMode == UIFarmCardZoneLayoutMode.Free)
            {
                ApplyFreeLayout(anchoredPositions);
                return;
            }

            if (layoutMode != UIFarmCardZoneLayoutMode.Fan)
            {
                return;
            }

            int count = spawnedCards.Count;
            if (count == 0)
            {
                return;
            }

            // With 5 cards: centerIndex 2 and angleStep 28*2/4 = 14. Card 0 has fromCenter -2, x
            // -240, y fanCenterYOffset-34 and angle -28; card 2 sits at x 0, y fanCenterYOffset,
            // angle 0.
            float centerIndex = (count - 1) * 0.5f;
            float angleStep = count > 1 ? fanMaxAngle * 2f / (count - 1) : 0f;

            for (int i = 0; i < count; i++)
            {
                UIFarmCard cardView = spawnedCards[i];
                if (cardView == null)
                {
                    continue;
                }

                RectTransform rectTransform = cardView.transform as RectTransform;
                if (rectTransform == null)
                {
                    continue;
                }

                float fromCenter = i - centerIndex;
                // The count guard avoids dividing by a centerIndex of 0. The ratio runs from -1 to
                // 1, so the outermost cards drop by the full fanArcHeight.
                float normalizedPosition = count > 1 ? fromCenter / centerIndex : 0f;
                float x = fromCenter * fanCardSpacing;
                float y = fanCenterYOffset - Mathf.Abs(normalizedPosition) * fanArcHeight;
                // Measured from the centre, so a lone card stands upright.
                float angle = angleStep * fromCenter;

                // Anchor and pivot at bottom centre, so x and y are measured from the container's
                // bottom middle.
                rectTransform.anchorMin = new Vector2(0.5f, 0f);
                rectTransform.anchorMax = new Vector2(0.5f, 0f);
                rectTransform.pivot = new Vector2(0.5f, 0f);

                Vector2 targetPosition = new Vector2(x, y);
                // The negation turns a negative angle on the left into a positive z, so left cards
                // turn counterclockwise and the hand fans out.
                Quaternion targetRotation = Quaternion.Euler(0f, 0f, -angle);
                // When ApplyLayout is called without old ids, no card counts as new and none is
                // dealt.
                bool isNewCard = cardView.CardInstance != null && oldCardIds != null && !oldCardIds.Contains(cardView.CardInstance.InstanceId);
                if (animateLayout)
                {
                    AnimateCardToFan(rectTransform, targetPosition, targetRotation, isNewCard, i, controller);
                }
                else
                {
                    rectTransform.localScale = cardLocalScale;
                    rectTransform.anchoredPosition = targetPosition;
                    rectTransform.localRotation = targetRotation;
                    // Without animation the layout state is captured at once; the animated path
                    // captures it when the sequence completes.
                    cardView.GetComponent<UIFarmCardDragDrop>()?.CaptureLayoutState();
                }

                if (fanBringCenterCardsForward)
                {
                    // Cards nearer the middle request higher indices so they draw on top. With 5
                    // cards the clamped requests are 3,4,4,4,3, applied in order of i.
                    int siblingIndex = Mathf.RoundToInt(count - Mathf.Abs(fromCenter));
                    rectTransform.SetSiblingIndex(Mathf.Clamp(siblingIndex, 0, count - 1));
                }
            }
        }

        /// <summary>
        /// Cards whose id has no entry keep their current position, rotation and scale.
        /// </summary>
        private void ApplyFreeLayout(IReadOnlyDictionary<string, Vector2> anchoredPositions)
        {
            if (anchoredPositions == null)
            {
                return;
            }

            foreach (UIFarmCard cardView in spawnedCards)
            {
                if (cardView == null || cardView.CardInstance == null || !anchoredPositions.TryGetValue(cardView.CardInstance.InstanceId, out Vector2 position))
                {
                    continue;
                }

                RectTransform rectTransform = cardView.transform as RectTransform;
                if (rectTransform == null)
                {
                    continue;
                }

                rectTransform.anchoredPosition = position;
                rectTransform.localRotation = Quaternion.identity;
                rectTransform.localScale = cardLocalScale;
            }
        }

        public void Clear()
        {
            foreach (UIFarmCard cardView in spawnedCards)
            {
                if (cardView == null)
                {
                    continue;
                }

                // Sequences target this transform, so they are killed before the object is
                // destroyed.
                DOTween.Kill(cardView.transform);
                Destroy(cardView.gameObject);
            }

            spawnedCards.Clear();
        }

        private void AnimateCardToFan(
            RectTransform rectTransform,
            Vector2 targetPosition,
            Quaternion targetRotation,
            bool isNewCard,
            int index,
            UIGameplayCards controller)
        {
            // Stops a sequence left from an earlier layout so two tweens do not fight over the
            // card.
            DOTween.Kill(rectTransform);

            // Every card is staggered, not only new ones: index 3 with 0.06 waits 0.18 s.
            float delay = Mathf.Max(0f, dealStagger) * index;
            // The 0.01 floor keeps a zero or negative setting from producing a zero-length tween.
            float duration = Mathf.Max(0.01f, isNewCard ? dealFromDeckDuration : layoutAnimationDuration);

            // A new card snaps to the deck point, small and tilted, only if the controller can map
            // that point into the parent. Otherwise it tweens from where it spawned, still with
            // deal timing.
            if (isNewCard && controller != null && controller.TryGetDeckButtonPointIn(rectTransform.parent as RectTransform, out Vector2 deckPoint))
            {
                PlaySfx(SoundName.SOUND_EFFECT_MOVE_CARD);
                rectTransform.anchoredPosition = deckPoint;
                rectTransform.localScale = cardLocalScale * Mathf.Max(0.01f, dealStartScale);
                rectTransform.localRotation = Quaternion.Euler(0f, 0f, -18f);
            }

            Sequence sequence = DOTween.Sequence()
                .SetTarget(rectTransform)
                .SetDelay(delay);

            // The three tweens are joined so they run together. Only the position uses dealEase
            // for new cards.
            sequence.Join(rectTransform.DOAnchorPos(targetPosition, duration).SetEase(isNewCard ? dealEase : layoutEase));
            sequence.Join(rectTransform.DOLocalRotateQuaternion(targetRotation, duration).SetEase(layoutEase));
            sequence.Join(rectTransform.DOScale(cardLocalScale, duration).SetEase(layoutEase));
            // Capturing after completion makes the drag-drop component store the final resting
            // pose rather than a mid-tween one.
            sequence.OnComplete(() =>
            {
                rectTransform.GetComponent<UIFarmCardDragDrop>()?.CaptureLayoutState();
            });
        }

        private static void PlaySfx(SoundName soundName)
        {
            // With no AudioManager found the sound is silently skipped.
            LocatorService.GetMonoInstance<AudioManager>()?.PlaySFX((long)soundName);
        }
    }
}
