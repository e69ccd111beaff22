/*
 * Settings for one effect spawn, read by VFXManager for timing and by VFXInstance for placement.
 * Start from Default, At or Follow rather than new VFXSpawnOptions(): a plain struct has zero
 * Scale and an all-zero Rotation, and AutoReturn is false.
 */
using System;
using UnityEngine;

namespace JalleVik.ValviVik.VFXSystem
{
    [Serializable]
    public struct VFXSpawnOptions
    {
        public Vector3 Position;
        public Quaternion Rotation;
        public Vector3 Scale;
        public Transform Parent;
        public bool FollowParent;
        public bool UseLocalSpace;

        /// <summary>
        /// 0 means VFXManager estimates the lifetime from the particle systems. The Min attributes
        /// clamp only values set in the Inspector.
        /// </summary>
        [Min(0f)] public float Lifetime;
        /// <summary>
        /// Added to the lifetime as extra wait before the instance returns. It does not postpone
        /// the start of play.
        /// </summary>
        [Min(0f)] public float Delay;
        public bool AutoReturn;

        public static VFXSpawnOptions Default => new VFXSpawnOptions
        {
            Position = Vector3.zero,
            Rotation = Quaternion.identity,
            Scale = Vector3.one,
            Parent = null,
            FollowParent = false,
            UseLocalSpace = false,
            Lifetime = 0f,
            Delay = 0f,
            AutoReturn = true
        };

        public static VFXSpawnOptions At(Vector3 position)
        {
            VFXSpawnOptions options = Default;
            options.Position = position;
            return options;
        }

        /// <summary>
        /// The effect is parented in local space and also tracked in LateUpdate. There Position is
        /// added to the parent's world position without rotation, so a parent that rotates does not
        /// turn the offset.
        /// </summary>
        public static VFXSpawnOptions Follow(Transform parent, Vector3 localPosition = default)
        {
            VFXSpawnOptions options = Default;
            options.Parent = parent;
            options.Position = localPosition;
            options.FollowParent = true;
            options.UseLocalSpace = true;
            return options;
        }
    }
}
