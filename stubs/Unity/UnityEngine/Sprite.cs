// Stand-in for UnityEngine's Sprite, Texture and Texture2D: named blank images with a size; a
// `.png` file under Resources loads as one of these.
namespace UnityEngine
{
    public class Texture : Object
    {
        public virtual int width { get; set; } = 1;
        public virtual int height { get; set; } = 1;
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
        }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; } = new Texture2D(1, 1);
        public Rect rect => new Rect(0f, 0f, this.texture.width, this.texture.height);
        public Vector2 pivot { get; private set; } = new Vector2(0.5f, 0.5f);
        public float pixelsPerUnit { get; private set; } = 100f;
        public Bounds bounds => new Bounds(Vector3.zero, new Vector3(this.texture.width / this.pixelsPerUnit, this.texture.height / this.pixelsPerUnit, 0f));

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f)
        {
            return new Sprite { texture = texture, pivot = pivot, pixelsPerUnit = pixelsPerUnit };
        }
    }

    [System.Serializable]
    public struct Bounds
    {
        public Vector3 center;
        public Vector3 size;

        public Bounds(Vector3 center, Vector3 size)
        {
            this.center = center;
            this.size = size;
        }

        public Vector3 extents => this.size * 0.5f;
        public Vector3 min => this.center - this.extents;
        public Vector3 max => this.center + this.extents;
    }
}
