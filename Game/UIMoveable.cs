/*
 * Slides a UI rect from an offset start to a computed anchored position each time it is enabled,
 * then lets the user drag it. The target depends on the show position and, for the screen-based
 * positions, on the show mode. Pointer down stores the starting anchored and pointer positions.
 * Drag moves the rect by the pointer's travel since then. Pointer up ends the drag.
 */
using UnityEngine;
using UnityEngine.EventSystems;

[DisallowMultipleComponent]
[RequireComponent(typeof(RectTransform))]
public class UIMoveable : MonoBehaviour, IPointerDownHandler, IDragHandler, IPointerUpHandler
{
    [SerializeField]
    private EShowMode showMode;

    [SerializeField]
    private EShowPosition showPosition;

    [Header("Initial Movement")]
    [SerializeField]
    private Vector2 offsetStart = new(200f, 0f);

    [SerializeField]
    private float moveDuration = 0.5f;

    private readonly float Y_DISTANCE_ADD = 50f;
    private readonly float X_DISTANCE_ADD = 50f;

    private RectTransform rectTransform;

    private Vector2 targetPosition;
    private Vector2 startDragPosition;
    private Vector2 startPointerPosition;
    private bool isPointerDown = false;

    private void Awake() => rectTransform = GetComponent<RectTransform>();

    private void OnEnable()
    {
        // In Random mode both offsets are drawn from -50 to 50. Otherwise y is fixed at 50 and x
        // comes from offsetStart.x. For example, on a 1920-wide screen a non-random
        // LeftCenterScreen gives a target of (-760, 50) and a start of (-560, 50).
        var yValue = showMode == EShowMode.Random ? Random.Range(-Y_DISTANCE_ADD, Y_DISTANCE_ADD) : Y_DISTANCE_ADD;
        var xValue = showMode == EShowMode.Random ? Random.Range(-X_DISTANCE_ADD, X_DISTANCE_ADD) : offsetStart.x;

        if (showPosition == EShowPosition.OnSelf)
        {
            // OnSelf ignores the computed offsets and uses wherever the rect currently sits,
            // including a spot it was dragged to before being re-enabled.
            targetPosition = rectTransform.anchoredPosition;
            var start = targetPosition + offsetStart;
            rectTransform.anchoredPosition = start;
            StartCoroutine(MoveCoroutine(start, targetPosition, moveDuration));
        }
        else if (showPosition == EShowPosition.LeftCenterScreen)
        {
            targetPosition = new Vector2(-Screen.width / 2 + xValue, yValue);
            rectTransform.anchoredPosition = targetPosition + offsetStart;
            StartCoroutine(MoveCoroutine(rectTransform.anchoredPosition, targetPosition, moveDuration));
        }
        else if (showPosition == EShowPosition.RightCenterScreen)
        {
            targetPosition = new Vector2(Screen.width / 2 - xValue, yValue);
            rectTransform.anchoredPosition = targetPosition + offsetStart;
            StartCoroutine(MoveCoroutine(rectTransform.anchoredPosition, targetPosition, moveDuration));
        }
        else if (showPosition == EShowPosition.CenterScreen)
        {
            // Centred across the screen; only the y offset applies.
            targetPosition = Vector2.up * yValue;
            rectTransform.anchoredPosition = targetPosition + offsetStart;
            StartCoroutine(MoveCoroutine(rectTransform.anchoredPosition, targetPosition, moveDuration));
        }
    }

    /// <summary>
    /// Moves at a linear pace. The final assignment lands exactly on target because the last loop
    /// step stops short of 1. A duration of zero or less skips the loop and snaps straight there.
    /// </summary>
    private System.Collections.IEnumerator MoveCoroutine(Vector2 start, Vector2 target, float duration)
    {
        float elapsed = 0f;
        while (elapsed < duration)
        {
            rectTransform.anchoredPosition = Vector2.Lerp(start, target, elapsed / duration);
            elapsed += Time.deltaTime;
            yield return null;
        }
        rectTransform.anchoredPosition = target;
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        isPointerDown = true;
        startDragPosition = rectTransform.anchoredPosition;
        startPointerPosition = eventData.position;

        // The last sibling draws after its siblings, so the grabbed rect shows on top.
        transform.SetAsLastSibling();
    }

    public void OnDrag(PointerEventData eventData)
    {
        if (!isPointerDown) return;

        // Dividing the pixel delta by the world scale converts it into anchored units. At a scale
        // of 2, a 100-pixel drag moves the rect 50 units.
        Vector2 dragDelta = eventData.position - startPointerPosition;
        rectTransform.anchoredPosition = startDragPosition + new Vector2(
            dragDelta.x / transform.lossyScale.x,
            dragDelta.y / transform.lossyScale.y
        );
    }

    public void OnPointerUp(PointerEventData eventData) => isPointerDown = false;
}
