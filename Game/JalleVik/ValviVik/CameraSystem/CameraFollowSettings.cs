/*
 * Per-follow settings: world offset from the target, damping time for SmoothDamp, and which axes
 * track the target while the others keep the camera's current value.
 */
using System;
using UnityEngine;

namespace JalleVik.ValviVik.CameraSystem
{
    [Serializable]
    public struct CameraFollowSettings
    {
        public Vector3 Offset;
        [Min(0f)] public float SmoothTime;
        public bool FollowX;
        public bool FollowY;
        public bool FollowZ;

        public static CameraFollowSettings Default => new CameraFollowSettings
        {
            Offset = new Vector3(0f, 0f, -10f),
            SmoothTime = 0.12f,
            FollowX = true,
            FollowY = true,
            FollowZ = false
        };
    }
}
