/*
 * Loads every level asset through either a Resources-path loader or an Addressables-label loader,
 * chosen by a flag. It builds an id-keyed table of per-level runtime records, and each record
 * starts fetching its prefabs as it is added. InitAsync must finish before lookups return
 * anything; it fills the table, marks the controller initialised, then fires the completion
 * callback and the bus event. Next, first-playable and highest-level queries re-sort the table by
 * LevelIndex on each call. Prefab load handles are collected so that Release can free them along
 * with the table and the subscribers.
 */
using Cysharp.Threading.Tasks;
using JalleVik.CoreSystems.Database.Services.AddressableSOService;
using JalleVik.CoreSystems.Database.Services.ResourceSOService;
using JalleVik.Core.Common;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;


namespace JalleVik.CoreSystems.GameLevels
{
    /// <summary>
    /// Runtime state for one level: its DTO, level asset and gameplay asset as observables, plus
    /// the prefabs loaded so far and the keys they came from.
    /// </summary>
    [Serializable]
    public class GameLevelData
    {
        public void SetGameLevelDTO(GameLevelDTO gameLevelDTO)
        {
            this.GameLevelDTO.Value = gameLevelDTO;
        }
        /// <summary>
        /// Keeps GameplayLevelSO in step with the level asset; passing null clears both.
        /// </summary>
        public void SetGameLevelSO(GameLevelSO gameLevelSO)
        {
            this.GameLevelSO.Value = gameLevelSO;
            this.GameplayLevelSO.Value = gameLevelSO != null ? gameLevelSO.GameplayLevelSO : null;
        }

        /// <summary>
        /// GameLevelDTO.Value must be set first, because the count check reads its key list. Keys
        /// are recorded only once, but every call adds a prefab. With three keys, the third
        /// successful load sets IsLoaded.
        /// </summary>
        public void CacheLevelPrefab(GameObject prefab, string addressableKey = null)
        {
            if (!string.IsNullOrEmpty(addressableKey)
                && !CachedLevelKeyLoaded.Contains(addressableKey))
            {
                CachedLevelKeyLoaded.Add(addressableKey);
            }

            CachedLevelPrefabs.Add(prefab);
            // Using >= rather than == means extra prefabs never undo or skip the loaded state.
            if (CachedLevelPrefabs.Count >= GameLevelDTO.Value.LevelAddressableKeies.Count)
            {
                IsLoaded.Value = true;
            }
        }

        public ObservableVariable<GameLevelDTO> GameLevelDTO = new ObservableVariable<GameLevelDTO>();
        public ObservableVariable<GameLevelSO> GameLevelSO = new ObservableVariable<GameLevelSO>();
        public ObservableVariable<Gameplay.Feature.Grid.GameplayLevelSO> GameplayLevelSO = new ObservableVariable<Gameplay.Feature.Grid.GameplayLevelSO>();
        public ObservableVariable<bool> IsLoaded = new ObservableVariable<bool>(false);
        public List<string> CachedLevelKeyLoaded = new();
        public List<GameObject> CachedLevelPrefabs = new();
    }

    public class GameLevelDataController
    {
        #region VARIABLES

        /// <summary>
        /// Returns the controller's own dictionary, so changes made through it affect every lookup.
        /// </summary>
        public Dictionary<string, GameLevelData> GameLevelsById => gameLevelsById;
        public GameLevelData GameLevelChosen => gameLevelChosen;
        public bool IsInited { get; private set; }
        public bool IsIniting { get; private set; }
        public event Action OnInitCompleted;

        private readonly string RESOURCE_SO_PATH = "SODatas/Levels";
        private readonly string ADDRESSABLE_SO_LABEL = "GameLevelSOs";

        private GameLevelDataConfigs gameLevelDataConfigs;
        private ResourcesSODataLoader<GameLevelSO> gameLevelService;
        private AddressableSOServiceGeneric<GameLevelSO> addressableGameLevelService;
        private bool useAddressables;
        private Dictionary<string, GameLevelData> gameLevelsById = new();
        private GameLevelData gameLevelChosen;
        private readonly List<AsyncOperationHandle<GameObject>> levelPrefabHandles = new();

        #endregion

