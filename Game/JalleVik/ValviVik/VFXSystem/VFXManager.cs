/*
 * Spawns effect prefabs from per-prefab pools and tracks each spawned instance under an integer
 * handle. Each instance goes back to its pool once it stops, its timer ends and its particles die
 * out. Callers use the returned VFXHandle, or raise requests through a VFXRuntimeData asset that
 * this component subscribes to. Three tables are kept in step: pools by prefab, instances by
 * handle id, and pending return coroutines by instance. ReturnInstance is the one exit that clears
 * an instance from all of them.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using JalleVik.ValviVik.Utils;

namespace JalleVik.ValviVik.VFXSystem
{
    [DisallowMultipleComponent]
    [AddComponentMenu("PribeNo/ValviVik/VFX/VFXManager")]
    public class VFXManager : PersistentSingleton<VFXManager>
    {
        [Header("References")]
        [SerializeField] private VFXRuntimeData runtimeData;
        [SerializeField] private Transform poolRoot;

        [Header("Pool")]
        [SerializeField, Min(0)] private int defaultPrewarmCount = 2;

        private readonly Dictionary<GameObject, VFXPool> pools = new Dictionary<GameObject, VFXPool>();
        /// <summary>
        /// Holds only instances that are out of their pool. An id missing here means the effect was
        /// already returned or was never issued.
        /// </summary>
        private readonly Dictionary<int, VFXInstance> activeHandles = new Dictionary<int, VFXInstance>();
        /// <summary>
        /// At most one pending return per instance. Any code that starts a new return coroutine
        /// first stops the old one, so two cannot race to return the same instance.
        /// </summary>
        private readonly Dictionary<VFXInstance, Coroutine> returnRoutines = new Dictionary<VFXInstance, Coroutine>();

        /// <summary>
        /// Starts at 1 and only grows, so a live id is never 0 and handles to returned effects
        /// never match a later spawn.
        /// </summary>
        private int nextHandleId = 1;

        protected override void Awake()
        {
            base.Awake();

            // Setup below runs only for the component that TryGetInstance reports as the instance.
            if (TryGetInstance != this)
                return;

            if (poolRoot == null)
            {
                GameObject root = new GameObject("[ROOT] VFXPool");
                root.transform.SetParent(transform);
                poolRoot = root.transform;
            }

            // Awake and OnEnable both bind. BindRuntimeData removes before adding, so the handlers
            // stay attached once.
            BindRuntimeData();
        }

        private void OnEnable()
        {
            BindRuntimeData();
        }

        private void OnDisable()
        {
            UnbindRuntimeData();
        }

        public VFXHandle Spawn(GameObject prefab)
        {
            return Spawn(prefab, VFXSpawnOptions.Default);
        }

        public VFXHandle Spawn(GameObject prefab, Vector3 position)
        {
            return Spawn(prefab, VFXSpawnOptions.At(position));
        }

        public VFXHandle Spawn(GameObject prefab, VFXSpawnOptions options)
        {
            if (prefab == null)
                return VFXHandle.Invalid;

            VFXPool pool = GetOrCreatePool(prefab);
            VFXInstance instance = pool.Get();

            // Post-increment: the first spawn gets id 1 and the counter moves to 2.
            int handleId = nextHandleId++;
            // The id is registered before Play, so the instance can be found by its handle as soon
            // as it starts.
            activeHandles[handleId] = instance;
            instance.Play(handleId, options);

            // Without AutoReturn, the instance stays out of its pool until Stop or StopAll returns
            // it.
            if (options.AutoReturn)
            {
                // Lifetime 0 means use the particle-based estimate. Delay does not postpone Play,
                // which already ran; it only lengthens the wait before return. With Delay 0.5 and
                // an estimate of 3, the coroutine waits 3.5 seconds, then polls for live
                // particles.
                float lifetime = options.Lifetime > 0f
                    ? options.Lifetime
                    : instance.GetEstimatedLifetime();

                // A spawn from the pool always gets a new entry here, because returning an
                // instance removes its old entry.
                returnRoutines[instance] = StartCoroutine(ReturnRoutine(instance, options.Delay + lifetime));
            }

            return new VFXHandle(this, handleId);
        }

        public bool IsPlaying(VFXHandle handle)
        {
            return activeHandles.TryGetValue(handle.Id, out VFXInstance instance)
                   && instance != null
                   && instance.IsPlaying;
        }

        public void Stop(VFXHandle handle, bool immediate = false)
        {
            // Unknown ids, such as those of effects already returned, are ignored.
            if (!activeHandles.TryGetValue(handle.Id, out VFXInstance instance))
                return;

            if (immediate)
            {
                ReturnInstance(instance);
                return;
            }

            // A soft stop halts emission. The pending auto-return is then replaced by one with no
            // delay, so the instance goes back as soon as its remaining particles die.
            instance.Stop(false);
            RestartReturnWhenFinished(instance);
        }

        public void StopAll(bool immediate = true)
        {
            // The values are copied first because ReturnInstance removes from activeHandles, and
            // changing a Dictionary while enumerating it throws.
            List<VFXInstance> instances = new List<VFXInstance>(activeHandles.Values);

            foreach (VFXInstance instance in instances)
            {
                if (immediate)
                    ReturnInstance(instance);
                else
                {
                    // As in Stop, a soft stop returns the instance once its particles end.
                    instance.Stop(false);
                    RestartReturnWhenFinished(instance);
                }
            }
        }

        public void Prewarm(GameObject prefab, int count)
        {
            if (prefab == null)
                return;

            // An existing pool is left as is and not resized. A negative count is clamped to 0.
            if (!pools.ContainsKey(prefab))
                pools[prefab] = new VFXPool(prefab, poolRoot, Mathf.Max(0, count));
        }

        private VFXPool GetOrCreatePool(GameObject prefab)
        {
            if (pools.TryGetValue(prefab, out VFXPool pool))
                return pool;

            pool = new VFXPool(prefab, poolRoot, defaultPrewarmCount);
            pools[prefab] = pool;
            return pool;
        }

        private IEnumerator ReturnRoutine(VFXInstance instance, float delay)
        {
            // WaitForSeconds uses scaled time, so a timeScale of 0 holds the return.
            if (delay > 0f)
                yield return new WaitForSeconds(delay);

            // After the timer, the return also waits while any particles are alive, checking once
            // per frame. A destroyed instance ends the wait, and ReturnInstance ignores it as
            // null.
            while (instance != null && instance.HasLiveParticles())
                yield return null;

            ReturnInstance(instance);
        }

        private void RestartReturnWhenFinished(VFXInstance instance)
        {
            if (instance == null)
                return;

            if (returnRoutines.TryGetValue(instance, out Coroutine currentRoutine))
            {
                if (currentRoutine != null)
                    StopCoroutine(currentRoutine);
            }

            returnRoutines[instance] = StartCoroutine(ReturnRoutine(instance, 0f));
        }

        private void ReturnInstance(VFXInstance instance)
        {
            if (instance == null)
                return;

            // Stopping the pending coroutine keeps it from returning an instance that this call
            // has already returned.
            if (returnRoutines.TryGetValue(instance, out Coroutine routine))
            {
                if (routine != null)
                    StopCoroutine(routine);
            }

            returnRoutines.Remove(instance);
            // The id must be read before pool.Return. Return calls Deactivate, which resets
            // HandleId to 0, and removing key 0 would leave the real entry behind.
            activeHandles.Remove(instance.HandleId);

            // Instances whose prefab has no pool here are destroyed instead of pooled.
            if (instance.Prefab != null && pools.TryGetValue(instance.Prefab, out VFXPool pool))
                pool.Return(instance);
            else
                Destroy(instance.gameObject);
        }

        private void BindRuntimeData()
        {
            if (runtimeData == null)
                return;

            // Removing the handlers before adding them makes repeated binds idempotent.
            runtimeData.SpawnRequested -= OnRuntimeSpawnRequested;
            runtimeData.StopAllRequested -= OnRuntimeStopAllRequested;
            runtimeData.SpawnRequested += OnRuntimeSpawnRequested;
            runtimeData.StopAllRequested += OnRuntimeStopAllRequested;
        }

        private void UnbindRuntimeData()
        {
            if (runtimeData == null)
                return;

            runtimeData.SpawnRequested -= OnRuntimeSpawnRequested;
            runtimeData.StopAllRequested -= OnRuntimeStopAllRequested;
        }

        /// <summary>
        /// The handle from Spawn is discarded, so effects requested through VFXRuntimeData can only
        /// be ended by auto-return or StopAll.
        /// </summary>
        private void OnRuntimeSpawnRequested(GameObject prefab, VFXSpawnOptions options)
        {
            Spawn(prefab, options);
        }

        private void OnRuntimeStopAllRequested()
        {
            // StopAll's default of true applies, so a runtime stop request returns every effect at
            // once.
            StopAll();
        }

        private void OnDestroy()
        {
            // Clear destroys every object a pool created, including those still out, so no pooled
            // effect outlives the manager.
            foreach (VFXPool pool in pools.Values)
                pool?.Clear();

            pools.Clear();
            activeHandles.Clear();
            returnRoutines.Clear();
        }
    }
}
