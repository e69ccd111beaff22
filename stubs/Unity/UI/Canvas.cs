// Stand-in for UnityEngine.Canvas, CanvasGroup, RenderMode and RectTransformUtility. Nothing is
// drawn: UI world space is screen pixels, because a root canvas (one with no canvas above it)
// places itself over the whole screen when enabled, whatever its render mode. The cameras passed
// to RectTransformUtility are therefore not needed and are ignored.
namespace UnityEngine
{
    public enum RenderMode
    {
        ScreenSpaceOverlay,
        ScreenSpaceCamera,
        WorldSpace
    }

    [RequireComponent(typeof(RectTransform))]
    public sealed class Canvas : Behaviour
    {
        public RenderMode renderMode;
        public int sortingOrder;
        public float planeDistance = 100f;
        public Camera worldCamera;

        /// <summary>No CanvasScaler scales the stand-in's canvases.</summary>
        public float scaleFactor = 1f;

        /// <summary>Layouts are not computed, so there is nothing to bring up to date.</summary>
        public static void ForceUpdateCanvases()
        {
        }

        private void OnEnable()
        {
            var rect = (RectTransform)this.transform;
            if (rect.parent == null || rect.parent.GetComponentInParent<Canvas>() == null)
            {
                rect.sizeDelta = new Vector2(Screen.width, Screen.height);
                rect.localScale = Vector3.one;
                rect.rotation = Quaternion.identity;
                rect.position = new Vector3(Screen.width / 2f, Screen.height / 2f, 0f);
            }
        }
    }

    /// <summary>Draws nothing here; Unity's UI objects carry one.</summary>
    public sealed class CanvasRenderer : Component
    {
    }

    /// <summary>Fades and locks a part of the UI: interactable gates Selectables and blocksRaycasts the stand-in raycast below it.</summary>
    public sealed class CanvasGroup : Behaviour
    {
        public float alpha = 1f;
        public bool interactable = true;
        public bool blocksRaycasts = true;
    }

    public static class RectTransformUtility
    {
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            localPoint = rect.InverseTransformPoint(new Vector3(screenPoint.x, screenPoint.y, rect.position.z));
            return true;
        }

        public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint, Camera cam) =>
            ScreenPointToLocalPointInRectangle(rect, screenPoint, cam, out var local) && rect.rect.Contains(local);

        public static Vector2 WorldToScreenPoint(Camera cam, Vector3 worldPoint) => new Vector2(worldPoint.x, worldPoint.y);
    }
}

namespace UnityEngine.UI
{
    /// <summary>Layout groups are not part of the stand-in, so a rebuild leaves the rects as they are.</summary>
    public static class LayoutRebuilder
    {
        public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot)
        {
        }
    }
}
