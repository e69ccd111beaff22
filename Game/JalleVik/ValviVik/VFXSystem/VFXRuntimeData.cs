/*
 * ScriptableObject asset used as a request channel for effects. Callers that hold the asset raise
 * spawn and stop-all requests, and VFXManager subscribes to both events while enabled.
 */
using System;
using UnityEngine;

namespace JalleVik.ValviVik.VFXSystem
{
    [CreateAssetMenu(fileName = "VFXRuntimeData", menuName = "ValreTix/Base/VFXRuntimeData", order = 1)]
    public class VFXRuntimeData : ScriptableObject
    {
        public event Action<GameObject, VFXSpawnOptions> SpawnRequested;
        public event Action StopAllRequested;

        public void Spawn(GameObject prefab, VFXSpawnOptions options)
        {
            // With no subscriber the request is dropped silently. Callers get no handle back
            // either way.
            SpawnRequested?.Invoke(prefab, options);
        }

        public void SpawnAt(GameObject prefab, Vector3 position)
        {
            Spawn(prefab, VFXSpawnOptions.At(position));
        }

        public void StopAll()
        {
            StopAllRequested?.Invoke();
        }
    }
}
