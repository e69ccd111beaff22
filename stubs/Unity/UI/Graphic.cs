// Stand-in for UnityEngine.UI's Graphic and Image: a colour and the flags the
// stand-in raycast (EventSystem.RaycastAll) reads; an Image adds its sprite and fill settings.
// Nothing is drawn.
namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public abstract class Graphic : MonoBehaviour
    {
        public Color color = Color.white;
        public bool raycastTarget = true;
        public Material material;

        public RectTransform rectTransform => (RectTransform)this.transform;
    }

    public class Image : Graphic
    {
        public enum Type
        {
            Simple,
            Sliced,
            Tiled,
            Filled
        }

        public enum FillMethod
        {
            Horizontal,
            Vertical,
            Radial90,
            Radial180,
            Radial360
        }

        public enum OriginHorizontal
        {
            Left,
            Right
        }

        public Sprite sprite;
        public Type type;
        public FillMethod fillMethod = FillMethod.Radial360;
        public int fillOrigin;
        public bool preserveAspect;

        [SerializeField] private float m_FillAmount = 1f;

        /// <summary>Kept within 0..1.</summary>
        public float fillAmount
        {
            get => this.m_FillAmount;
            set => this.m_FillAmount = Mathf.Clamp01(value);
        }
    }
}