        #region INIT && RELEASE
        public async UniTask InitAsync(bool useAddressables = false)
        {
            // A repeated or overlapping call returns at once; a second caller does not wait for
            // the first load to finish.
            if (IsInited || IsIniting)
                return;

            IsIniting = true;
            this.useAddressables = useAddressables;
            IList<GameLevelSO> gameLevelSOs;
            ISODataLoader<GameLevelSO> loader;
            if (!useAddressables)
            {
                loader = new ResourcesSODataLoader<GameLevelSO>(new ResourceSOServiceGeneric<GameLevelSO>(RESOURCE_SO_PATH));
            }
            else
            {          
                loader = new AddressablesDataLoader<GameLevelSO>(new AddressableSOServiceGeneric<GameLevelSO>(ADDRESSABLE_SO_LABEL));
            }
            // The finally clears IsIniting even if loading throws. IsInited then stays false, so a
            // later call can retry.
            try
            {
                gameLevelSOs = await loader.LoadAsync();

                UpdateGameLevelDataDictionary(gameLevelSOs);
            }
            finally
            {
                IsIniting = false;
            }
        }
        private void UpdateGameLevelDataDictionary(IList<GameLevelSO> gameLevelSOs)
        {
            // A null result is treated as empty, so init still completes and notifies with zero
            // levels.
            if (gameLevelSOs == null) gameLevelSOs = new List<GameLevelSO>();
            Debug.Log("[GameLevelDataController] Loaded | SUCCESS | Total GameLevels: " + gameLevelSOs.Count);

            // Drops null assets and assets without a DTO before sorting, because the sort and the
            // id checks read the DTO.
            var orderedLevelSOs = gameLevelSOs
                .Where(so => so != null && so.GameLevelDTO != null)
                .ToList();

            // Inserts levels in ascending LevelIndex order. Levels whose names do not parse all
            // share index 0.
            orderedLevelSOs.Sort((a, b) => a.GameLevelDTO.LevelIndex.CompareTo(b.GameLevelDTO.LevelIndex));

            foreach (var levelSO in orderedLevelSOs)
            {
                var gameLevelDTO = levelSO.GameLevelDTO;
                string levelId = gameLevelDTO.LevelId;
                // Levels with an empty id are skipped. For a repeated id, the first one in index
                // order is kept and later ones are ignored.
                if (!string.IsNullOrEmpty(levelId) && !gameLevelsById.ContainsKey(levelId))
                {
                    GameLevelData gameLevelData = new GameLevelData();
                    gameLevelData.SetGameLevelSO(levelSO);
                    gameLevelData.SetGameLevelDTO(gameLevelDTO);
                    gameLevelsById.Add(levelId, gameLevelData);
                    // Prefab loading starts only after the DTO is set, because CacheLevelPrefab
                    // reads the DTO's key count.
                    LoadLevelPrefabsForLevel(gameLevelData);
                }
            }
            // The flag is set before notifying, so handlers already see the controller as
            // initialised.
            IsInited = true;
            OnInitCompleted?.Invoke();
            EventBus<OnInitializeGameLevelDataControllerEvent>.Raise(new OnInitializeGameLevelDataControllerEvent { });
        }
        /// <summary>
        /// Starts an asynchronous Addressables load for each non-empty key not yet in the level's
        /// loaded-key list. Results arrive later through Completed. A level with no keys returns
        /// early, and its IsLoaded stays false.
        /// </summary>
        public void LoadLevelPrefabsForLevel(GameLevelData gameLevelData)
        {
            Debug.Log("[GameLevelDataController] LoadLevelPrefabsForLevel | Level: " + gameLevelData.GameLevelDTO.Value.LevelName);
            List<string> addressableKeys = gameLevelData.GameLevelDTO.Value.LevelAddressableKeies;

            if (addressableKeys == null || addressableKeys.Count == 0)
            {
                return;
            }

            foreach (string addressableKey in addressableKeys)
            {
                if (!string.IsNullOrEmpty(addressableKey)
                    && !gameLevelData.CachedLevelKeyLoaded.Contains(addressableKey))
                {
                    // The handle is kept so Release can free the prefab.
                    var loadHandle = Addressables.LoadAssetAsync<GameObject>(addressableKey);
                    levelPrefabHandles.Add(loadHandle);
                    loadHandle.Completed += handle =>
                    {
                        // A failed load is not cached, so that level never reaches its key count
                        // and IsLoaded stays false. Its handle is still kept for Release.
                        if (handle.Status == AsyncOperationStatus.Succeeded)
                        {
                            GameObject prefab = handle.Result;
                            gameLevelData.CacheLevelPrefab(prefab, addressableKey);
                        }
                    };
                }
            }
        }
        #endregion

        #region GET LEVEL
        /// <summary>
        /// Returns null for an unknown id; a null id makes the dictionary lookup throw.
        /// </summary>
        public GameLevelData GetGameLevelById(string id)
        {
            if (!gameLevelsById.ContainsKey(id))
            {
                return null;
            }
            return gameLevelsById[id];
        }

