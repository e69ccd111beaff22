/*
 * Per-side inset in world units that shrinks a camera world rect, used by CameraManager to report
 * the usable visible area.
 */
using System;
using UnityEngine;

namespace JalleVik.ValviVik.CameraSystem
{
    [Serializable]
    public struct CameraViewportPadding
    {
        [Tooltip("Padding from the left side of the camera view in world units.")]
        public float Left;

        [Tooltip("Padding from the right side of the camera view in world units.")]
        public float Right;

        [Tooltip("Padding from the top of the camera view in world units.")]
        public float Top;

        [Tooltip("Padding from the bottom of the camera view in world units.")]
        public float Bottom;

        public static CameraViewportPadding Zero => default;

        public float Horizontal => Left + Right;
        public float Vertical   => Top  + Bottom;

        /// <summary>
        /// Example: Rect(-8, -5, 16, 10) with Left 1 and Top 2 becomes Rect(-7, -5, 15, 8). Top
        /// reduces the upper edge, and Bottom raises the lower edge.
        /// </summary>
        public Rect Apply(Rect worldRect)
        {
            worldRect.xMin += Left;
            worldRect.xMax -= Right;
            worldRect.yMin += Bottom;
            worldRect.yMax -= Top;
            return worldRect;
        }
    }
}
