/*
 * Plays background music, layered ASMR loops and pooled sound effects, and keeps them in step with
 * the volume and on/off settings in audioSettingsRuntimeData. Awake creates the music source and
 * the SFX pool under this object. DoInit then subscribes to the settings and clip-request events,
 * so other code can start playback through audioClipRuntimeData. Each pooled effect gets an
 * integer handle tracked in two mirrored dictionaries, and a coroutine returns non-looping sources
 * to the pool when the clip ends. Music changes can fade through one tracked coroutine, which each
 * new music request cancels first.
 */
using Cysharp.Threading.Tasks;
using System.Collections;
using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine;
using JalleVik.AudioSystem;

namespace JalleVik.Framework.Core.AudioSystem
{
    [DisallowMultipleComponent]
    [AddComponentMenu("PribeNo/Framework/AudioSystem/AudioManager")]
    public class AudioManager : MonoBehaviour
    {
        /// <summary>
        /// Both assets are dereferenced in DoInit without a null check, so they need to be assigned
        /// before Awake runs.
        /// </summary>
        [Header("RUNTIME DATA REFERENCES")]
        [SerializeField] private AudioSettingsRuntimeData audioSettingsRuntimeData;
        [SerializeField] private AudioClipRuntimeData audioClipRuntimeData;

        /// <summary>
        /// Clip lookups keyed by mapping identifier; SoundName values are cast to long to index
        /// them, and BindingDictionaries can replace both with caller-owned instances.
        /// </summary>
        private Dictionary<long, AudioClip> backgroundMusicDictionary = new();
        private Dictionary<long, AudioClip> sfxDictionary = new();
        public Dictionary<long, AudioClip> BackgroundMusicDictionary => backgroundMusicDictionary;
        public Dictionary<long, AudioClip> SFXDictionary => sfxDictionary;

        private static readonly string SFX_AUDIO_SOURCE_NAME = "[ROOT] SFXAudioSources";
        private static readonly string MUSIC_AUDIO_SOURCE_NAME = "MusicAudioSource";
        private static readonly string ASMR_AUDIO_SOURCE_NAME_PREFIX = "ASMRAudioSource_";

        /// <summary>
        /// One looping source per ASMR layer, keyed by the SoundName value; the entries survive
        /// StopFocusASMR so later starts reuse the same sources.
        /// </summary>
        private readonly Dictionary<long, AudioSource> asmrAudioSources = new();
        /// <summary>
        /// handleSources and sourceHandles mirror each other, so a handle can find its source and a
        /// returning source can find its handle; RegisterHandle adds to both and ReturnSFXSource
        /// removes from both.
        /// </summary>
        private readonly Dictionary<int, AudioSource> handleSources = new();
        private readonly Dictionary<AudioSource, int> sourceHandles = new();
        /// <summary>
        /// Pending return-to-pool coroutines by handle id; only non-looping effects get an entry.
        /// </summary>
        private readonly Dictionary<int, Coroutine> returnCoroutines = new();

        /// <summary>
        /// Static, so they are shared by every AudioManager instance; OnRelease sets them back to
        /// null.
        /// </summary>
        private static AudioSource audioSourceMusic;
        private static Transform audioSourceSFXRoot;
        private Coroutine musicFadeCoroutine;
        /// <summary>
        /// Starts at 1 because id 0 marks AudioPlaybackHandle.Invalid.
        /// </summary>
        private int nextHandleId = 1;
        private static AudioSourcePool audioSourcePool;
        private bool isInitialized = false;
        public bool IsInitialized => isInitialized;

        /// <summary>
        /// Sources are created first so the settings pass that DoInit runs at once already finds
        /// them.
        /// </summary>
        protected async void Awake()
        {
            ConfigureAudioSources();
            await DoInit();
        }

        /// <summary>
        /// Stores the given references rather than copies, so later edits to the caller's
        /// dictionaries show up in every lookup; a null argument makes every lookup of that kind
        /// return null.
        /// </summary>
        public void BindingDictionaries(Dictionary<long, AudioClip> backgroundMusicDict,
            Dictionary<long, AudioClip> sfxDict)
        {
            backgroundMusicDictionary = backgroundMusicDict;
            sfxDictionary = sfxDict;
        }

