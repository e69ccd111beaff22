using System.Collections.Generic;
using UnityEngine;

namespace JalleVik.Framework.Core.AudioSystem
{
    /// <summary>
    /// Lean‑weight pool của AudioSource – khởi tạo sẵn <c>poolSize</c>
    /// AudioSource, và tạo thêm khi tất cả đang phát.
    /// </summary>
    public class AudioSourcePool
    {
        private static readonly string AUDIO_SOURCE_NAME_PREFIX = "[SFX] AudioSource ";
        /// <summary>
        /// Each pooled source is in either availableSources or activeSources. allSources keeps
        /// every source created, for OnRelease.
        /// </summary>
        private readonly Queue<AudioSource> availableSources = new Queue<AudioSource>();
        private readonly HashSet<AudioSource> activeSources = new HashSet<AudioSource>();
        private readonly List<AudioSource> allSources = new List<AudioSource>();
        private readonly Transform parentTransform;
        private readonly int poolSize;
        /// <summary>
        /// createdCount only grows, so names stay unique, e.g. the third source created is "[SFX]
        /// AudioSource 2".
        /// </summary>
        private int createdCount;

        /// <summary>
        /// A poolSize of zero or less creates nothing up front, and every request then builds a new
        /// source.
        /// </summary>
        public AudioSourcePool(Transform parent, int poolSize = 10)
        {
            this.poolSize = poolSize;
            parentTransform = parent;

            // Khởi tạo sẵn “poolSize” AudioSource
            for (var i = 0; i < poolSize; i++)
            {
                availableSources.Enqueue(CreateSource());
            }

            IsInitialized = true;
        }

        public bool IsInitialized { get; private set; }

        public int AvailableCount => availableSources.Count;
        public int ActiveCount => activeSources.Count;
        public int TotalCount => allSources.Count;

        /// <summary>
        /// Lấy 1 AudioSource rảnh; nếu không còn nguồn rảnh thì tạo thêm.
        /// </summary>
        public AudioSource GetAudioSource()
        {
            var source = availableSources.Count > 0
                ? availableSources.Dequeue()
                : CreateSource();

            // PrepareSource clears the clip and sets volume to 1, so callers set clip and volume
            // after getting a source.
            PrepareSource(source);
            activeSources.Add(source);
            return source;
        }

        /// <summary>
        /// Trả AudioSource về pool. Đảm bảo không trả nguồn không do Pool quản lý.
        /// </summary>
        public void ReturnAudioSource(AudioSource source)
        {
            if (source == null) return;

            // Remove doubles as the ownership check, so a source returned twice or not taken from
            // this pool is never queued again.
            if (!activeSources.Remove(source))
                // Source không thuộc pool này → bỏ qua, tránh nhân đôi trong queue
                return;

            ResetSource(source);
            source.gameObject.SetActive(false);
            availableSources.Enqueue(source);
        }

        /// <summary>
        /// Bổ sung thêm nếu số nguồn rảnh thiếu so với poolSize.
        /// </summary>
        public void EnsurePoolSize()
        {
            // This only adds sources. Extra idle sources created under load are kept.
            while (availableSources.Count < poolSize)
            {
                availableSources.Enqueue(CreateSource());
            }
        }

        /// <summary>
        /// Only sources that exist now are changed. PrepareSource sets volume back to 1 on every
        /// get.
        /// </summary>
        public void SetAllVolume(float volume)
        {
            foreach (var src in availableSources) src.volume = volume;
            foreach (var src in activeSources) src.volume = volume;
        }

        public void StopAll()
        {
            // The set is copied first because ReturnAudioSource removes from activeSources during
            // the loop.
            var tempList = new List<AudioSource>(activeSources);
            for (var i = 0; i < tempList.Count; i++) ReturnAudioSource(tempList[i]);
        }

        // ------------ INTERNAL HELPERS ------------
        private AudioSource CreateSource()
        {
            var go = new GameObject(AUDIO_SOURCE_NAME_PREFIX + createdCount);
            var src = go.AddComponent<AudioSource>();
            createdCount++;

            // playOnAwake is off so activating a source on get plays nothing before a clip is set.
            go.transform.SetParent(parentTransform);
            src.playOnAwake = false;
            go.SetActive(false); // off‑state to reduce Scene callbacks

            allSources.Add(src);
            return src;
        }

        private static void PrepareSource(AudioSource source)
        {
            source.gameObject.SetActive(true);
            source.clip = null;
            source.loop = false;
            source.mute = false;
            source.pitch = 1f;
            source.volume = 1f;
            source.spatialBlend = 0f;

            var follower = source.GetComponent<AudioSourceFollower>();
            if (follower != null) follower.Clear();
        }

        private static void ResetSource(AudioSource source)
        {
            source.Stop();
            source.clip = null;
            source.loop = false;
            source.pitch = 1f;
            source.spatialBlend = 0f;

            var follower = source.GetComponent<AudioSourceFollower>();
            if (follower != null) follower.Clear();
        }

        /// <summary>
        /// The null check skips sources whose GameObject Unity has already destroyed. After this
        /// all counts read 0 and IsInitialized is false.
        /// </summary>
        public void OnRelease()
        {
            foreach (var source in allSources)
                if (source != null)
                    Object.Destroy(source.gameObject);

            availableSources.Clear();
            activeSources.Clear();
            allSources.Clear();
            IsInitialized = false;
        }
    }
}
