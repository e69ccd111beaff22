/*
 * Tracks, for each level, whether the player has unlocked it, and keeps that set saved. OnInit
 * loads saved statuses and adds locked entries for known levels that lack one. If no known level
 * is unlocked, it unlocks the first level, then saves. Level order and membership come from
 * GameLevelDataController through LocatorService, which must be resolvable before OnInit and the
 * unlock methods run. Storage goes to an IUserLevelStatusDataStore when one is set, from the
 * constructor or the gateway, and otherwise to UserLevelUnlockedService. Every unlock writes the
 * full set back.
 */
using System.Collections.Generic;
using System.Linq;
using System;
using UnityEngine;

namespace JalleVik.CoreSystems.GameLevels
{
    public class UserLevelUnlockedController
    {
        private UserLevelUnlockedService userLevelUnlockedService;
        /// <summary>
        /// When non-null, this store takes precedence over the service for every load and save.
        /// </summary>
        private IUserLevelStatusDataStore userLevelStatusDataStore;
        public Dictionary<string, UserLevelStatusData> UserLevelStatusDatas => userLevelStatusDatas;
        public bool IsInited { get; private set; }

        /// <summary>
        /// Keyed by LevelId. It can hold saved ids that are no longer among the known levels.
        /// </summary>
        private Dictionary<string, UserLevelStatusData> userLevelStatusDatas = new();

        private OnUserLevelUnlockedInitializeEvent onUserLevelUnlockedInitedEvent;
        private OnUserLevelUnlockedReleaseEvent onUserLevelUnlockedReleaseEvent;

        public UserLevelUnlockedController()
        {
            userLevelUnlockedService = new UserLevelUnlockedService();
        }
        public UserLevelUnlockedController(UserLevelUnlockedService service)
        {
            userLevelUnlockedService = service;
        }

        /// <summary>
        /// Only the store is set here. The service stays unset, so loads and saves depend on the
        /// store.
        /// </summary>
        public UserLevelUnlockedController(IUserLevelStatusDataStore dataStore)
        {
            userLevelStatusDataStore = dataStore;
        }

        public void OnInit()
        {
            // Without an injected store, the gateway is asked. It returns null if nothing is
            // registered, and then the service is used.
            if (userLevelStatusDataStore == null)
            {
                userLevelStatusDataStore = UserLevelStatusDataStoreGateway.GetDataStore();
            }

            List<UserLevelStatusDTO> userLevelStatuses = LoadUserLevelUnlockeds();
            foreach (UserLevelStatusDTO levelUnlocked in userLevelStatuses)
            {
                UserLevelStatusData userLevelStatusData = new UserLevelStatusData();
                userLevelStatusData.SetUserLevelStatusDTO(levelUnlocked);
                // Index assignment means a later saved entry with the same LevelId replaces an
                // earlier one.
                userLevelStatusDatas[levelUnlocked.LevelId] = userLevelStatusData;
            }

            GameLevelDataController gameLevelDataController = LocatorService.GetInstance<GameLevelDataController>();
            // The fill-in pass runs when any known level has no entry, also when stale saved ids
            // keep the counts equal.
            if (gameLevelDataController.GetAllGameLevels().Any(gameLevel => !userLevelStatusDatas.ContainsKey(gameLevel.GameLevelDTO.Value.LevelId)))
            {
                // For known levels L1, L2 and L3 with only L1 saved, L2 and L3 are added here as
                // locked entries.
                foreach (var gameLevel in gameLevelDataController.GetAllGameLevels())
                {
                    if (!userLevelStatusDatas.ContainsKey(gameLevel.GameLevelDTO.Value.LevelId))
                    {
                        UserLevelStatusData userLevelStatusData = new UserLevelStatusData();
                        userLevelStatusData.SetUserLevelStatusDTO(new UserLevelStatusDTO { LevelId = gameLevel.GameLevelDTO.Value.LevelId, IsUnlocked = false });
                        userLevelStatusDatas[gameLevel.GameLevelDTO.Value.LevelId] = userLevelStatusData;
                    }
                }
            }

            // Only known levels count, so saved unlocked ids that no longer match a level do not
            // prevent the default unlock.
            if (GetHighestUnlockedLevelId() == null)
            {
                UnlockDefault();
            }

            // Raised before IsInited becomes true, so listeners still see IsInited as false.
            EventBus<OnUserLevelUnlockedInitializeEvent>.Raise(onUserLevelUnlockedInitedEvent);
            // Persists any locked entries added above. When the default unlock ran, UnlockLevel
            // has already saved once.
            Save();
            IsInited = true;
        }