        /// <summary>
        /// The music source and the SFX root are parented to this object, so they are destroyed
        /// together with it.
        /// </summary>
        private void ConfigureAudioSources()
        {
            audioSourceMusic = new GameObject(MUSIC_AUDIO_SOURCE_NAME).AddComponent<AudioSource>();
            audioSourceMusic.playOnAwake = false;

            audioSourceSFXRoot = new GameObject(SFX_AUDIO_SOURCE_NAME).transform;
            audioSourcePool = new AudioSourcePool(audioSourceSFXRoot, 10);

            audioSourceMusic.transform.SetParent(transform);
            audioSourceSFXRoot.SetParent(transform);
        }

        /// <summary>
        /// Reports 0 before DoInit has run and 1 after it, with no values in between.
        /// </summary>
        public float Progress
        {
            get
            {
                if (!isInitialized)
                {
                    return 0;
                }

                return 1;
            }
        }

        /// <summary>
        /// Each handler is removed before it is added, so calling DoInit again still leaves one
        /// subscription per event. Settings are applied once right away, so the sources reflect the
        /// stored values before any change event fires. The body contains no await and completes
        /// synchronously.
        /// </summary>
        public async Task DoInit(System.Threading.CancellationToken cancellationToken = default)
        {
            audioSettingsRuntimeData.OnVariblesChanged -= OnAudioSettingVariblesChanged;
            audioSettingsRuntimeData.OnVariblesChanged += OnAudioSettingVariblesChanged;
            OnAudioSettingVariblesChanged();

            audioClipRuntimeData.OnPlaySFX -= OnPlaySFX;
            audioClipRuntimeData.OnPlaySFX += OnPlaySFX;
            audioClipRuntimeData.OnPlayMusic -= OnPlayMusic;
            audioClipRuntimeData.OnPlayMusic += OnPlayMusic;
            audioClipRuntimeData.OnStopMusic -= OnStopMusic;
            audioClipRuntimeData.OnStopMusic += OnStopMusic;

            isInitialized = true;
        }

        public AudioClip GetBackgroundMusicClip(long mappingIdentifier)
        {
            return TryGetClip(backgroundMusicDictionary, mappingIdentifier);
        }

        public AudioClip GetSFXClip(long mappingIdentifier)
        {
            return TryGetClip(sfxDictionary, mappingIdentifier);
        }

        /// <summary>
        /// Returns null for a null dictionary or a missing key instead of throwing, and the play
        /// methods treat null as nothing to play.
        /// </summary>
        public AudioClip TryGetClip(Dictionary<long, AudioClip> dictionary, long mappingIdentifier)
        {
            if (dictionary is null || !dictionary.ContainsKey(mappingIdentifier))
            {
                return null;
            }

            return dictionary[mappingIdentifier];
        }

        /// <summary>
        /// Switches at once with no fade; an identifier with no clip is ignored.
        /// </summary>
        public void PlayBackgroundMusic(long mappingIdentifier, bool isLoop)
        {
            var clip = GetBackgroundMusicClip(mappingIdentifier);
            if (clip != null)
            {
                OnPlayMusic(clip, isLoop);
            }
        }

        public void SetBackgroundMusicLoop(bool isLoop)
        {
            if (audioSourceMusic == null)
            {
                return;
            }

            audioSourceMusic.loop = isLoop;
        }

        public void PlayBackgroundMusic(SoundName soundName, bool isLoop = true)
        {
            PlayBackgroundMusic((long)soundName, isLoop);
        }

        /// <summary>
        /// Uses PlayMusicFade; with the default 0.35 s, the old track fades out over 0.35 s and the
        /// new one fades in over another 0.35 s.
        /// </summary>
        public void PlayBackgroundMusicFade(SoundName soundName, float fadeDuration = 0.35f, bool isLoop = true)
        {
            var clip = GetBackgroundMusicClip((int)soundName);
            if (clip != null)
            {
                PlayMusicFade(clip, fadeDuration, isLoop);
            }
        }

        public void PlaySFX(long mappingIdentifier)
        {
            var clip = GetSFXClip(mappingIdentifier);
            if (clip != null)
            {
                OnPlaySFX(clip);
            }
        }

