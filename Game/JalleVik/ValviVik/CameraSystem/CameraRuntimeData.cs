/*
 * Event relay asset: any code holding a reference can request follow, stop, shake, zoom or
 * teleport. Each method raises its event, which CameraManager subscribes to, and nothing happens
 * while no listener is bound.
 */
using System;
using UnityEngine;

namespace JalleVik.ValviVik.CameraSystem
{
    [CreateAssetMenu(fileName = "CameraRuntimeData", menuName = "ValreTix/Base/CameraRuntimeData", order = 1)]
    public class CameraRuntimeData : ScriptableObject
    {
        public event Action<Transform, CameraFollowSettings> FollowRequested;
        public event Action StopFollowRequested;
        public event Action<CameraShakeSettings> ShakeRequested;
        public event Action<float, float> ZoomRequested;
        public event Action<Vector3> TeleportRequested;

        public void Follow(Transform target, CameraFollowSettings settings)
        {
            FollowRequested?.Invoke(target, settings);
        }

        public void StopFollow()
        {
            StopFollowRequested?.Invoke();
        }

        public void Shake(CameraShakeSettings settings)
        {
            ShakeRequested?.Invoke(settings);
        }

        public void Zoom(float orthographicSize, float duration = 0f)
        {
            ZoomRequested?.Invoke(orthographicSize, duration);
        }

        public void Teleport(Vector3 position)
        {
            TeleportRequested?.Invoke(position);
        }
    }
}
