// Stand-in for UnityEngine.EventSystems: the EventSystem, the pointer event data and the handler
// interfaces. No input module runs; whoever turns input into pointer events (the Player, tests)
// asks RaycastAll what lies under a screen point and calls the handlers. RaycastAll hits the
// enabled Graphics with raycastTarget under an enabled Canvas whose rect holds the point, unless
// a CanvasGroup above blocks raycasts; the topmost comes first: higher root-canvas sortingOrder,
// then later in hierarchy order.
using System;
using System.Collections.Generic;
using UnityEngine.UI;

namespace UnityEngine.EventSystems
{
    public interface IPointerClickHandler
    {
        void OnPointerClick(PointerEventData eventData);
    }

    public interface IPointerDownHandler
    {
        void OnPointerDown(PointerEventData eventData);
    }

    public interface IPointerUpHandler
    {
        void OnPointerUp(PointerEventData eventData);
    }

    public interface IPointerEnterHandler
    {
        void OnPointerEnter(PointerEventData eventData);
    }

    public interface IPointerExitHandler
    {
        void OnPointerExit(PointerEventData eventData);
    }

    public interface IBeginDragHandler
    {
        void OnBeginDrag(PointerEventData eventData);
    }

    public interface IDragHandler
    {
        void OnDrag(PointerEventData eventData);
    }

    public interface IEndDragHandler
    {
        void OnEndDrag(PointerEventData eventData);
    }

    public struct RaycastResult
    {
        public GameObject gameObject;
    }

    public class PointerEventData
    {
        public enum InputButton
        {
            Left,
            Right,
            Middle
        }

        public PointerEventData(EventSystem eventSystem)
        {
        }

        public Vector2 position { get; set; }
        public Vector2 delta { get; set; }
        public InputButton button { get; set; }
        public RaycastResult pointerCurrentRaycast { get; set; }
        public RaycastResult pointerPressRaycast { get; set; }

        /// <summary>The camera of the pressed object's root canvas; null for an overlay canvas.</summary>
        public Camera pressEventCamera
        {
            get
            {
                var canvases = this.pointerPressRaycast.gameObject != null ? this.pointerPressRaycast.gameObject.GetComponentsInParent<Canvas>() : new Canvas[0];
                var root = canvases.Length > 0 ? canvases[canvases.Length - 1] : null;
                return root != null && root.renderMode != RenderMode.ScreenSpaceOverlay ? root.worldCamera : null;
            }
        }
    }

    public class EventSystem : MonoBehaviour
    {
        private bool pointerOverObject;

        public static EventSystem current { get; set; }

        private void OnEnable() => current = this;

        private void OnDisable()
        {
            if (current == this)
            {
                current = null;
            }
        }

        /// <summary>Whether the last RaycastAll, made for the pointer, found a UI object.</summary>
        public bool IsPointerOverGameObject() => this.pointerOverObject;

        public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
        {
            var hits = new List<(GameObject gameObject, int order, int index)>();
            foreach (Graphic graphic in StandIn.World.FindObjects(typeof(Graphic), false))
            {
                var canvases = graphic.GetComponentsInParent<Canvas>();
                if (graphic.raycastTarget && graphic.isActiveAndEnabled && canvases.Length > 0 && canvases[0].isActiveAndEnabled
                    && RectTransformUtility.RectangleContainsScreenPoint(graphic.rectTransform, eventData.position, null)
                    && !Array.Exists(graphic.GetComponentsInParent<CanvasGroup>(), group => !group.blocksRaycasts))
                {
                    hits.Add((graphic.gameObject, canvases[canvases.Length - 1].sortingOrder, hits.Count));
                }
            }
            hits.Sort((a, b) => a.order != b.order ? b.order.CompareTo(a.order) : b.index.CompareTo(a.index));
            raycastResults.Clear();
            hits.ForEach(hit => raycastResults.Add(new RaycastResult { gameObject = hit.gameObject }));
            this.pointerOverObject = raycastResults.Count > 0;
        }
    }
}