        /// <summary>
        /// Returns AudioPlaybackHandle.Invalid when the identifier has no clip, so callers can keep
        /// using the handle without checking for null.
        /// </summary>
        public AudioPlaybackHandle PlaySFXHandle(long mappingIdentifier, AudioPlayOptions options)
        {
            var clip = GetSFXClip(mappingIdentifier);
            if (clip == null)
            {
                return AudioPlaybackHandle.Invalid;
            }

            return PlaySFX(clip, options);
        }

        public AudioPlaybackHandle PlaySFXHandle(SoundName soundName, float volume = 1f)
        {
            return PlaySFXHandle((long)soundName, AudioPlayOptions.OneShot(volume));
        }

        /// <summary>
        /// Places the effect at a fixed world position; spatialBlend 1 makes it fully 3D.
        /// </summary>
        public AudioPlaybackHandle PlaySFXAt(SoundName soundName, Vector3 worldPosition, float volume = 1f,
            float spatialBlend = 1f)
        {
            var playOptions = AudioPlayOptions.OneShot(volume);
            playOptions.WorldPosition = worldPosition;
            playOptions.SpatialBlend = spatialBlend;
            return PlaySFXHandle((long)soundName, playOptions);
        }

        /// <summary>
        /// WorldPosition is seeded with the target's current position, so the source starts in
        /// place before the follower's first LateUpdate. A null target leaves the source wherever
        /// the pool left it.
        /// </summary>
        public AudioPlaybackHandle PlaySFXFollow(SoundName soundName, Transform target, float volume = 1f,
            float spatialBlend = 1f)
        {
            var playOptions = AudioPlayOptions.OneShot(volume);
            playOptions.FollowTarget = target;
            playOptions.WorldPosition = target != null ? target.position : (Vector3?)null;
            playOptions.SpatialBlend = spatialBlend;
            return PlaySFXHandle((long)soundName, playOptions);
        }

        /// <summary>
        /// Starts four looping layers, each on its own source with its own volume; any layer whose
        /// clip is missing from the background music dictionary is skipped.
        /// </summary>
        public void StartFocusASMR(float keyboardVolume, float pencilVolume, float whiteNoiseVolume,
            float rainVolume)
        {
            PlayASMR(SoundName.BACKGROUND_MUSIC_ASMR_KEYBOARD, keyboardVolume);
            PlayASMR(SoundName.BACKGROUND_MUSIC_ASMR_PENCIL, pencilVolume);
            PlayASMR(SoundName.BACKGROUND_MUSIC_ASMR_WHITE_NOISE, whiteNoiseVolume);
            PlayASMR(SoundName.BACKGROUND_MUSIC_ASMR_RAIN, rainVolume);
        }

        /// <summary>
        /// Affects only a layer that has been started; the value is clamped to 0..1 and is not
        /// scaled by the music or master volume.
        /// </summary>
        public void SetASMRVolume(SoundName soundName, float volume)
        {
            if (asmrAudioSources.TryGetValue((int)soundName, out var asmrSource))
            {
                asmrSource.volume = Mathf.Clamp01(volume);
            }
        }

        /// <summary>
        /// Stops and unloads every layer but keeps the sources for the next StartFocusASMR.
        /// </summary>
        public void StopFocusASMR()
        {
            foreach (var asmrSource in asmrAudioSources.Values)
            {
                if (asmrSource == null)
                {
                    continue;
                }

                asmrSource.Stop();
                asmrSource.clip = null;
            }
        }

        /// <summary>
        /// Calling this again for a layer that is playing restarts it from the beginning on the
        /// same source. Mute follows only the global mute flag, not the music switch.
        /// </summary>
        private void PlayASMR(SoundName soundName, float volume)
        {
            var clip = GetBackgroundMusicClip((int)soundName);
            if (clip == null)
            {
                return;
            }

            var asmrSource = GetOrCreateASMRSource(soundName);
            asmrSource.clip = clip;
            asmrSource.loop = true;
            asmrSource.volume = Mathf.Clamp01(volume);
            asmrSource.mute = audioSettingsRuntimeData.IsMute;
            asmrSource.Play();
        }

