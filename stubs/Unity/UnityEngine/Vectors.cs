// Stand-in for UnityEngine's value types: vectors, colours, quaternions, rects.
using System;

namespace UnityEngine
{
    [Serializable]
    public struct Vector2 : IEquatable<Vector2>
    {
        public float x;
        public float y;

        public Vector2(float x, float y) { this.x = x; this.y = y; }

        public static Vector2 zero => new Vector2(0f, 0f);
        public static Vector2 one => new Vector2(1f, 1f);
        public static Vector2 up => new Vector2(0f, 1f);
        public static Vector2 down => new Vector2(0f, -1f);
        public static Vector2 right => new Vector2(1f, 0f);
        public static Vector2 left => new Vector2(-1f, 0f);

        public float magnitude => Mathf.Sqrt(this.x * this.x + this.y * this.y);
        public float sqrMagnitude => this.x * this.x + this.y * this.y;
        public Vector2 normalized { get { var m = this.magnitude; return m > 1E-05f ? this / m : zero; } }

        public static Vector2 Lerp(Vector2 a, Vector2 b, float t) { t = Mathf.Clamp01(t); return new Vector2(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t); }
        public static Vector2 LerpUnclamped(Vector2 a, Vector2 b, float t) => new Vector2(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t);
        public static float Distance(Vector2 a, Vector2 b) => (a - b).magnitude;
        public static Vector2 ClampMagnitude(Vector2 v, float max) => v.sqrMagnitude > max * max ? v.normalized * max : v;

        public static Vector2 operator +(Vector2 a, Vector2 b) => new Vector2(a.x + b.x, a.y + b.y);
        public static Vector2 operator -(Vector2 a, Vector2 b) => new Vector2(a.x - b.x, a.y - b.y);
        public static Vector2 operator -(Vector2 a) => new Vector2(-a.x, -a.y);
        public static Vector2 operator *(Vector2 a, float d) => new Vector2(a.x * d, a.y * d);
        public static Vector2 operator *(float d, Vector2 a) => new Vector2(a.x * d, a.y * d);
        public static Vector2 operator *(Vector2 a, Vector2 b) => new Vector2(a.x * b.x, a.y * b.y);
        public static Vector2 operator /(Vector2 a, float d) => new Vector2(a.x / d, a.y / d);
        public static bool operator ==(Vector2 a, Vector2 b) => (a - b).sqrMagnitude < 9.99999944E-11f;
        public static bool operator !=(Vector2 a, Vector2 b) => !(a == b);
        public static implicit operator Vector3(Vector2 v) => new Vector3(v.x, v.y, 0f);
        public static implicit operator Vector2(Vector3 v) => new Vector2(v.x, v.y);

        public bool Equals(Vector2 other) => this.x == other.x && this.y == other.y;
        public override bool Equals(object obj) => obj is Vector2 v && this.Equals(v);
        public override int GetHashCode() => HashCode.Combine(this.x, this.y);
        public override string ToString() => $"({this.x:F2}, {this.y:F2})";
    }

    [Serializable]
    public struct Vector3 : IEquatable<Vector3>
    {
        public float x;
        public float y;
        public float z;

        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
        public Vector3(float x, float y) { this.x = x; this.y = y; this.z = 0f; }

        public static Vector3 zero => new Vector3(0f, 0f, 0f);
        public static Vector3 one => new Vector3(1f, 1f, 1f);
        public static Vector3 up => new Vector3(0f, 1f, 0f);
        public static Vector3 down => new Vector3(0f, -1f, 0f);
        public static Vector3 right => new Vector3(1f, 0f, 0f);
        public static Vector3 left => new Vector3(-1f, 0f, 0f);
        public static Vector3 forward => new Vector3(0f, 0f, 1f);
        public static Vector3 back => new Vector3(0f, 0f, -1f);

        public float magnitude => Mathf.Sqrt(this.x * this.x + this.y * this.y + this.z * this.z);
        public float sqrMagnitude => this.x * this.x + this.y * this.y + this.z * this.z;
        public Vector3 normalized { get { var m = this.magnitude; return m > 1E-05f ? this / m : zero; } }

        public static Vector3 Lerp(Vector3 a, Vector3 b, float t) { t = Mathf.Clamp01(t); return LerpUnclamped(a, b, t); }
        public static Vector3 LerpUnclamped(Vector3 a, Vector3 b, float t) => new Vector3(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t, a.z + (b.z - a.z) * t);
        public static float Distance(Vector3 a, Vector3 b) => (a - b).magnitude;
        public static Vector3 Scale(Vector3 a, Vector3 b) => new Vector3(a.x * b.x, a.y * b.y, a.z * b.z);

