/*
 * Defines the per-play options and the small handle that AudioManager's SFX methods return, plus a
 * component that keeps a pooled source on a moving transform. The handle holds only its owner and
 * id and forwards each query or command to the owner, which resolves the id to a source.
 */
using System;
using UnityEngine;

namespace JalleVik.Framework.Core.AudioSystem
{
    [Serializable]
    public struct AudioPlayOptions
    {
        [Range(0, 1)]
        public float Volume;

        [Range(-3, 3)]
        public float Pitch;

        [Range(0, 1)]
        public float SpatialBlend;

        public bool Loop;
        public Vector3? WorldPosition;
        public Transform FollowTarget;

        /// <summary>
        /// 2D (spatial blend 0), pitch 1, full volume and no loop; new AudioPlayOptions() alone
        /// would have pitch 0, which AudioManager replaces with 1.
        /// </summary>
        public static AudioPlayOptions Default
        {
            get
            {
                var options = new AudioPlayOptions();
                options.Volume = 1;
                options.Pitch = 1;
                options.SpatialBlend = 0;
                options.Loop = false;
                options.WorldPosition = null;
                options.FollowTarget = null;
                return options;
            }
        }

        public static AudioPlayOptions OneShot(float volume = 1)
        {
            var options = Default;
            options.Volume = Mathf.Clamp01(volume);
            return options;
        }

        /// <summary>
        /// Loop makes AudioManager skip the automatic return to the pool, so the caller has to stop
        /// the handle.
        /// </summary>
        public static AudioPlayOptions Looping(float volume = 1)
        {
            var options = OneShot(volume);
            options.Loop = true;
            return options;
        }
    }

    public readonly struct AudioPlaybackHandle
    {
        private readonly AudioManager owner;
        private readonly int id;

        public int Id => id;
        /// <summary>
        /// Invalid has no owner and id 0, and AudioManager starts ids at 1, so only handles it
        /// issues pass this check.
        /// </summary>
        public bool IsValid => owner != null && id > 0;
        public bool IsPlaying => IsValid && owner.IsHandlePlaying(this);

        public AudioPlaybackHandle(AudioManager owner, int id)
        {
            this.owner = owner;
            this.id = id;
        }

        public void Stop()
        {
            if (IsValid)
            {
                owner.StopHandle(this);
            }
        }

        /// <summary>
        /// Clamped here, then scaled by the master and SFX volumes in the owner.
        /// </summary>
        public void SetVolume(float volume)
        {
            if (IsValid)
            {
                owner.SetHandleVolume(this, Mathf.Clamp01(volume));
            }
        }

        public static AudioPlaybackHandle Invalid => new AudioPlaybackHandle(null, 0);
    }

    [DisallowMultipleComponent]
    public class AudioSourceFollower : MonoBehaviour
    {
        private Transform target;

        public void Bind(Transform followTarget)
        {
            target = followTarget;
        }

        public void Clear()
        {
            target = null;
        }

        /// <summary>
        /// LateUpdate runs after Update, so the source picks up the target's movement from the same
        /// frame.
        /// </summary>
        private void LateUpdate()
        {
            if (target == null)
            {
                return;
            }

            transform.position = target.position;
        }
    }
}