        /// <summary>
        /// The != null check uses Unity's destroyed-object comparison. A source whose GameObject
        /// was destroyed is replaced by a new child, named from the prefix plus the enum name.
        /// </summary>
        private AudioSource GetOrCreateASMRSource(SoundName soundName)
        {
            var key = (long)soundName;
            if (asmrAudioSources.TryGetValue(key, out var asmrSource) && asmrSource != null)
            {
                return asmrSource;
            }

            asmrSource = new GameObject(ASMR_AUDIO_SOURCE_NAME_PREFIX + soundName).AddComponent<AudioSource>();
            asmrSource.transform.SetParent(transform);
            asmrAudioSources[key] = asmrSource;
            return asmrSource;
        }

        /// <summary>
        /// Each of these setters stores the value in the settings asset, then ApplyAudioSettings
        /// recomputes the music and pooled SFX volumes.
        /// </summary>
        public void OnChangeAllVolume(float volume)
        {
            audioSettingsRuntimeData.SetAllVolume(volume);
            ApplyAudioSettings();
        }

        public void OnChangeMusicVolume(float volume)
        {
            audioSettingsRuntimeData.SetMusicVolume(volume);
            ApplyAudioSettings();
        }

        public void OnChangeSFXVolume(float volume)
        {
            audioSettingsRuntimeData.SetSFXVolume(volume);
            ApplyAudioSettings();
        }

        /// <summary>
        /// Handler for audioClipRuntimeData.OnPlaySFX; plays a non-looping effect at full local
        /// volume and discards the handle.
        /// </summary>
        public void OnPlaySFX(AudioClip audioClip)
        {
            PlaySFX(audioClip, AudioPlayOptions.OneShot());
        }

        /// <summary>
        /// WaitForSeconds uses scaled time, so a Time.timeScale of 0 delays the return.
        /// ReturnSFXSource then drops the handle mapping, so the handle reports not playing.
        /// </summary>
        public IEnumerator ReturnAudioSourceAfterPlayback(AudioSource audioSource, float clipLength)
        {
            yield return new WaitForSeconds(clipLength);
            ReturnSFXSource(audioSource);
        }

        /// <summary>
        /// The return delay uses the pitch that ConfigureSFXSource has just set: a 2 s clip at
        /// pitch 0.5 returns after 4 s. Pitch 0 was already replaced with 1, and the 0.01 floor
        /// caps the wait at 100 clip lengths. Looping effects get no return coroutine and stay out
        /// of the pool until StopHandle or StopAllSFX.
        /// </summary>
        public AudioPlaybackHandle PlaySFX(AudioClip audioClip, AudioPlayOptions options)
        {
            if (audioClip == null || audioSourcePool is null)
            {
                return AudioPlaybackHandle.Invalid;
            }

            var sfxSource = audioSourcePool.GetAudioSource();
            var handleId = RegisterHandle(sfxSource);

            ConfigureSFXSource(sfxSource, audioClip, options);

            sfxSource.Play();
            if (!options.Loop)
            {
                returnCoroutines[handleId] = StartCoroutine(
                    ReturnAudioSourceAfterPlayback(sfxSource, audioClip.length / Mathf.Max(0.01f, Mathf.Abs(sfxSource.pitch))));
            }

            return new AudioPlaybackHandle(this, handleId);
        }

        /// <summary>
        /// A handle whose source was returned or cleared is no longer in handleSources. It reports
        /// false even if the pooled source is now playing another clip.
        /// </summary>
        public bool IsHandlePlaying(AudioPlaybackHandle handle)
        {
            return handleSources.TryGetValue(handle.Id, out var source) && source != null && source.isPlaying;
        }

        /// <summary>
        /// Unknown or already-returned ids are ignored, so stopping a handle twice does nothing the
        /// second time.
        /// </summary>
        public void StopHandle(AudioPlaybackHandle handle)
        {
            if (!handleSources.TryGetValue(handle.Id, out var source))
            {
                return;
            }

            StopReturnCoroutine(handle.Id);
            ReturnSFXSource(source);
        }

        /// <summary>
        /// Applies the same master and SFX scaling as a new effect: handle volume 0.5 with
        /// AllVolume 0.8 and VolumeSFX 1 gives 0.4.
        /// </summary>
        public void SetHandleVolume(AudioPlaybackHandle handle, float volume)
        {
            if (!handleSources.TryGetValue(handle.Id, out var source) || source == null)
            {
                return;
            }

            source.volume = CalculateSFXVolume(volume);
        }

