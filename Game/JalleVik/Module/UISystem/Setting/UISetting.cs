/*
 * Settings panel with music and sound volume sliders and a close button. The caller passes a Data
 * object to Show, and the panel copies its volumes into the sliders. When the user moves a slider,
 * the panel clamps the value to 0–1, writes it back into that Data and invokes the matching
 * callback. Listeners are attached in Awake and removed on destroy. Slider input made before any
 * Data is shown changes only the slider.
 */
using System;
using JalleVik.Framework.Core.AudioSystem;
using JalleVik.Core.UISystem.UICoreSystem;
using UnityEngine;
using UnityEngine.UI;
using LocatorService = JalleVik.Core.UISystem.LocatorService;
using Singleton = JalleVik.Core.UISystem.Singleton<JalleVik.Core.UISystem.UICoreSystem.UIManager>;

namespace JalleVik.Module.UISystem.Setting
{
    [DisallowMultipleComponent]
    [AddComponentMenu("PribeNo/UISystem/UISetting")]
    public class UISetting : UIBase
    {
        /// <summary>
        /// Carries the current volumes in and the user's changes out; the panel writes into this
        /// same object rather than a copy.
        /// </summary>
        public class Data
        {
            public float BackgroundVolume = 1f;
            public float SoundVolume = 1f;

            public Action<float> OnBackgroundVolumeChanged;
            public Action<float> OnSoundVolumeChanged;
        }

        [Header("VOLUME")]
        [SerializeField] private Slider backgroundVolumeSlider;
        [SerializeField] private Slider soundVolumeSlider;
        [Header("BUTTONS")]
        [SerializeField] private Button closeButton;

        private Data data;

        private void Awake()
        {
            RegisterEvents();
        }

        private void RegisterEvents()
        {
            ResolveReferences();

            backgroundVolumeSlider?.onValueChanged.AddListener(OnMusicVolumeChanged);
            soundVolumeSlider?.onValueChanged.AddListener(OnSoundVolumeChanged);
            closeButton?.onClick.AddListener(OnCloseButtonClicked);
        }

        private void UnregisterEvents()
        {
            backgroundVolumeSlider?.onValueChanged.RemoveListener(OnMusicVolumeChanged);
            soundVolumeSlider?.onValueChanged.RemoveListener(OnSoundVolumeChanged);
            closeButton?.onClick.RemoveListener(OnCloseButtonClicked);
        }

        private void OnCloseButtonClicked()
        {
            // Hides the panel through the UI manager by its Setting id rather than deactivating
            // this object directly.
            Singleton.Instance.Hide((long)UINameID.Setting);
        }

        private void OnMusicVolumeChanged(float volume)
        {
            volume = Mathf.Clamp01(volume);

            if (data != null)
            {
                data.BackgroundVolume = volume;
            }

            data?.OnBackgroundVolumeChanged?.Invoke(volume);
        }

        private void OnSoundVolumeChanged(float volume)
        {
            volume = Mathf.Clamp01(volume);

            if (data != null)
            {
                data.SoundVolume = volume;
            }

            data?.OnSoundVolumeChanged?.Invoke(volume);
        }

        public override void Show(params object[] parameter)
        {
            // The click sound plays on every Show, even when no usable Data is passed and the call
            // returns early.
            LocatorService.GetMonoInstance<AudioManager>()?.PlaySFX((long)AudioSystem.SoundName.SOUND_EFFECT_CLICK_BUTTON);

            // Without a Data in the first slot, the previously held Data and the slider values
            // stay as they were.
            if (parameter == null || parameter.Length == 0 || parameter[0] is not Data newData)
            {
                return;
            }

            data = newData;
            RefreshView();
        }

        public void RefreshView()
        {
            if (data == null)
            {
                return;
            }

            ResolveReferences();
            NormalizeVolumeSlider(backgroundVolumeSlider, data.BackgroundVolume);
            NormalizeVolumeSlider(soundVolumeSlider, data.SoundVolume);
        }

        private void NormalizeVolumeSlider(Slider slider, float value)
        {
            if (slider == null)
            {
                return;
            }

            // Forces a continuous 0 to 1 range so the stored volume maps straight onto the slider.
            slider.minValue = 0f;
            slider.maxValue = 1f;
            slider.wholeNumbers = false;
            // SetValueWithoutNotify keeps the refresh from firing the slider listeners, which
            // would otherwise echo the stored volume back into Data and its callbacks.
            slider.SetValueWithoutNotify(Mathf.Clamp01(value));
        }

        private void ResolveReferences()
        {
        }

        private void OnDestroy()
        {
            OnRelease();
        }

        public void OnRelease()
        {
            UnregisterEvents();
            // Releases the reference to the caller's Data after the listeners are removed.
            data = null;
        }
    }
}
