using System;
using JalleVik.CoreSystems.Database.Services;
using UnityEngine;

namespace JalleVik.CoreSystems.Settings
{
    /// <summary>
    /// Serialized as a whole by the local data service. Volumes run from 0 to 1.
    /// </summary>
    [Serializable]
    public class UserSettingData
    {
        public float MusicVolume = 1f;
        public float SoundVolume = 1f;
    }

    public struct OnUserSettingDataInitializeEvent : IEvent
    {
    }

    /// <summary>
    /// Holds the player's music and sound volumes (0 to 1, 1 by default) and saves each change
    /// through the local data service, as the user profile does.
    /// </summary>
    public class UserSettingDataController
    {
        private readonly ILocalDataService dataService = LocalDataServiceFactory.CreateDefault();
        private UserSettingData userSettingData = new UserSettingData();

        public bool IsInited { get; private set; }

        public void OnInit()
        {
            this.userSettingData = this.dataService.LoadData<UserSettingData>() ?? new UserSettingData();
            this.dataService.SaveData(this.userSettingData, overwrite: true);

            EventBus<OnUserSettingDataInitializeEvent>.Raise(new OnUserSettingDataInitializeEvent());
            Debug.Log("[UserSettingDataController] Loaded | SUCCESS");
            this.IsInited = true;
        }

        public float GetMusicVolume() => this.userSettingData.MusicVolume;

        public float GetSoundVolume() => this.userSettingData.SoundVolume;

        public void SetMusicVolume(float volume)
        {
            this.userSettingData.MusicVolume = Mathf.Clamp01(volume);
            this.dataService.SaveData(this.userSettingData, overwrite: true);
        }

        public void SetSoundVolume(float volume)
        {
            this.userSettingData.SoundVolume = Mathf.Clamp01(volume);
            this.dataService.SaveData(this.userSettingData, overwrite: true);
        }
    }
}