        /// <summary>
        /// All outstanding handles become unknown after this, so their Stop and SetVolume calls do
        /// nothing and IsPlaying returns false.
        /// </summary>
        public void StopAllSFX()
        {
            foreach (var coroutine in returnCoroutines.Values)
            {
                if (coroutine is not null)
                {
                    StopCoroutine(coroutine);
                }
            }

            returnCoroutines.Clear();
            handleSources.Clear();
            sourceHandles.Clear();
            audioSourcePool?.StopAll();
        }

        /// <summary>
        /// Handler for OnPlayMusic; cancels any running fade first, so that coroutine cannot later
        /// overwrite this clip or its volume.
        /// </summary>
        public void OnPlayMusic(AudioClip audioClip, bool isLoop)
        {
            if (audioClip == null || audioSourceMusic == null)
            {
                return;
            }

            StopMusicFade();
            audioSourceMusic.clip = audioClip;
            audioSourceMusic.loop = isLoop;
            audioSourceMusic.volume = CalculateMusicVolume();
            audioSourceMusic.Play();
        }

        /// <summary>
        /// A negative duration becomes 0, which FadeToMusicRoutine treats as an instant switch.
        /// </summary>
        public void PlayMusicFade(AudioClip audioClip, float fadeDuration, bool isLoop = true)
        {
            if (audioClip == null || audioSourceMusic == null)
            {
                return;
            }

            StopMusicFade();
            musicFadeCoroutine = StartCoroutine(FadeToMusicRoutine(audioClip, Mathf.Max(0, fadeDuration), isLoop));
        }

        /// <summary>
        /// Cancels any fade first, so it cannot start a clip again after this stop.
        /// </summary>
        public void OnStopMusic()
        {
            StopMusicFade();
            audioSourceMusic.Stop();
            audioSourceMusic.clip = null;
        }

        /// <summary>
        /// The previous fade is cancelled, so two coroutines never drive the music volume at once.
        /// </summary>
        public void StopMusicFade(float fadeDuration)
        {
            StopMusicFade();
            musicFadeCoroutine = StartCoroutine(StopMusicFadeRoutine(Mathf.Max(0, fadeDuration)));
        }

        public void OnPauseMusic()
        {
            if (audioSourceMusic.isPlaying)
            {
                audioSourceMusic.Pause();
            }
        }

        /// <summary>
        /// Resumes only when a clip is loaded, so it does nothing after OnStopMusic or a finished
        /// stop fade has unloaded the clip.
        /// </summary>
        public void OnContinueMusic()
        {
            if (audioSourceMusic.clip != null && !audioSourceMusic.isPlaying)
            {
                audioSourceMusic.Play();
            }
        }

        /// <summary>
        /// Goes through OnAudioSettingVariblesChanged, so the ASMR layers also pick up the current
        /// mute flag.
        /// </summary>
        public void SetOnMusic(bool isOn)
        {
            audioSettingsRuntimeData.SetMusic(isOn);
            OnAudioSettingVariblesChanged();
        }

        public void SetOnSound(bool isOn)
        {
            audioSettingsRuntimeData.SetSFX(isOn);
            OnAudioSettingVariblesChanged();
        }

        /// <summary>
        /// Runs on every settings change event; ASMR layers take only the global mute and keep
        /// their own volumes.
        /// </summary>
        public void OnAudioSettingVariblesChanged()
        {
            ApplyAudioSettings();
            foreach (var asmrSource in asmrAudioSources.Values)
            {
                if (asmrSource != null)
                {
                    asmrSource.mute = audioSettingsRuntimeData.IsMute;
                }
            }
        }

        public bool IsOnMusic()
        {
            return audioSettingsRuntimeData.IsMusicOn && !audioSettingsRuntimeData.IsMute;
        }

        public bool IsOnSound()
        {
            return audioSettingsRuntimeData.IsSFXOn && !audioSettingsRuntimeData.IsMute;
        }

        public float MusicVolume => audioSettingsRuntimeData.VolumeMusic;
        public float SFXVolume => audioSettingsRuntimeData.VolumeSFX;
        public float AllVolume => audioSettingsRuntimeData.AllVolume;

        private void OnDestroy()
        {
            OnRelease();
        }

