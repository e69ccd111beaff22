/*
 * Keeps audio settings in a ScriptableObject asset and persists them through PlayerPrefs. The
 * three volumes are cached in serialized fields and restored with clamping in OnEnable. The mute,
 * SFX and music toggles are not cached and read PlayerPrefs on every get. Each Set method and
 * ResetDefaults writes PlayerPrefs and then calls NotifyChanged, which saves and raises both
 * change events; LoadSavedVolumes raises neither event.
 */
using System;
using UnityEngine;

namespace JalleVik.Framework.Core.AudioSystem
{
    [CreateAssetMenu(
        fileName = "AudioSettingsRuntimeData",
        menuName = "ValreTix/Base/AudioSettingsRuntimeData",
        order = 1)]
    public class AudioSettingsRuntimeData : ScriptableObject
    {
        /// <summary>
        /// These are the PlayerPrefs keys; renaming one loses any values already saved under the
        /// old key.
        /// </summary>
        private const string MuteKey = "SETTINGS_AUDIO_MUTE";
        private const string SfxKey = "SETTINGS_AUDIO_SFX";
        private const string MusicKey = "SETTINGS_AUDIO_MUSIC";
        private const string SfxVolumeKey = "SETTINGS_AUDIO_SFX_VOLUME";
        private const string MusicVolumeKey = "SETTINGS_AUDIO_MUSIC_VOLUME";
        private const string AllVolumeKey = "SETTINGS_AUDIO_ALL_VOLUME";


        /// <summary>
        /// These are the inspector defaults; LoadSavedVolumes replaces each one with its saved
        /// value when a key exists.
        /// </summary>
        [SerializeField, Range(0, 1)] private float allVolume = 1f;
        [SerializeField, Range(0, 1)] private float volumeSFX = 1f;
        [SerializeField, Range(0, 1)] private float volumeMusic = 1f;


        /// <summary>
        /// NotifyChanged raises both events together, so a handler subscribed to both runs twice
        /// per change.
        /// </summary>
        public event Action OnVariblesChanged;
        public event Action OnVariablesChanged;

        public float AllVolume => allVolume;
        public float VolumeSFX => volumeSFX;
        public float VolumeMusic => volumeMusic;


        public bool IsMute
        {
            // A missing key reads as 0, so audio starts unmuted; only a stored 1 reads as true.
            get => PlayerPrefs.GetInt(MuteKey, 0) == 1;
            private set => PlayerPrefs.SetInt(MuteKey, value ? 1 : 0);
        }

        public bool IsSFXOn
        {
            // A missing key reads as 1, so SFX starts on, and music below does the same.
            get => PlayerPrefs.GetInt(SfxKey, 1) == 1;
            private set => PlayerPrefs.SetInt(SfxKey, value ? 1 : 0);
        }

        public bool IsMusicOn
        {
            get => PlayerPrefs.GetInt(MusicKey, 1) == 1;
            private set => PlayerPrefs.SetInt(MusicKey, value ? 1 : 0);
        }

        private void OnEnable()
        {
            // Runs when the asset is enabled and overwrites the inspector values with any saved
            // ones.
            LoadSavedVolumes();
        }

        public void SetMute(bool value)
        {
            IsMute = value;
            NotifyChanged();
        }

        public void SetSFX(bool value)
        {
            IsSFXOn = value;
            NotifyChanged();
        }

        public void SetMusic(bool value)
        {
            IsMusicOn = value;
            NotifyChanged();
        }

        public void SetSFXVolume(float volume)
        {
            // Clamps before storing, so 1.5 is saved as 1 and -0.2 as 0.
            volumeSFX = Mathf.Clamp01(volume);
            PlayerPrefs.SetFloat(SfxVolumeKey, volumeSFX);
            NotifyChanged();
        }

        public void SetMusicVolume(float volume)
        {
            volumeMusic = Mathf.Clamp01(volume);
            PlayerPrefs.SetFloat(MusicVolumeKey, volumeMusic);
            NotifyChanged();
        }

        public void SetAllVolume(float volume)
        {
            allVolume = Mathf.Clamp01(volume);
            PlayerPrefs.SetFloat(AllVolumeKey, allVolume);
            NotifyChanged();
        }

        /// <summary>
        /// Writes every value back, with the toggles going through their private setters, then
        /// saves; NotifyChanged then saves a second time.
        /// </summary>
        public void ResetDefaults()
        {
            allVolume = 1f;
            volumeSFX = 1f;
            volumeMusic = 1f;
            IsMute = false;
            IsSFXOn = true;
            IsMusicOn = true;
            SaveVolumes();
            NotifyChanged();
        }

        public void LoadSavedVolumes()
        {
            // The current field is the fallback, so a missing key keeps the serialized value, and
            // clamping repairs out-of-range saved floats, for example 2 becomes 1.
            allVolume = Mathf.Clamp01(PlayerPrefs.GetFloat(AllVolumeKey, allVolume));
            volumeSFX = Mathf.Clamp01(PlayerPrefs.GetFloat(SfxVolumeKey, volumeSFX));
            volumeMusic = Mathf.Clamp01(PlayerPrefs.GetFloat(MusicVolumeKey, volumeMusic));
        }

        private void SaveVolumes()
        {
            PlayerPrefs.SetFloat(AllVolumeKey, allVolume);
            PlayerPrefs.SetFloat(SfxVolumeKey, volumeSFX);
            PlayerPrefs.SetFloat(MusicVolumeKey, volumeMusic);
            PlayerPrefs.Save();
        }

        /// <summary>
        /// Flushes PlayerPrefs before raising the events, so the change is already persisted even
        /// if a handler throws.
        /// </summary>
        private void NotifyChanged()
        {
            PlayerPrefs.Save();
            OnVariblesChanged?.Invoke();
            OnVariablesChanged?.Invoke();
        }
    }
}
