/*
 * Shows a list of card instances as one panel that the player drags as a whole. Setup destroys the
 * views from any earlier call, creates one view per card under the container and turns off each
 * view's own drag component, so only the panel moves. Dragging moves the panel by the pointer
 * delta in canvas units. On release the controller checks the board zone: outside it, the panel
 * tweens back to where the drag began; otherwise the controller gets the panel under its root
 * instance id. The first spawned card is the reference point for reading and aligning the stack's
 * position.
 */
using System.Collections.Generic;
using DG.Tweening;
using FarmDesk.Gameplay.Feature.Card;
using JalleVik.AudioSystem;
using JalleVik.Framework.Core.AudioSystem;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;

namespace JalleVik.Module.UISystem.GameplayCards
{
    [DisallowMultipleComponent]
    [AddComponentMenu("FarmDesk/UISystem/UICardStack")]
    public class UICardStack : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        [SerializeField] private TextMeshProUGUI headerText;
        /// <summary>
        /// When unassigned, card views are parented to this object's own transform.
        /// </summary>
        [SerializeField] private RectTransform cardContainer;
        [SerializeField] private UIFarmCard cardViewPrefab;
        /// <summary>
        /// Applied to every spawned view, overriding the prefab's scale.
        /// </summary>
        [SerializeField] private Vector3 cardLocalScale = Vector3.one;
        /// <summary>
        /// Clamped to at least 0.01 seconds when the return tween is built.
        /// </summary>
        [SerializeField] private float returnDuration = 0.25f;
        [SerializeField] private Ease returnEase = Ease.OutBack;

        /// <summary>
        /// Same order as the cards passed to Setup, so index 0 is the primary card used for
        /// alignment.
        /// </summary>
        private readonly List<UIFarmCard> spawnedCards = new List<UIFarmCard>();
        private UIGameplayCards controller;
        /// <summary>
        /// Passed back to the controller when a drop is accepted, identifying which board stack
        /// this panel is.
        /// </summary>
        private string rootInstanceId;
        private RectTransform rectTransform;
        /// <summary>
        /// Falls back to casting the transform while the cached value is unset, such as before
        /// Awake has run.
        /// </summary>
        public RectTransform RectTransform => rectTransform != null ? rectTransform : transform as RectTransform;
        public IReadOnlyList<UIFarmCard> SpawnedCards => spawnedCards;

        /// <summary>
        /// Recorded at drag start and used as the return tween's destination.
        /// </summary>
        private Vector2 dragStartAnchoredPosition;

        private void Awake()
        {
            rectTransform = transform as RectTransform;
        }

        /// <summary>
        /// Controller and id are stored before the early return. With null cards or no prefab, the
        /// stack is left empty and the header keeps its previous text.
        /// </summary>
        public void Setup(string stackRootInstanceId, IReadOnlyList<CardInstance> cards, UIGameplayCards stackController)
        {
            rootInstanceId = stackRootInstanceId;
            controller = stackController;
            Clear();

            if (cards == null || cardViewPrefab == null)
            {
                return;
            }

            Transform parentTransform = cardContainer != null ? cardContainer : transform;

            foreach (CardInstance card in cards)
            {
                UIFarmCard cardView = Instantiate(cardViewPrefab, parentTransform);
                cardView.transform.localScale = cardLocalScale;
                cardView.Setup(card);

                // Individual card dragging is turned off so pointer drags go to the stack panel
                // instead.
                UIFarmCardDragDrop dragDrop = cardView.GetComponent<UIFarmCardDragDrop>();
                if (dragDrop != null)
                {
                    dragDrop.enabled = false;
                }

                spawnedCards.Add(cardView);
            }

            RefreshHeader(cards);
        }

        public void OnBeginDrag(PointerEventData eventData)
        {
            if (RectTransform != null)
            {
                // Stops a return tween still in flight, so the recorded start is where the panel
                // actually is.
                RectTransform.DOKill();
                dragStartAnchoredPosition = RectTransform.anchoredPosition;
            }

            // Bring this stack to front
            transform.SetAsLastSibling();
        }

        public void OnDrag(PointerEventData eventData)
        {
            RectTransform targetRectTransform = RectTransform;
            if (targetRectTransform == null)
            {
                return;
            }

            // The delta is in screen pixels, so it is divided by the canvas scale. With a scale
            // factor of 2, a 10 pixel move shifts the panel 5 units.
            targetRectTransform.anchoredPosition += eventData.delta / GetCanvasScaleFactor();
        }

