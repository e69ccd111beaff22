/*
 * Lets one card view be dragged to the pointer and dropped onto another card or onto empty space.
 * At drag start it records the card's parent, pose and sibling index, moves the pivot to the
 * centre without moving the card, and stops it blocking raycasts so the pointer can hit what lies
 * beneath. On release, the card under the pointer goes to the controller's TryStack. If that
 * fails, the controller may take an empty drop; otherwise the card is put back exactly as
 * recorded. The owner supplies the controller through SetController and the hand layout slot
 * through CaptureLayoutState; cards in hand also get a hover tint while not being dragged.
 */
using DG.Tweening;
using FarmDesk.Gameplay.Feature.Card;
using FarmDesk.Gameplay.Feature.Stacking;
using JalleVik.AudioSystem;
using JalleVik.Framework.Core.AudioSystem;
using UnityEngine;
using UnityEngine.EventSystems;

namespace JalleVik.Module.UISystem.GameplayCards
{
    [DisallowMultipleComponent]
    [RequireComponent(typeof(UIFarmCard))]
    [AddComponentMenu("FarmDesk/UISystem/UIFarmCardDragDrop")]
    public class UIFarmCardDragDrop :
        MonoBehaviour,
        IBeginDragHandler,
        IDragHandler,
        IEndDragHandler,
        IPointerEnterHandler,
        IPointerExitHandler
    {
        [SerializeField] private Color hoverBackgroundColor = Color.white;

        private UIFarmCard cardView;
        private UIGameplayCards controller;
        private RectTransform rectTransform;
        private CanvasGroup canvasGroup;
        /// <summary>
        /// Layout slot captured by CaptureLayoutState. Hand cards snap back to it at drag start, so
        /// a drag never begins from a tweened position.
        /// </summary>
        private Vector2 layoutAnchoredPosition;
        private Vector3 layoutLocalScale;
        /// <summary>
        /// Pre-drag state, written in OnBeginDrag and restored by RestorePosition after a failed
        /// drop.
        /// </summary>
        private Transform originalParent;
        private Vector2 originalAnchoredPosition;
        private Quaternion originalLocalRotation;
        private Vector3 originalLocalScale;
        private Vector2 originalPivot;
        private int originalSiblingIndex;
        /// <summary>
        /// While true, hover tinting is refused.
        /// </summary>
        private bool isDragging;
        private bool isHovering;
        private void Awake()
        {
            cardView = GetComponent<UIFarmCard>();
            rectTransform = transform as RectTransform;
            // A CanvasGroup is added when missing, because the drag handlers toggle blocksRaycasts
            // on it.
            canvasGroup = GetComponent<CanvasGroup>();
            if (canvasGroup == null)
            {
                canvasGroup = gameObject.AddComponent<CanvasGroup>();
            }
        }

        public void SetController(UIGameplayCards viewController)
        {
            controller = viewController;
        }

        public void CaptureLayoutState()
        {
            if (rectTransform == null)
            {
                rectTransform = transform as RectTransform;
            }

            if (rectTransform == null)
            {
                return;
            }

            layoutAnchoredPosition = rectTransform.anchoredPosition;
            layoutLocalScale = rectTransform.localScale;
        }

        public void OnBeginDrag(PointerEventData eventData)
        {
            if (rectTransform == null)
            {
                return;
            }

            isDragging = true;
            // Stops tweens on the rect so none fights the pointer-following below.
            DOTween.Kill(rectTransform);
            // Removes any hover tint before the card moves.
            ClearHover();
            if (cardView?.CardInstance?.Zone == CardZone.Hand)
            {
                rectTransform.anchoredPosition = layoutAnchoredPosition;
                rectTransform.localScale = layoutLocalScale;
            }

            originalParent = transform.parent;
            originalAnchoredPosition = rectTransform.anchoredPosition;
            originalLocalRotation = rectTransform.localRotation;
            originalLocalScale = rectTransform.localScale;
            originalPivot = rectTransform.pivot;
            originalSiblingIndex = transform.GetSiblingIndex();
            // A centred pivot makes MoveToPointer put the card's centre under the pointer.
            SetPivotKeepPosition(new Vector2(0.5f, 0.5f));
            // Without this, the drop raycast would hit the dragged card itself instead of what
            // lies beneath it.
            canvasGroup.blocksRaycasts = false;
            // Drawn above its siblings while dragged.
            transform.SetAsLastSibling();
            PlaySfx(SoundName.SOUND_EFFECT_POPUP_OPEN);
            MoveToPointer(eventData);
        }

        public void OnDrag(PointerEventData eventData)
        {
            if (rectTransform == null)
            {
                return;
            }

            MoveToPointer(eventData);
        }

        public void OnEndDrag(PointerEventData eventData)
        {
            // Raycasts are re-enabled first. The drop target comes from the raycast the event
            // system made while this card was still transparent to it.
            isDragging = false;
            canvasGroup.blocksRaycasts = true;
            UIFarmCard targetCard = FindDropTarget(eventData);
            // No controller, no card under the pointer, or the card itself all count as a failed
            // stack.
            StackResult result = controller != null && targetCard != null && targetCard != cardView
                ? controller.TryStack(cardView, targetCard)
                : StackResult.Fail("No target card.");

            // An empty drop is tried only after stacking fails. When the controller takes it, the
            // card is not restored.
            if (!result.IsSuccess && controller != null && controller.TryHandleEmptyDrop(cardView, eventData))
            {
                return;
            }

            // After a successful stack the card is left as the controller placed it.
            if (!result.IsSuccess)
            {
                PlaySfx(SoundName.SOUND_EFFECT_POPUP_CLOSE);
                RestorePosition();
            }
        }

        public void OnPointerEnter(PointerEventData eventData)
        {
            if (!CanHover())
            {
                return;
            }

            isHovering = true;
            cardView?.SetBackgroundColor(hoverBackgroundColor);
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            ClearHover();
        }

        private UIFarmCard FindDropTarget(PointerEventData eventData)
        {
            if (eventData == null || eventData.pointerCurrentRaycast.gameObject == null)
            {
                return null;
            }

            // Searching parents lets a hit on the icon or label resolve to its card.
            return eventData.pointerCurrentRaycast.gameObject.GetComponentInParent<UIFarmCard>();
        }

        private void RestorePosition()
        {
            if (originalParent != null)
            {
                // Reparented before the sibling index is restored, because that index belongs to
                // the original parent.
                transform.SetParent(originalParent, false);
            }

            transform.SetSiblingIndex(originalSiblingIndex);
            if (rectTransform != null)
            {
                // The pivot is restored before the anchored position, because the anchored
                // position is measured at the pivot.
                rectTransform.pivot = originalPivot;
                rectTransform.anchoredPosition = originalAnchoredPosition;
                rectTransform.localRotation = originalLocalRotation;
                rectTransform.localScale = originalLocalScale;
            }
        }

        private bool CanHover()
        {
            if (isDragging || rectTransform == null || cardView?.CardInstance == null)
            {
                return false;
            }

            // Only cards in hand react to hover.
            return cardView.CardInstance.Zone == CardZone.Hand;
        }

        private void ClearHover()
        {
            if (!isHovering && cardView == null)
            {
                return;
            }

            isHovering = false;
            // Refresh repaints the type-based background, which removes the hover tint.
            cardView?.Refresh();
        }

        private void MoveToPointer(PointerEventData eventData)
        {
            if (eventData == null || rectTransform?.parent is not RectTransform parentRect)
            {
                return;
            }

            // The pressEventCamera is null for overlay canvases, which this conversion expects.
            // The return value is ignored, so localPoint is used as computed.
            RectTransformUtility.ScreenPointToLocalPointInRectangle(
                parentRect,
                eventData.position,
                eventData.pressEventCamera,
                out Vector2 localPoint);
            rectTransform.anchoredPosition = localPoint;
        }

        private void SetPivotKeepPosition(Vector2 pivot)
        {
            if (rectTransform == null || rectTransform.pivot == pivot)
            {
                return;
            }

            // Changing the pivot keeps the anchored position, so the rect shifts. On a 200 by 100
            // rect going from (0, 0) to (0.5, 0.5), it moves by (-100, -50) local units, and the
            // offset below moves it back.
            Vector3 position = rectTransform.TransformPoint(rectTransform.rect.center);
            rectTransform.pivot = pivot;
            // Changing the pivot moves the rect on screen around the same position; adding back
            // how far its centre moved keeps it in place.
            Vector3 offset = position - rectTransform.TransformPoint(rectTransform.rect.center);
            rectTransform.position += offset;
        }

        private static void PlaySfx(SoundName soundName)
        {
            // Plays nothing when no audio manager is registered.
            LocatorService.GetMonoInstance<AudioManager>()?.PlaySFX((long)soundName);
        }
    }
}