        /// <summary>
        /// Runs Mathf.SmoothDamp once per axis, so maxSpeed caps each axis on its own and overshoot
        /// is checked per axis. Unity's Vector3.SmoothDamp caps the length of the whole offset and
        /// checks overshoot along the direction to the target, so diagonal moves with a finite
        /// maxSpeed can differ.
        /// </summary>
        public static Vector3 SmoothDamp(Vector3 current, Vector3 target, ref Vector3 currentVelocity, float smoothTime, float maxSpeed, float deltaTime)
        {
            var vx = currentVelocity.x;
            var vy = currentVelocity.y;
            var vz = currentVelocity.z;
            var result = new Vector3(
                Mathf.SmoothDamp(current.x, target.x, ref vx, smoothTime, maxSpeed, deltaTime),
                Mathf.SmoothDamp(current.y, target.y, ref vy, smoothTime, maxSpeed, deltaTime),
                Mathf.SmoothDamp(current.z, target.z, ref vz, smoothTime, maxSpeed, deltaTime));
            currentVelocity = new Vector3(vx, vy, vz);
            return result;
        }

        public static Vector3 SmoothDamp(Vector3 current, Vector3 target, ref Vector3 currentVelocity, float smoothTime) =>
            SmoothDamp(current, target, ref currentVelocity, smoothTime, Mathf.Infinity, Time.deltaTime);

        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator -(Vector3 a) => new Vector3(-a.x, -a.y, -a.z);
        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
        public static Vector3 operator *(float d, Vector3 a) => new Vector3(a.x * d, a.y * d, a.z * d);
        public static Vector3 operator /(Vector3 a, float d) => new Vector3(a.x / d, a.y / d, a.z / d);
        public static bool operator ==(Vector3 a, Vector3 b) => (a - b).sqrMagnitude < 9.99999944E-11f;
        public static bool operator !=(Vector3 a, Vector3 b) => !(a == b);

        public bool Equals(Vector3 other) => this.x == other.x && this.y == other.y && this.z == other.z;
        public override bool Equals(object obj) => obj is Vector3 v && this.Equals(v);
        public override int GetHashCode() => HashCode.Combine(this.x, this.y, this.z);
        public override string ToString() => $"({this.x:F2}, {this.y:F2}, {this.z:F2})";
    }

    [Serializable]
    public struct Vector2Int : IEquatable<Vector2Int>
    {
        public int x;
        public int y;

        public Vector2Int(int x, int y) { this.x = x; this.y = y; }

        public static Vector2Int zero => new Vector2Int(0, 0);
        public static Vector2Int one => new Vector2Int(1, 1);

        public static bool operator ==(Vector2Int a, Vector2Int b) => a.x == b.x && a.y == b.y;
        public static bool operator !=(Vector2Int a, Vector2Int b) => !(a == b);
        public static implicit operator Vector2(Vector2Int v) => new Vector2(v.x, v.y);

        public bool Equals(Vector2Int other) => this == other;
        public override bool Equals(object obj) => obj is Vector2Int v && this == v;
        public override int GetHashCode() => HashCode.Combine(this.x, this.y);
        public override string ToString() => $"({this.x}, {this.y})";
    }

    [Serializable]
    public struct Vector4
    {
        public float x;
        public float y;
        public float z;
        public float w;

        public Vector4(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }
    }

    [Serializable]
    public struct Color : IEquatable<Color>
    {
        public float r;
        public float g;
        public float b;
        public float a;

        public Color(float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }
        public Color(float r, float g, float b) : this(r, g, b, 1f) { }

        public static Color white => new Color(1f, 1f, 1f, 1f);
        public static Color clear => new Color(0f, 0f, 0f, 0f);
        public static Color red => new Color(1f, 0f, 0f, 1f);
        public static Color blue => new Color(0f, 0f, 1f, 1f);

        public static Color Lerp(Color a, Color b, float t) { t = Mathf.Clamp01(t); return LerpUnclamped(a, b, t); }
        public static Color LerpUnclamped(Color a, Color b, float t) => new Color(a.r + (b.r - a.r) * t, a.g + (b.g - a.g) * t, a.b + (b.b - a.b) * t, a.a + (b.a - a.a) * t);