        /// <summary>
        /// ASMR and SFX are stopped while the pool still exists. Then the events are detached, the
        /// pool is released, and the static references are cleared, so a later AudioManager starts
        /// from scratch.
        /// </summary>
        private void OnRelease()
        {
            StopFocusASMR();
            asmrAudioSources.Clear();
            StopAllSFX();
            if (audioSettingsRuntimeData != null)
            {
                audioSettingsRuntimeData.OnVariblesChanged -= OnAudioSettingVariblesChanged;
            }

            if (audioClipRuntimeData != null)
            {
                audioClipRuntimeData.OnPlaySFX -= OnPlaySFX;
                audioClipRuntimeData.OnPlayMusic -= OnPlayMusic;
                audioClipRuntimeData.OnStopMusic -= OnStopMusic;
            }

            audioSourcePool?.OnRelease();
            audioSourcePool = null;
            
            audioSettingsRuntimeData = null;
            audioClipRuntimeData = null;
            
            audioSourceSFXRoot = null;
            audioSourceMusic = null;
            isInitialized = false;
        }

        /// <summary>
        /// Pitch 0, as in a default-constructed AudioPlayOptions, becomes 1, and spatial blend is
        /// clamped to 0..1. The follower component is added the first time a source follows a
        /// target and is rebound on later reuse.
        /// </summary>
        private void ConfigureSFXSource(AudioSource audioSource, AudioClip audioClip, AudioPlayOptions options)
        {
            audioSource.clip = audioClip;
            audioSource.loop = options.Loop;
            audioSource.volume = CalculateSFXVolume(options.Volume);
            audioSource.pitch = Mathf.Approximately(options.Pitch, 0) ? 1 : options.Pitch;
            audioSource.spatialBlend = Mathf.Clamp01(options.SpatialBlend);
            audioSource.mute = !audioSettingsRuntimeData.IsSFXOn || audioSettingsRuntimeData.IsMute;

            if (options.WorldPosition.HasValue)
            {
                audioSource.transform.position = options.WorldPosition.Value;
            }

            if (options.FollowTarget != null)
            {
                var follower = audioSource.GetComponent<AudioSourceFollower>();
                if (follower == null)
                {
                    follower = audioSource.gameObject.AddComponent<AudioSourceFollower>();
                }

                follower.Bind(options.FollowTarget);
            }
        }

        /// <summary>
        /// Ids only increase and are never handed out again, so a stale handle cannot reach a
        /// source registered later.
        /// </summary>
        private int RegisterHandle(AudioSource source)
        {
            var handleId = nextHandleId++;
            handleSources[handleId] = source;
            sourceHandles[source] = handleId;
            return handleId;
        }

        /// <summary>
        /// Reached from the return coroutine and from StopHandle; the lookup also covers sources
        /// whose handle was already removed, and the source goes back to the pool in either case.
        /// </summary>
        private void ReturnSFXSource(AudioSource source)
        {
            if (source == null)
            {
                return;
            }

            if (sourceHandles.TryGetValue(source, out var handleId))
            {
                StopReturnCoroutine(handleId);
                sourceHandles.Remove(source);
                handleSources.Remove(handleId);
            }

            audioSourcePool.ReturnAudioSource(source);
        }

        private void StopReturnCoroutine(int handleId)
        {
            if (!returnCoroutines.TryGetValue(handleId, out var coroutine))
            {
                return;
            }

            if (coroutine != null)
            {
                StopCoroutine(coroutine);
            }

            returnCoroutines.Remove(handleId);
        }

        /// <summary>
        /// Returns early when no settings asset is set, as after OnRelease. Pooled sources get the
        /// combined SFX volume at local level 1.
        /// </summary>
        private void ApplyAudioSettings()
        {
            if (audioSettingsRuntimeData == null)
            {
                return;
            }

            if (audioSourceMusic != null)
            {
                audioSourceMusic.mute = !audioSettingsRuntimeData.IsMusicOn || audioSettingsRuntimeData.IsMute;
                audioSourceMusic.volume = CalculateMusicVolume();
            }

            if (audioSourcePool != null)
            {
                audioSourcePool.SetAllVolume(CalculateSFXVolume(1));
            }

            // Playing effects, looping ones among them, follow the SFX switch and mute as well.
            foreach (var source in handleSources.Values)
            {
                if (source != null)
                {
                    source.mute = !audioSettingsRuntimeData.IsSFXOn || audioSettingsRuntimeData.IsMute;
                }
            }
        }