        public void OnEndDrag(PointerEventData eventData)
        {
            RectTransform targetRectTransform = RectTransform;
            if (targetRectTransform == null)
            {
                return;
            }

            // With no controller this check is skipped and the drop counts as accepted, so the
            // panel stays where it was released.
            if (controller != null && !controller.IsInsideBoardZone(eventData))
            {
                // Targeting the rect lets DOKill in OnBeginDrag cancel this tween if a new drag
                // starts mid-return.
                targetRectTransform.DOAnchorPos(dragStartAnchoredPosition, Mathf.Max(0.01f, returnDuration), false)
                    .SetEase(returnEase)
                    .SetTarget(targetRectTransform);
                PlaySfx(SoundName.SOUND_EFFECT_POPUP_CLOSE);
                return;
            }

            controller?.SetBoardStackPosition(rootInstanceId, this);
            PlaySfx(SoundName.SOUND_EFFECT_CLICK_BUTTON);
        }

        /// <summary>
        /// Linear scan over the spawned views. A null card returns false rather than matching a
        /// view whose card is unset.
        /// </summary>
        public bool ContainsCard(CardInstance card)
        {
            if (card == null)
            {
                return false;
            }

            foreach (UIFarmCard cardView in spawnedCards)
            {
                if (cardView?.CardInstance == card)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Shifts the whole panel by the gap between the primary card's centre and the target, both
        /// in parentRect's space. A centre at (100, 50) with target (120, 40) moves the panel by
        /// (20, -10).
        /// </summary>
        public void AlignPrimaryCardCenterTo(RectTransform parentRect, Vector2 targetLocalPoint)
        {
            RectTransform targetRectTransform = RectTransform;
            if (targetRectTransform == null || parentRect == null)
            {
                return;
            }

            if (!TryGetPrimaryCardCenterIn(parentRect, out Vector2 currentLocalPoint))
            {
                return;
            }

            targetRectTransform.anchoredPosition += targetLocalPoint - currentLocalPoint;
        }

        /// <summary>
        /// Converts the first card's rect centre to world space, then to a screen point, then into
        /// parentRect's local space. Returns false when there are no cards or the first view is
        /// gone.
        /// </summary>
        public bool TryGetPrimaryCardCenterIn(RectTransform parentRect, out Vector2 localPoint)
        {
            localPoint = default;
            if (parentRect == null || spawnedCards.Count == 0 || spawnedCards[0] == null)
            {
                return false;
            }

            RectTransform cardRectTransform = spawnedCards[0].transform as RectTransform;
            if (cardRectTransform == null)
            {
                return false;
            }

            Vector3 worldCenter = cardRectTransform.TransformPoint(cardRectTransform.rect.center);
            return RectTransformUtility.ScreenPointToLocalPointInRectangle(
                parentRect,
                RectTransformUtility.WorldToScreenPoint(GetCanvasCamera(), worldCenter),
                GetCanvasCamera(),
                out localPoint);
        }

        private void RefreshHeader(IReadOnlyList<CardInstance> cards)
        {
            if (headerText == null)
            {
                return;
            }

            // Shows the card count over a fixed 7; three cards read "3/7".
            headerText.SetText("{0}/{1}", cards != null ? cards.Count : 0, 7);
        }

        /// <summary>
        /// Destroy only removes objects at the end of the frame, but the list is emptied now, so
        /// lookups stop seeing the old views at once.
        /// </summary>
        private void Clear()
        {
            for (int i = 0; i < spawnedCards.Count; i++)
            {
                UIFarmCard cardView = spawnedCards[i];
                if (cardView != null)
                {
                    Destroy(cardView.gameObject);
                }
            }

            spawnedCards.Clear();
        }

        private float GetCanvasScaleFactor()
        {
            // The canvas is looked up on every call rather than cached.
            Canvas canvas = GetComponentInParent<Canvas>();
            return canvas != null ? canvas.scaleFactor : 1f;
        }

        private Camera GetCanvasCamera()
        {
            Canvas canvas = GetComponentInParent<Canvas>();
            // Screen space overlay canvases need a null camera for RectTransformUtility
            // conversions.
            return canvas != null && canvas.renderMode != RenderMode.ScreenSpaceOverlay ? canvas.worldCamera : null;
        }

        private static void PlaySfx(SoundName soundName)
        {
            // Plays nothing when no audio manager is registered.
            LocatorService.GetMonoInstance<AudioManager>()?.PlaySFX((long)soundName);
        }
    }
}
