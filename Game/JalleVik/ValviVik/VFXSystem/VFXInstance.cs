/*
 * Pooled wrapper around one effect object. It caches the object's particle systems once and places
 * and parents the effect for each play. When a follow target is set, it repositions the effect
 * every LateUpdate. VFXPool calls Initialize and Deactivate, and VFXManager calls Play, Stop and
 * the lifetime queries while the effect is active.
 */
using UnityEngine;

namespace JalleVik.ValviVik.VFXSystem
{
    [DisallowMultipleComponent]
    public class VFXInstance : MonoBehaviour
    {
        private ParticleSystem[] particleSystems;
        private Transform followTarget;
        /// <summary>
        /// Added to the target's world position each frame without rotation or scale, so it acts as
        /// a world-space offset even when Play used it as a local position.
        /// </summary>
        private Vector3 followOffset;

        public GameObject Prefab { get; private set; }
        public int HandleId { get; private set; }
        public bool IsPlaying { get; private set; }

        public void Initialize(GameObject prefab)
        {
            Prefab = prefab;
            // Passing true includes inactive children, so systems under disabled child objects are
            // also played, stopped and counted.
            particleSystems = GetComponentsInChildren<ParticleSystem>(true);
        }

        public void Play(int handleId, VFXSpawnOptions options)
        {
            HandleId = handleId;
            IsPlaying = true;

            // Follow only happens when FollowParent is set; a parent alone just parents the
            // object.
            followTarget = options.FollowParent ? options.Parent : null;
            followOffset = options.Position;

            Transform cachedTransform = transform;
            // When worldPositionStays is true, world space is kept; the local or world values are
            // set just below anyway.
            cachedTransform.SetParent(options.Parent, !options.UseLocalSpace);

            if (options.UseLocalSpace)
            {
                cachedTransform.localPosition = options.Position;
                cachedTransform.localRotation = options.Rotation;
                cachedTransform.localScale = options.Scale;
            }
            else
            {
                cachedTransform.position = options.Position;
                cachedTransform.rotation = options.Rotation;
                // Scale is always applied as localScale, in both branches, so in world mode the
                // parent's scale still multiplies it.
                cachedTransform.localScale = options.Scale;
            }

            // The object is activated before PlayParticles so the systems are on an active
            // GameObject when Play is called.
            gameObject.SetActive(true);
            PlayParticles();
        }

        /// <summary>
        /// A soft stop leaves IsPlaying true while existing particles fade. Only an immediate stop
        /// or Deactivate clears it.
        /// </summary>
        public void Stop(bool immediate)
        {
            if (immediate)
            {
                StopParticles(true);
                IsPlaying = false;
            }
            else
            {
                StopParticles(false);
            }
        }

        /// <summary>
        /// Returns the largest duration plus maximum start lifetime over all systems. For example,
        /// a system with duration 1 and lifetime 2 gives 3, another with 2 and 0.5 gives 2.5, so
        /// the result is 3. With no systems it returns 0.
        /// </summary>
        public float GetEstimatedLifetime()
        {
            float lifetime = 0f;

            if (particleSystems == null || particleSystems.Length == 0)
                return lifetime;

            foreach (ParticleSystem particleSystem in particleSystems)
            {
                if (particleSystem == null)
                    continue;

                ParticleSystem.MainModule main = particleSystem.main;
                float duration = main.duration;
                float maxLifetime = main.startLifetime.constantMax;
                lifetime = Mathf.Max(lifetime, duration + maxLifetime);
            }

            return lifetime;
        }

        /// <summary>
        /// Reports true as soon as any system, children included through IsAlive(true), still has
        /// particles or is emitting. VFXManager polls this every frame before returning the
        /// instance.
        /// </summary>
        public bool HasLiveParticles()
        {
            if (particleSystems == null || particleSystems.Length == 0)
                return false;

            foreach (ParticleSystem particleSystem in particleSystems)
            {
                if (particleSystem != null && particleSystem.IsAlive(true))
                    return true;
            }

            return false;
        }

        public void Deactivate()
        {
            StopParticles(true);

            IsPlaying = false;
            // A HandleId of 0 matches no handle the manager issues, since its ids start at 1.
            HandleId = 0;
            followTarget = null;

            // The object is unparented here, and VFXPool.Return reparents it under the pool root
            // afterwards.
            transform.SetParent(null);
            gameObject.SetActive(false);
        }

        private void LateUpdate()
        {
            if (followTarget == null)
                return;

            // This runs after Update, so the target's position for this frame is already set when
            // the effect is placed.
            transform.position = followTarget.position + followOffset;
        }

        private void PlayParticles()
        {
            if (particleSystems == null)
                return;

            foreach (ParticleSystem particleSystem in particleSystems)
            {
                if (particleSystem == null)
                    continue;

                // Clearing first wipes particles left from an earlier use, so a reused instance
                // starts fresh.
                particleSystem.Clear(true);
                particleSystem.Play(true);
            }
        }

        private void StopParticles(bool clear)
        {
            if (particleSystems == null)
                return;

            ParticleSystemStopBehavior stopBehavior = clear
                ? ParticleSystemStopBehavior.StopEmittingAndClear
                : ParticleSystemStopBehavior.StopEmitting;

            foreach (ParticleSystem particleSystem in particleSystems)
            {
                if (particleSystem == null)
                    continue;

                particleSystem.Stop(true, stopBehavior);
            }
        }
    }
}
