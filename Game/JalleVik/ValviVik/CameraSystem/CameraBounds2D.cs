/*
 * Optional axis-aligned XY rectangle that clamps a position. Min and Max are per-axis limits, and
 * z passes through untouched.
 */
using System;
using UnityEngine;

namespace JalleVik.ValviVik.CameraSystem
{
    [Serializable]
    public struct CameraBounds2D
    {
        public bool Enabled;
        public Vector2 Min;
        public Vector2 Max;

        public static CameraBounds2D Disabled => new CameraBounds2D
        {
            Enabled = false,
            Min = Vector2.zero,
            Max = Vector2.zero
        };

        public Vector3 Clamp(Vector3 position)
        {
            // Disabled bounds return the position unchanged, so Disabled can be assigned instead
            // of a huge rectangle.
            if (!Enabled) return position;

            position.x = Mathf.Clamp(position.x, Min.x, Max.x);
            position.y = Mathf.Clamp(position.y, Min.y, Max.y);
            return position;
        }
    }
}
