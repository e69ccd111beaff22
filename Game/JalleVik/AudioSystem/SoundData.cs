/*
 * Keeps an inspector list of sound-name and clip pairs and, at Start, sorts them into two lookup
 * dictionaries keyed by the enum's integer value. A name goes into the sound-effect table or the
 * music table according to the prefix of its enum member name. After filling both tables, Start
 * finds or creates an AudioManager, registers it with LocatorService and passes it both
 * dictionaries. RebuildDictionaries clears and refills those same dictionary instances rather than
 * creating new ones. OnDestroy empties them and unregisters the manager.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace JalleVik.AudioSystem
{
    /// <summary>
    /// One inspector entry pairing a sound name with the clip to play for it.
    /// </summary>
    [Serializable]
    public class SoundData
    {
        public SoundName SoundName;
        public AudioClip AudioClip;
    }

    [DisallowMultipleComponent]
    [AddComponentMenu("PribeNo/AudioSystem/SoundDatabase")]
    public class SoundDatabase : MonoBehaviour
    {
        [Header("SOUND DATAS")]
        [SerializeField] private List<SoundData> soundDatas = new();

        /// <summary>
        /// These prefixes are compared against the enum member's name text, so a SoundName whose
        /// name starts with neither prefix is placed in no dictionary.
        /// </summary>
        private readonly string SOUND_EFFECT_PREFIX      = "SOUND_EFFECT_";
        private readonly string BACKGROUND_MUSIC_PREFIX  = "BACKGROUND_MUSIC_";
        private readonly string AUDIO_MANAGER_OBJECT_NAME = "AudioManager";

        /// <summary>
        /// Keys are the SoundName cast to int and widened to long, matching the casts used by the
        /// lookup methods below.
        /// </summary>
        private Dictionary<long, AudioClip> soundEffectDictionary = new();
        private Dictionary<long, AudioClip> backgroundMusicDictionary = new();

        [SerializeField] private Framework.Core.AudioSystem.AudioManager audioManager;

        public IReadOnlyList<SoundData> SoundDatas => soundDatas;
        public Dictionary<long, AudioClip> SoundEffectDictionary => soundEffectDictionary;
        public Dictionary<long, AudioClip> BackgroundMusicDictionary => backgroundMusicDictionary;

        private void Start()
        {
            // The dictionaries are filled before the manager is bound, so the manager receives
            // populated tables.
            RebuildDictionaries();
            InitializeAudioManager();
        }

        /// <summary>
        /// Call this after modifying soundDatas at runtime
        /// to rebuild the internal lookup dictionaries.
        /// </summary>
        public void RebuildDictionaries() => InitializeDictionaries();

        private void InitializeAudioManager()
        {
            // The manager is chosen in this order: the serialized reference, then a component on
            // this GameObject, then any instance in the scene, and finally a newly created object.
            audioManager = audioManager == null ? gameObject.GetComponent<Framework.Core.AudioSystem.AudioManager>() : audioManager;
            audioManager = audioManager == null ? FindAnyObjectByType<Framework.Core.AudioSystem.AudioManager>() : audioManager;

            if (audioManager == null)
            {
                GameObject go = new GameObject(AUDIO_MANAGER_OBJECT_NAME);
                audioManager = go.AddComponent<Framework.Core.AudioSystem.AudioManager>();
            }

            LocatorService.SetMonoInstance(audioManager);
            audioManager.BindingDictionaries(backgroundMusicDictionary, soundEffectDictionary);
        }

        private void InitializeDictionaries()
        {
            soundEffectDictionary.Clear();
            backgroundMusicDictionary.Clear();

            foreach (var soundData in soundDatas)
            {
                // Null entries and entries without a clip are skipped rather than stored as null
                // values.
                if (soundData == null || soundData.AudioClip == null) continue;

                long         key  = (int)soundData.SoundName;
                AudioClip    clip = soundData.AudioClip;

                // A duplicate SoundName keeps the first clip listed, because the not-added check
                // fails on later duplicates instead of letting Add throw.
                if (IsSoundEffectNotAdded(soundData.SoundName))
                    soundEffectDictionary.Add(key, clip);

                if (IsBackgroundMusicNotAdded(soundData.SoundName))
                    backgroundMusicDictionary.Add(key, clip);
            }
        }

        /// <summary>
        /// The enum is converted to text on every call. A value without a named member prints as
        /// digits and matches neither prefix.
        /// </summary>
        public bool IsSoundEffect(SoundName soundName)      => soundName.ToString().StartsWith(SOUND_EFFECT_PREFIX);
        public bool IsBackgroundMusic(SoundName soundName)  => soundName.ToString().StartsWith(BACKGROUND_MUSIC_PREFIX);

        public bool IsSoundEffectExists(SoundName soundName)      => soundEffectDictionary.ContainsKey((int)soundName);
        public bool IsBackgroundMusicExists(SoundName soundName)  => backgroundMusicDictionary.ContainsKey((int)soundName);

        /// <summary>
        /// True only when the name belongs to the sound-effect category and its key is not yet in
        /// the table. This is the guard that makes duplicates in the list harmless.
        /// </summary>
        public bool IsSoundEffectNotAdded(SoundName soundName)      => IsSoundEffect(soundName)      && !IsSoundEffectExists(soundName);
        public bool IsBackgroundMusicNotAdded(SoundName soundName)  => IsBackgroundMusic(soundName)  && !IsBackgroundMusicExists(soundName);

        public bool TryGetSoundEffect(SoundName soundName, out AudioClip clip)      => soundEffectDictionary.TryGetValue((int)soundName, out clip);
        public bool TryGetBackgroundMusic(SoundName soundName, out AudioClip clip)  => backgroundMusicDictionary.TryGetValue((int)soundName, out clip);

        private void OnDestroy() => OnRelease();

        private void OnRelease()
        {
            soundEffectDictionary.Clear();
            backgroundMusicDictionary.Clear();

            // The locator entry is cleared only while it still points to this database's manager,
            // so a manager that something else has registered since then is left in place.
            if (LocatorService.GetMonoInstance<Framework.Core.AudioSystem.AudioManager>() == audioManager)
                LocatorService.SetMonoInstance<Framework.Core.AudioSystem.AudioManager>(null);
        }
    }
}