        private void UnlockDefault()
        {
            // If there is no first level, nothing is unlocked and the highest unlocked id stays
            // null.
            var firstGameLevelData = LocatorService.GetInstance<GameLevelDataController>().GetFirstGameLevel();
            if (firstGameLevelData != null)
            {
                Debug.Log("[UserLevelUnlockedController] Unlock Default Level: " + firstGameLevelData.GameLevelDTO.Value.LevelId);
                var defaultLevelId = firstGameLevelData.GameLevelDTO.Value.LevelId;
                UnlockLevel(defaultLevelId);
            }
        }

        /// <summary>
        /// Returns null when no level is unlocked.
        /// </summary>
        public UserLevelStatusData GetHighestUnlockedLevelStatusData()
        {
            return GetUserLevelStatusData(GetHighestUnlockedLevelId());
        }

        public UserLevelStatusData GetUserLevelStatusData(string levelId)
        {
            // A null id, as when no level is unlocked, gives null like an unknown id.
            if (levelId == null || !userLevelStatusDatas.TryGetValue(levelId, out var userLevelStatus))
            {
                return null;
            }
            return userLevelStatus;
        }
        /// <summary>
        /// A new list holding the same status objects as the dictionary.
        /// </summary>
        public List<UserLevelStatusData> GetAllUserLevelStatusData()
        {
            return userLevelStatusDatas.Values.ToList();
        }

        public UserLevelStatusDTO GetUserLevelStatusDTO(string levelId)
        {
            return GetUserLevelStatusData(levelId)?.UserLevelStatusDTO.Value;
        }
        public List<UserLevelStatusDTO> GetAllUserLevelStatusDTO()
        {
            // Builds the persisted list from the DTOs; every entry has one, UnlockLevel included.
            return userLevelStatusDatas.Values.Select(statusData => statusData.UserLevelStatusDTO.Value).ToList();
        }

        /// <summary>
        /// Loads from the store when one is set, and from the service otherwise.
        /// </summary>
        public List<UserLevelStatusDTO> LoadUserLevelUnlockeds()
        {
            if (userLevelStatusDataStore != null)
            {
                return userLevelStatusDataStore.LoadUserLevelStatuses();
            }

            return userLevelUnlockedService.LoadUserLevelUnlockeds();
        }
        public void SaveUserLevelUnlockeds(List<UserLevelStatusDTO> userLevelUnlockeds)
        {
            if (userLevelStatusDataStore != null)
            {
                userLevelStatusDataStore.SaveUserLevelStatuses(userLevelUnlockeds);
                return;
            }

            userLevelUnlockedService.SaveUserLevelUnlockeds(userLevelUnlockeds);
        }

        /// <summary>
        /// Writes the whole current set, built from every entry's DTO, rather than only the changed
        /// entry.
        /// </summary>
        public void Save()
        {
            SaveUserLevelUnlockeds(GetAllUserLevelStatusDTO());
        }

        public void UnlockLevel(string levelId)
        {
            // An already-unlocked level causes neither a change nor a save.
            if (IsLevelUnlocked(levelId))
            {
                return;
            }

            UserLevelStatusData statusData = GetUserLevelStatusData(levelId);
            if (statusData == null)
            {
                // An unknown id gets a new entry with its own DTO, so the unlock is saved with it.
                statusData = new UserLevelStatusData();
                statusData.SetUserLevelStatusDTO(new UserLevelStatusDTO { LevelId = levelId });
            }
            statusData.SetIsUnlocked(true);
            
            // Needed for a newly created entry. For an existing entry, the same object is stored
            // again.
            userLevelStatusDatas[levelId] = statusData;
            Save();
        }

