// Stand-in for UnityEngine.Camera, Ray and Plane: a camera is plain state over its transform and
// the Screen size; nothing renders. Camera.main is the first enabled camera tagged MainCamera, else
// the first enabled camera. ScreenPointToRay is the projection of an orthographic or perspective
// camera looking along its transform's forward.
using System;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public bool orthographic;
        public float orthographicSize = 5f;
        public float fieldOfView = 60f;

        public static Camera main
        {
            get
            {
                var cameras = Array.FindAll(FindObjectsByType<Camera>(FindObjectsSortMode.None), c => c.isActiveAndEnabled);
                return Array.Find(cameras, c => c.tag == "MainCamera") ?? (cameras.Length > 0 ? cameras[0] : null);
            }
        }

        public int pixelWidth => Screen.width;

        public int pixelHeight => Screen.height;

        public float aspect => this.pixelHeight > 0 ? (float)this.pixelWidth / this.pixelHeight : 1f;

        /// <summary>The ray from the camera through a screen point (pixels, origin bottom-left).</summary>
        public Ray ScreenPointToRay(Vector3 position)
        {
            var t = this.transform;
            var x = position.x / this.pixelWidth * 2f - 1f;
            var y = position.y / this.pixelHeight * 2f - 1f;
            if (this.orthographic)
            {
                var offset = t.right * (x * this.orthographicSize * this.aspect) + t.up * (y * this.orthographicSize);
                return new Ray(t.position + offset, t.forward);
            }
            var h = (float)Math.Tan(this.fieldOfView * 0.5f * Mathf.Deg2Rad);
            return new Ray(t.position, t.forward + t.right * (x * h * this.aspect) + t.up * (y * h));
        }
    }

    public struct Ray
    {
        public Vector3 origin;
        public Vector3 direction;

        public Ray(Vector3 origin, Vector3 direction)
        {
            this.origin = origin;
            this.direction = direction.normalized;
        }

        public Vector3 GetPoint(float distance) => this.origin + this.direction * distance;
    }

    public struct Plane
    {
        public Vector3 normal;
        public float distance;

        public Plane(Vector3 inNormal, Vector3 inPoint)
        {
            this.normal = inNormal.normalized;
            this.distance = -Dot(this.normal, inPoint);
        }

        /// <summary>Where the ray meets the plane; false when it runs parallel or the plane is behind it.</summary>
        public bool Raycast(Ray ray, out float enter)
        {
            var along = Dot(ray.direction, this.normal);
            enter = 0f;
            if (Mathf.Approximately(along, 0f))
            {
                return false;
            }
            enter = (-Dot(ray.origin, this.normal) - this.distance) / along;
            return enter > 0f;
        }

        private static float Dot(Vector3 a, Vector3 b) => a.x * b.x + a.y * b.y + a.z * b.z;
    }
}
