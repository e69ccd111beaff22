// Stand-in for UnityEngine.RectTransform: a Transform placed by anchors, pivot, anchored position
// and size delta inside its parent's rect, with Unity's geometry: the rect's size is the parent's
// size times (anchorMax - anchorMin) plus sizeDelta, and the pivot sits at anchoredPosition from
// the anchor reference point (the anchors interpolated by the pivot).
using System;

namespace UnityEngine
{
    public class RectTransform : Transform
    {
        private Vector2 anchorMinValue = new Vector2(0.5f, 0.5f);
        private Vector2 anchorMaxValue = new Vector2(0.5f, 0.5f);
        private Vector2 pivotValue = new Vector2(0.5f, 0.5f);
        private Vector2 sizeDeltaValue = new Vector2(100f, 100f);
        private Vector2 anchoredPositionValue;

        public Vector2 anchorMin
        {
            get => this.anchorMinValue;
            set => this.anchorMinValue = value;
        }

        public Vector2 anchorMax
        {
            get => this.anchorMaxValue;
            set => this.anchorMaxValue = value;
        }

        public Vector2 pivot
        {
            get => this.pivotValue;
            set => this.pivotValue = value;
        }

        public Vector2 sizeDelta
        {
            get => this.sizeDeltaValue;
            set => this.sizeDeltaValue = value;
        }

        /// <summary>The pivot's position relative to the anchor reference point.</summary>
        public Vector2 anchoredPosition
        {
            get => this.anchoredPositionValue;
            set => this.anchoredPositionValue = value;
        }

        /// <summary>The lower left corner relative to the lower left anchor.</summary>
        public Vector2 offsetMin
        {
            get => this.anchoredPositionValue - this.sizeDeltaValue * this.pivotValue;
            set
            {
                var offset = value - this.offsetMin;
                this.sizeDeltaValue -= offset;
                this.anchoredPositionValue += offset * (Vector2.one - this.pivotValue);
            }
        }

        /// <summary>The upper right corner relative to the upper right anchor.</summary>
        public Vector2 offsetMax
        {
            get => this.anchoredPositionValue + this.sizeDeltaValue * (Vector2.one - this.pivotValue);
            set
            {
                var offset = value - this.offsetMax;
                this.sizeDeltaValue += offset;
                this.anchoredPositionValue += offset * this.pivotValue;
            }
        }

        /// <summary>The rectangle in local space: origin at the pivot.</summary>
        public Rect rect
        {
            get
            {
                var size = this.Size;
                return new Rect(-this.pivotValue.x * size.x, -this.pivotValue.y * size.y, size.x, size.y);
            }
        }

        private Rect ParentRect => this.parentTransform is RectTransform parentRect ? parentRect.rect : new Rect(0f, 0f, 0f, 0f);

        private Vector2 Size
        {
            get
            {
                var parentSize = this.ParentRect.size;
                return new Vector2(
                    parentSize.x * (this.anchorMaxValue.x - this.anchorMinValue.x) + this.sizeDeltaValue.x,
                    parentSize.y * (this.anchorMaxValue.y - this.anchorMinValue.y) + this.sizeDeltaValue.y);
            }
        }

        /// <summary>The anchor reference point in the parent's local space.</summary>
        private Vector2 AnchorReference
        {
            get
            {
                var parentRect = this.ParentRect;
                return new Vector2(
                    parentRect.x + parentRect.width * Mathf.LerpUnclamped(this.anchorMinValue.x, this.anchorMaxValue.x, this.pivotValue.x),
                    parentRect.y + parentRect.height * Mathf.LerpUnclamped(this.anchorMinValue.y, this.anchorMaxValue.y, this.pivotValue.y));
            }
        }

        /// <summary>The pivot's position in the parent's space, derived from the anchors and anchoredPosition.</summary>
        public override Vector3 localPosition
        {
            get
            {
                var reference = this.AnchorReference;
                return new Vector3(reference.x + this.anchoredPositionValue.x, reference.y + this.anchoredPositionValue.y, this.localPositionValue.z);
            }
            set
            {
                var reference = this.AnchorReference;
                this.anchoredPositionValue = new Vector2(value.x - reference.x, value.y - reference.y);
                this.localPositionValue.z = value.z;
            }
        }

        /// <summary>The rect's corners in local space: bottom left, top left, top right, bottom right.</summary>
        public void GetLocalCorners(Vector3[] fourCornersArray)
        {
            if (fourCornersArray == null || fourCornersArray.Length < 4)
            {
                Debug.LogError("Calling GetLocalCorners with an array that is null or has less than 4 elements.");
                return;
            }
            var r = this.rect;
            fourCornersArray[0] = new Vector3(r.xMin, r.yMin, 0f);
            fourCornersArray[1] = new Vector3(r.xMin, r.yMax, 0f);
            fourCornersArray[2] = new Vector3(r.xMax, r.yMax, 0f);
            fourCornersArray[3] = new Vector3(r.xMax, r.yMin, 0f);
        }

        /// <summary>The rect's corners in world space, in the order of GetLocalCorners.</summary>
        public void GetWorldCorners(Vector3[] fourCornersArray)
        {
            this.GetLocalCorners(fourCornersArray);
            if (fourCornersArray == null || fourCornersArray.Length < 4)
            {
                return;
            }
            for (var i = 0; i < 4; i++)
            {
                fourCornersArray[i] = this.TransformPoint(fourCornersArray[i]);
            }
        }

        /// <summary>Copies the layout values of another RectTransform (used by Instantiate).</summary>
        internal void CopyLayoutFrom(RectTransform other)
        {
            this.anchorMinValue = other.anchorMinValue;
            this.anchorMaxValue = other.anchorMaxValue;
            this.pivotValue = other.pivotValue;
            this.sizeDeltaValue = other.sizeDeltaValue;
            this.anchoredPositionValue = other.anchoredPositionValue;
        }
    }
}
