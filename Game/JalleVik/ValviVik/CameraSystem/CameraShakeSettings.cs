/*
 * Shake parameters with two presets. Small is weaker, shorter and slightly slower than Medium.
 * CameraManager clamps these values again, so negative inspector values are treated as zero.
 */
using System;
using UnityEngine;

namespace JalleVik.ValviVik.CameraSystem
{
    [Serializable]
    public struct CameraShakeSettings
    {
        [Min(0f)] public float Duration;
        [Min(0f)] public float Strength;
        [Min(1f)] public float Frequency;
        public bool UseUnscaledTime;

        /// <summary>
        /// Both presets use scaled time, so they freeze while the time scale is zero.
        /// </summary>
        public static CameraShakeSettings Small(float strength = 0.12f, float duration = 0.16f)
        {
            return new CameraShakeSettings
            {
                Duration = duration,
                Strength = strength,
                Frequency = 28f,
                UseUnscaledTime = false
            };
        }

        public static CameraShakeSettings Medium(float strength = 0.25f, float duration = 0.28f)
        {
            return new CameraShakeSettings
            {
                Duration = duration,
                Strength = strength,
                Frequency = 32f,
                UseUnscaledTime = false
            };
        }
    }
}