        public static Color operator *(Color a, float d) => new Color(a.r * d, a.g * d, a.b * d, a.a * d);
        public static Color operator *(Color a, Color b) => new Color(a.r * b.r, a.g * b.g, a.b * b.b, a.a * b.a);
        public static Color operator +(Color a, Color b) => new Color(a.r + b.r, a.g + b.g, a.b + b.b, a.a + b.a);
        public static bool operator ==(Color a, Color b) => a.Equals(b);
        public static bool operator !=(Color a, Color b) => !a.Equals(b);

        /// <summary>
        /// Each channel is compared with Mathf.Approximately here. Unity's Color.Equals compares
        /// the four channels exactly, and only its == operator allows a small difference.
        /// </summary>
        public bool Equals(Color other) => Mathf.Approximately(this.r, other.r) && Mathf.Approximately(this.g, other.g) && Mathf.Approximately(this.b, other.b) && Mathf.Approximately(this.a, other.a);
        public override bool Equals(object obj) => obj is Color c && this.Equals(c);
        public override int GetHashCode() => HashCode.Combine(this.r, this.g, this.b, this.a);
        public override string ToString() => $"RGBA({this.r:F3}, {this.g:F3}, {this.b:F3}, {this.a:F3})";
    }

    [Serializable]
    public struct Quaternion
    {
        public float x;
        public float y;
        public float z;
        public float w;

        public Quaternion(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }

        public static Quaternion identity => new Quaternion(0f, 0f, 0f, 1f);

        /// <summary>The Euler angles the quaternion was made from (kept as given).</summary>
        public Vector3 eulerAngles
        {
            // Angles come out between -180 and 180, with the y angle between -90 and 90. Unity's
            // eulerAngles gives each angle in the range 0 to 360, so 270 there is -90 here.
            get
            {
                var sinZ = 2f * (this.w * this.z + this.x * this.y);
                var cosZ = 1f - 2f * (this.y * this.y + this.z * this.z);
                var sinX = 2f * (this.w * this.x + this.y * this.z);
                var cosX = 1f - 2f * (this.x * this.x + this.y * this.y);
                var sinY = Mathf.Clamp(2f * (this.w * this.y - this.z * this.x), -1f, 1f);
                return new Vector3(Mathf.Atan2(sinX, cosX) * Mathf.Rad2Deg, (float)Math.Asin(sinY) * Mathf.Rad2Deg, Mathf.Atan2(sinZ, cosZ) * Mathf.Rad2Deg);
            }
        }

        /// <summary>
        /// The half-angle terms are combined in another order than Unity's, which rotates about z,
        /// then x, then y. With a single non-zero angle both agree, but the terms mixing z with x
        /// or y differ in sign, so Euler(30, 0, 40) gives another rotation than in Unity.
        /// </summary>
        public static Quaternion Euler(float x, float y, float z)
        {
            var cx = Mathf.Cos(x * Mathf.Deg2Rad / 2f); var sx = Mathf.Sin(x * Mathf.Deg2Rad / 2f);
            var cy = Mathf.Cos(y * Mathf.Deg2Rad / 2f); var sy = Mathf.Sin(y * Mathf.Deg2Rad / 2f);
            var cz = Mathf.Cos(z * Mathf.Deg2Rad / 2f); var sz = Mathf.Sin(z * Mathf.Deg2Rad / 2f);
            return new Quaternion(sx * cy * cz - cx * sy * sz, cx * sy * cz + sx * cy * sz, cx * cy * sz - sx * sy * cz, cx * cy * cz + sx * sy * sz);
        }

        public static Quaternion Euler(Vector3 euler) => Euler(euler.x, euler.y, euler.z);
    }

    [Serializable]
    public struct Rect
    {
        public float x;
        public float y;
        public float width;
        public float height;

        public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }

        public static Rect zero => new Rect(0f, 0f, 0f, 0f);
        /// <summary>Setting an edge moves only that edge; the opposite one stays.</summary>
        public float xMin { get => this.x; set { this.width += this.x - value; this.x = value; } }
        public float yMin { get => this.y; set { this.height += this.y - value; this.y = value; } }
        public float xMax { get => this.x + this.width; set => this.width = value - this.x; }
        public float yMax { get => this.y + this.height; set => this.height = value - this.y; }
        public Vector2 size => new Vector2(this.width, this.height);
        public Vector2 center => new Vector2(this.x + this.width / 2f, this.y + this.height / 2f);
        public Vector2 min => new Vector2(this.xMin, this.yMin);
        public Vector2 max => new Vector2(this.xMax, this.yMax);

        public bool Contains(Vector2 point) => point.x >= this.xMin && point.x < this.xMax && point.y >= this.yMin && point.y < this.yMax;
    }
}
