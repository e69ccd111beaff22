// Stand-in for UnityEngine.Transform: parent, ordered children, and local position, rotation and
// scale kept as plain values. World values are composed through the parents (position, rotation
// and scale, no skew). Enumerating a Transform gives its children.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        internal Transform parentTransform;
        internal List<Transform> children = new List<Transform>();
        internal Vector3 localPositionValue;
        private Quaternion localRotationValue = Quaternion.identity;
        private Vector3 localScaleValue = Vector3.one;

        internal override bool ReceivesMessages => false;

        // ---- Hierarchy --------------------------------------------------------------------------

        /// <summary>Setting the parent keeps the world position, like SetParent(value, true).</summary>
        public Transform parent
        {
            get => this.parentTransform;
            set => this.SetParent(value, true);
        }

        public Transform root
        {
            get
            {
                var t = this;
                while (t.parentTransform != null)
                {
                    t = t.parentTransform;
                }
                return t;
            }
        }

        public void SetParent(Transform parent) => this.SetParent(parent, true);

        /// <summary>
        /// Moves this object under parent (or to the root of its scene for null), last among its
        /// siblings. With worldPositionStays the world position, rotation and scale are kept;
        /// otherwise the local values are.
        /// </summary>
        public void SetParent(Transform parent, bool worldPositionStays)
        {
            if (ReferenceEquals(parent, this.parentTransform) || this.IsDestroyed)
            {
                return;
            }
            for (var p = parent; p != null; p = p.parentTransform)
            {
                if (ReferenceEquals(p, this))
                {
                    Debug.LogError("SetParent: " + this.name + " cannot be parented to itself or to one of its children");
                    return;
                }
            }
            var go = this.owner;
            var was = StandIn.World.IsRunning(go);
            var worldPosition = this.position;
            var worldRotation = this.rotation;
            var worldScale = this.lossyScale;
            var scene = go.OwnerScene;
            this.Detach();
            if (parent != null)
            {
                this.AttachRaw(parent);
            }
            else
            {
                StandIn.World.AddRoot(go, scene);
            }
            if (worldPositionStays)
            {
                this.rotation = worldRotation;
                // The new local scale is worked out per axis from the lossy scales, ignoring
                // rotation; Unity works from the world matrix, so under a rotated, non-uniformly
                // scaled parent its result differs from this one.
                var parentScale = parent != null ? parent.lossyScale : Vector3.one;
                this.localScaleValue = new Vector3(Divide(worldScale.x, parentScale.x), Divide(worldScale.y, parentScale.y), Divide(worldScale.z, parentScale.z));
                this.position = worldPosition;
            }
            StandIn.World.RunningChanged(go, was);
        }

        private static float Divide(float a, float b) => b == 0f ? a : a / b;

        /// <summary>Takes the object out of its parent's children or its scene's roots, with no messages.</summary>
        internal void Detach()
        {
            if (this.parentTransform != null)
            {
                this.parentTransform.children.Remove(this);
                this.parentTransform = null;
            }
            else
            {
                StandIn.World.RemoveRoot(this.owner);
            }
        }

        /// <summary>Adds this (detached) transform as the last child of parent, with no messages.</summary>
        internal void AttachRaw(Transform parent)
        {
            this.parentTransform = parent;
            parent.children.Add(this);
        }

        /// <summary>Takes the place of another transform of the same object (Transform to RectTransform).</summary>
        internal void TakeOverFrom(Transform old)
        {
            this.parentTransform = old.parentTransform;
            if (old.parentTransform != null)
            {
                var siblings = old.parentTransform.children;
                siblings[siblings.IndexOf(old)] = this;
            }
            this.children = old.children;
            old.children = new List<Transform>();
            foreach (var child in this.children)
            {
                child.parentTransform = this;
            }
            this.localRotationValue = old.localRotationValue;
            this.localScaleValue = old.localScaleValue;
        }

        private IList Siblings => this.parentTransform != null ? (IList)this.parentTransform.children : this.owner.rootScene?.Roots;

        public int GetSiblingIndex()
        {
            var siblings = this.Siblings;
            if (siblings == null)
            {
                return 0;
            }
            return this.parentTransform != null ? siblings.IndexOf(this) : siblings.IndexOf(this.owner);
        }

        /// <summary>Moves this object to the index among its siblings (clamped).</summary>
        public void SetSiblingIndex(int index)
        {
            var siblings = this.Siblings;
            if (siblings == null)
            {
                return;
            }
            object item = this.parentTransform != null ? (object)this : this.owner;
            siblings.Remove(item);
            index = Mathf.Clamp(index, 0, siblings.Count);
            siblings.Insert(index, item);
        }

        public void SetAsLastSibling() => this.SetSiblingIndex(int.MaxValue);

        /// <summary>Finds a child by name, or a descendant by a path of names separated by '/'; inactive ones too.</summary>
        public Transform Find(string n)
        {
            if (n == null)
            {
                return null;
            }
            var current = this;
            foreach (var part in n.Split('/'))
            {
                if (part.Length == 0)
                {
                    continue;
                }
                Transform next = null;
                foreach (var child in current.children)
                {
                    if (child.owner.name == part)
                    {
                        next = child;
                        break;
                    }
                }
                if (next == null)
                {
                    return null;
                }
                current = next;
            }
            return current;
        }

        /// <summary>True when this is parent or lies below it.</summary>
        public bool IsChildOf(Transform parent)
        {
            if (parent == null)
            {
                return false;
            }
            for (var t = this; t != null; t = t.parentTransform)
            {
                if (ReferenceEquals(t, parent))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>The children at the time of the call, in sibling order.</summary>
        public IEnumerator GetEnumerator() => this.children.ToArray().GetEnumerator();

        internal IEnumerable<Transform> SelfAndDescendants()
        {
            yield return this;
            foreach (var child in this.children.ToArray())
            {
                foreach (var t in child.SelfAndDescendants())
                {
                    yield return t;
                }
            }
        }

        // ---- Local values -----------------------------------------------------------------------

        public virtual Vector3 localPosition
        {
            get => this.localPositionValue;
            set => this.localPositionValue = value;
        }

        public Quaternion localRotation
        {
            get => this.localRotationValue;
            set => this.localRotationValue = Normalize(value);
        }

        public Vector3 localScale
        {
            get => this.localScaleValue;
            set => this.localScaleValue = value;
        }

        public Vector3 localEulerAngles
        {
            get => NormalizeAngles(this.localRotationValue.eulerAngles);
            set => this.localRotationValue = Quaternion.Euler(value);
        }

        // ---- World values -----------------------------------------------------------------------

        public Vector3 position
        {
            get => this.parentTransform == null ? this.localPosition : this.parentTransform.TransformPoint(this.localPosition);
            set => this.localPosition = this.parentTransform == null ? value : this.parentTransform.InverseTransformPoint(value);
        }

        public Quaternion rotation
        {
            get => this.parentTransform == null ? this.localRotationValue : Multiply(this.parentTransform.rotation, this.localRotationValue);
            set => this.localRotation = this.parentTransform == null ? value : Multiply(Inverse(this.parentTransform.rotation), value);
        }

        public Vector3 eulerAngles
        {
            get => NormalizeAngles(this.rotation.eulerAngles);
            set => this.rotation = Quaternion.Euler(value);
        }

        /// <summary>The product of the local scales up to the root.</summary>
        public Vector3 lossyScale => this.parentTransform == null ? this.localScaleValue : Vector3.Scale(this.parentTransform.lossyScale, this.localScaleValue);

        public Vector3 right => Rotate(this.rotation, Vector3.right);

        public Vector3 up => Rotate(this.rotation, Vector3.up);

        public Vector3 forward => Rotate(this.rotation, Vector3.forward);

        /// <summary>A point from this transform's local space to world space.</summary>
        public Vector3 TransformPoint(Vector3 position)
        {
            var p = this.localPosition + Rotate(this.localRotationValue, Vector3.Scale(this.localScaleValue, position));
            return this.parentTransform == null ? p : this.parentTransform.TransformPoint(p);
        }

        public Vector3 TransformPoint(float x, float y, float z) => this.TransformPoint(new Vector3(x, y, z));

        /// <summary>A point from world space to this transform's local space.</summary>
        public Vector3 InverseTransformPoint(Vector3 position)
        {
            var p = this.parentTransform == null ? position : this.parentTransform.InverseTransformPoint(position);
            p = Rotate(Inverse(this.localRotationValue), p - this.localPosition);
            return new Vector3(Divide(p.x, this.localScaleValue.x), Divide(p.y, this.localScaleValue.y), Divide(p.z, this.localScaleValue.z));
        }

        public Vector3 InverseTransformPoint(float x, float y, float z) => this.InverseTransformPoint(new Vector3(x, y, z));

        // ---- Quaternion helpers (the stand-in's Quaternion keeps only its data) -----------------

        internal static Quaternion Multiply(Quaternion a, Quaternion b) => new Quaternion(
            a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
            a.w * b.y + a.y * b.w + a.z * b.x - a.x * b.z,
            a.w * b.z + a.z * b.w + a.x * b.y - a.y * b.x,
            a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);

        internal static Quaternion Inverse(Quaternion q) => new Quaternion(-q.x, -q.y, -q.z, q.w);

        internal static Vector3 Rotate(Quaternion q, Vector3 v)
        {
            if (q.x == 0f && q.y == 0f && q.z == 0f)
            {
                return v;
            }
            // v' = v + 2w(q x v) + 2(q x (q x v))
            var cx = q.y * v.z - q.z * v.y;
            var cy = q.z * v.x - q.x * v.z;
            var cz = q.x * v.y - q.y * v.x;
            var ccx = q.y * cz - q.z * cy;
            var ccy = q.z * cx - q.x * cz;
            var ccz = q.x * cy - q.y * cx;
            return new Vector3(v.x + 2f * (q.w * cx + ccx), v.y + 2f * (q.w * cy + ccy), v.z + 2f * (q.w * cz + ccz));
        }

        private static Quaternion Normalize(Quaternion q)
        {
            var m = Mathf.Sqrt(q.x * q.x + q.y * q.y + q.z * q.z + q.w * q.w);
            return m < 1E-06f ? Quaternion.identity : new Quaternion(q.x / m, q.y / m, q.z / m, q.w / m);
        }

        private static Vector3 NormalizeAngles(Vector3 a) => new Vector3(NormalizeAngle(a.x), NormalizeAngle(a.y), NormalizeAngle(a.z));

        private static float NormalizeAngle(float a)
        {
            a %= 360f;
            if (a < 0f)
            {
                a += 360f;
            }
            return Mathf.Abs(a - 360f) < 1E-04f || Mathf.Abs(a) < 1E-04f ? 0f : a;
        }
    }
}