        /// <summary>
        /// Returns null on an empty table; otherwise it returns the first value the dictionary
        /// enumerates, without sorting.
        /// </summary>
        public GameLevelData GetFirstGameLevel()
        {
            if (gameLevelsById.Count <= 0)
            {
                return null;
            }
            return gameLevelsById.Values.First();
        }

        public GameLevelData GetFirstPlayableGameLevel()
        {
            // Picks the lowest-index level whose DTO is present and not flagged as a tutorial. It
            // returns null when the table is empty or every level is a tutorial.
            return GetAllGameLevels().FirstOrDefault(level => level?.GameLevelDTO.Value?.IsTutorialLevel == false);
        }

        // get list of all levels sorted by level index
        public List<GameLevelData> GetAllGameLevels()
        {
            // Builds a fresh list on every call, so callers may modify it. Levels sharing an index
            // keep no guaranteed relative order after the sort.
            List<GameLevelData> gameLevelDatas = new List<GameLevelData>();
            foreach (var value in gameLevelsById.Values)
            {
                gameLevelDatas.Add(value);
            }
            gameLevelDatas.Sort((a, b) => a.GameLevelDTO.Value.LevelIndex.CompareTo(b.GameLevelDTO.Value.LevelIndex));
            return gameLevelDatas;
        }

        // is level default or not
        public bool IsDefaultGameLevel(string levelId)
        {
            // Compares against GetFirstGameLevel, so the answer follows the dictionary's
            // enumeration order, not a sort. An empty table answers false.
            var firstLevel = GetFirstGameLevel();
            if (firstLevel == null) return false;
            return firstLevel.GameLevelDTO.Value.LevelId == levelId;
        }

        // is level highest or not
        public bool IsHighestGameLevel(string levelId)
        {
            // The highest level is the last entry after sorting by LevelIndex; an empty table
            // answers false.
            List<GameLevelData> gameLevelDatas = GetAllGameLevels();
            if (gameLevelDatas.Count == 0) return false;
            return gameLevelDatas[gameLevelDatas.Count - 1].GameLevelDTO.Value.LevelId == levelId;
        }

        /// <summary>
        /// Finds the id in the sorted list and returns the entry after it. With indices 1, 2 and 3
        /// and the id of level 2, level 3 is returned. Null is returned both for the last level and
        /// for an unknown id.
        /// </summary>
        public GameLevelData GetNextLevel(string currentLevelId)
        {
            List<GameLevelData> gameLevels = GetAllGameLevels();

            for (int i = 0; i < gameLevels.Count; i++)
            {
                if (gameLevels[i].GameLevelDTO.Value.LevelId == currentLevelId)
                {
                    // Nếu có cấp độ tiếp theo, trả về cấp độ đó
                    if (i < gameLevels.Count - 1)
                    {
                        return gameLevels[i + 1];
                    }
                    else
                    {
                        // Nếu là cấp độ cuối cùng, trả về null
                        return null;
                    }
                }
            }

            return null; // Trường hợp không tìm thấy
        }

        /// <summary>
        /// Stores whatever is passed, including null or a level not in the table;
        /// GetChosenGameLevel returns it unchanged.
        /// </summary>
        public void SetChosenGameLevel(GameLevelData gameLevelData)
        {
            gameLevelChosen = gameLevelData;
        }

        public GameLevelData GetChosenGameLevel()
        {
            return gameLevelChosen;
        }
        #endregion

        /// <summary>
        /// Raises the release event while the table is still filled, then clears levels and frees
        /// the prefab handles. It then drops init subscribers and resets IsInited, so InitAsync can
        /// run again.
        /// </summary>
        public void Release()
        {
            EventBus<OnReleaseGameLevelDataControllerEvent>.Raise(new OnReleaseGameLevelDataControllerEvent { });
            gameLevelsById.Clear();
            foreach (var handle in levelPrefabHandles)
            {
                // IsValid skips handles that are no longer valid, so Release only frees live ones.
                if (handle.IsValid())
                    Addressables.Release(handle);
            }
            levelPrefabHandles.Clear();
            OnInitCompleted = null;
            IsInited = false;
        }
    }
}
#region EVENT
/// <summary>
/// Data-free bus events: the controller raises the first at the start of Release and the second at
/// the end of init.
/// </summary>
public struct OnReleaseGameLevelDataControllerEvent : IEvent
{
}
public struct OnInitializeGameLevelDataControllerEvent : IEvent
{
}
#endregion