        /// <summary>
        /// Unlocks the level after the current one, but only if the current level is not below the
        /// highest unlocked level. With levels [A,B,C,D] and C the highest unlocked, B does
        /// nothing, C unlocks D, and D does nothing because no level follows it. When nothing is
        /// unlocked, the index is -1, so any known level passes.
        /// </summary>
        public void UnlockNextLevel(string currentLevelId)
        {
            GameLevelDataController gameLevelController = LocatorService.GetInstance<GameLevelDataController>();
            if (gameLevelController == null)
            {
                return;
            }
            List<GameLevelData> allLevels = gameLevelController.GetAllGameLevels();
            GameLevelData currentLevel = gameLevelController.GetGameLevelById(currentLevelId);
            if (currentLevel == null)
            {
                return;
            }

            int highestUnlockedLevelIndex = GetHighestUnlockedLevelIndex(gameLevelController);
            int currentLevelIndex = allLevels.IndexOf(currentLevel);
            // The "< 0" case covers a level returned by id that IndexOf does not find in the list.
            if (currentLevelIndex < 0 || currentLevelIndex < highestUnlockedLevelIndex || currentLevelIndex + 1 >= allLevels.Count)
            {
                return;
            }

            UnlockLevel(allLevels[currentLevelIndex + 1].GameLevelDTO.Value.LevelId);
        }
        /// <summary>
        /// False for an id with no entry. The id must not be null, because TryGetValue throws on a
        /// null key.
        /// </summary>
        public bool IsLevelUnlocked(string levelId)
        {
            return userLevelStatusDatas.TryGetValue(levelId, out var statusData) && statusData.IsUnlocked.Value;
        }
        /// <summary>
        /// Scans from the end of the level list, so "highest" means the last unlocked level in list
        /// order. With [A,B,C] where A and C are unlocked, the result is C even though B is locked.
        /// </summary>
        public string GetHighestUnlockedLevelId()
        {
            List<GameLevelData> allLevels = LocatorService.GetInstance<GameLevelDataController>().GetAllGameLevels();
            for (int i = allLevels.Count - 1; i >= 0; i--)
            {
                string levelId = allLevels[i].GameLevelDTO.Value.LevelId;
                if (IsLevelUnlocked(levelId))
                {
                    return levelId;
                }
            }
            return null;
        }

        /// <summary>
        /// Same backward scan as GetHighestUnlockedLevelId, returning the index instead, or -1 when
        /// no level is unlocked or the controller is missing.
        /// </summary>
        private int GetHighestUnlockedLevelIndex(GameLevelDataController gameLevelController)
        {
            if (gameLevelController == null)
            {
                return -1;
            }

            List<GameLevelData> allLevels = gameLevelController.GetAllGameLevels();
            for (int i = allLevels.Count - 1; i >= 0; i--)
            {
                string levelId = allLevels[i].GameLevelDTO.Value.LevelId;
                if (IsLevelUnlocked(levelId))
                {
                    return i;
                }
            }
            return -1;
        }
        /// <summary>
        /// Same result as GetHighestUnlockedLevelStatusData.
        /// </summary>
        public UserLevelStatusData GetUserLevelStatusData()
        {
            return GetUserLevelStatusData(GetHighestUnlockedLevelId());
        }

        /// <summary>
        /// Clearing also drops the locked fill-in entries, so after this the set and the saved list
        /// hold only the first level, or nothing if there is no first level.
        /// </summary>
        public void ResetAllUnlockedLevels()
        {
            userLevelStatusDatas.Clear();
            UnlockDefault();
            Save();
        }

        /// <summary>
        /// The release event fires before clearing. The store reference is dropped even if it was
        /// injected, so a later OnInit asks the gateway again and the service reopens its storage
        /// on first use.
        /// </summary>
        public void OnRelease()
        {
            EventBus<OnUserLevelUnlockedReleaseEvent>.Raise(onUserLevelUnlockedReleaseEvent);
            userLevelStatusDatas.Clear();
            userLevelUnlockedService?.OnRelease();
            userLevelStatusDataStore = null;
            IsInited = false;
        }
    }
}