        /// <summary>
        /// Example: AllVolume 0.5 and VolumeMusic 0.8 give 0.4; music off, mute or a missing
        /// settings asset give 0.
        /// </summary>
        private float CalculateMusicVolume()
        {
            if (audioSettingsRuntimeData == null || !audioSettingsRuntimeData.IsMusicOn || audioSettingsRuntimeData.IsMute)
            {
                return 0;
            }

            return audioSettingsRuntimeData.AllVolume * audioSettingsRuntimeData.VolumeMusic;
        }

        /// <summary>
        /// The local volume is clamped first: AllVolume 0.5, VolumeSFX 0.8 and local 1.5 give 0.5 *
        /// 0.8 * 1 = 0.4.
        /// </summary>
        private float CalculateSFXVolume(float localVolume)
        {
            if (audioSettingsRuntimeData == null || !audioSettingsRuntimeData.IsSFXOn || audioSettingsRuntimeData.IsMute)
            {
                return 0;
            }

            return audioSettingsRuntimeData.AllVolume * audioSettingsRuntimeData.VolumeSFX * Mathf.Clamp01(localVolume);
        }

        /// <summary>
        /// With no clip loaded, or a zero duration, there is nothing to fade out, so the new clip
        /// starts at the full target volume with no fade-in.
        /// </summary>
        private IEnumerator FadeToMusicRoutine(AudioClip audioClip, float fadeDuration, bool isLoop)
        {
            if (fadeDuration <= 0 || audioSourceMusic.clip == null)
            {
                audioSourceMusic.clip = audioClip;
                audioSourceMusic.loop = isLoop;
                audioSourceMusic.volume = CalculateMusicVolume();
                audioSourceMusic.Play();
                musicFadeCoroutine = null;
                yield break;
            }

            var startVolume = audioSourceMusic.volume;
            var elapsed = 0f;
            // Unscaled time keeps the fade running while Time.timeScale is 0. Example: start
            // volume 0.8 and duration 0.35 give 0.4 after 0.175 s; Lerp clamps t, so the last step
            // reaches exactly 0.
            while (elapsed < fadeDuration)
            {
                elapsed += Time.unscaledDeltaTime;
                audioSourceMusic.volume = Mathf.Lerp(startVolume, 0, elapsed / fadeDuration);
                yield return null;
            }

            audioSourceMusic.clip = audioClip;
            audioSourceMusic.loop = isLoop;
            audioSourceMusic.Play();

            elapsed = 0f;
            // The target is read after the fade-out, so settings changed during the fade-out are
            // used for the fade-in.
            var targetVolume = CalculateMusicVolume();
            while (elapsed < fadeDuration)
            {
                elapsed += Time.unscaledDeltaTime;
                audioSourceMusic.volume = Mathf.Lerp(0, targetVolume, elapsed / fadeDuration);
                yield return null;
            }

            audioSourceMusic.volume = targetVolume;
            musicFadeCoroutine = null;
        }

        private IEnumerator StopMusicFadeRoutine(float fadeDuration)
        {
            // A zero duration stops and unloads at once.
            if (fadeDuration <= 0)
            {
                audioSourceMusic.Stop();
                audioSourceMusic.clip = null;
                audioSourceMusic.volume = CalculateMusicVolume();
                musicFadeCoroutine = null;
                yield break;
            }

            var startVolume = audioSourceMusic.volume;
            var elapsed = 0f;
            while (elapsed < fadeDuration)
            {
                elapsed += Time.unscaledDeltaTime;
                audioSourceMusic.volume = Mathf.Lerp(startVolume, 0, elapsed / fadeDuration);
                yield return null;
            }

            audioSourceMusic.Stop();
            audioSourceMusic.clip = null;
            // Volume is reset to the settings level, so the source is not left at the faded-out 0.
            audioSourceMusic.volume = CalculateMusicVolume();
            musicFadeCoroutine = null;
        }

        /// <summary>
        /// Clears the field so that later calls see that no fade is running.
        /// </summary>
        private void StopMusicFade()
        {
            if (musicFadeCoroutine is null)
            {
                return;
            }

            StopCoroutine(musicFadeCoroutine);
            musicFadeCoroutine = null;
        }
    }
}
