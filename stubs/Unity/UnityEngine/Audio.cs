// Stand-in for UnityEngine.AudioSource: plays a clip as plain state, no sound. A non-looping
// source stops once the clip's length (divided by |pitch|) has passed in unscaled loop time;
// disabling the source stops it and enabling it plays the clip when playOnAwake is set.
namespace UnityEngine
{
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        public float pitch = 1f;
        public float spatialBlend;
        public bool loop;
        public bool mute;
        public bool playOnAwake = true;

        /// <summary>Seconds into the clip when playback last started or paused.</summary>
        [SerializeField] private float position;

        /// <summary>Unscaled time playback last started; -1 while stopped or paused.</summary>
        [SerializeField] private float startedAt = -1f;

        /// <summary>The playback position in seconds, advanced by unscaled loop time times |pitch|.</summary>
        public float time => this.startedAt < 0f ? this.position : this.position + (Time.unscaledTime - this.startedAt) * Mathf.Abs(this.pitch);

        public bool isPlaying => this.startedAt >= 0f && this.clip != null && (this.loop || this.time < this.clip.length);

        /// <summary>Starts the clip from the beginning, or resumes it after Pause; a disabled source does not play.</summary>
        public void Play()
        {
            if (this.startedAt >= 0f)
            {
                this.position = 0f;
            }
            this.startedAt = this.clip != null && this.isActiveAndEnabled ? Time.unscaledTime : -1f;
        }

        public void Stop()
        {
            this.startedAt = -1f;
            this.position = 0f;
        }

        public void Pause()
        {
            if (this.startedAt >= 0f)
            {
                this.position = this.time;
                this.startedAt = -1f;
            }
        }

        internal override void OnEnableInternal()
        {
            if (this.playOnAwake)
            {
                this.Play();
            }
        }

        internal override void OnDisableInternal() => this.Stop();
    }
}
