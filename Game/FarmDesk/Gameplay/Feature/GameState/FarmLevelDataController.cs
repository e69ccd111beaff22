/*
 * Loads farm level definitions from ScriptableObject assets under a Resources path, keys them by
 * level id, and offers lookups, id-ordered navigation and a chosen level. InitAsync builds a
 * loader and config set, then waits for it to load. The config set's completion callback rebuilds
 * the dictionary, picks a default ChosenLevel, marks the controller initialised, and announces
 * this through OnInitCompleted and the event bus. Release clears that state and both flags so
 * InitAsync can run again.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using JalleVik.CoreSystems;
using JalleVik.CoreSystems.Database;
using JalleVik.CoreSystems.Database.Services;
using JalleVik.Core.Common;
using Cysharp.Threading.Tasks;
using Newtonsoft.Json;
using UnityEngine;

namespace FarmDesk.Gameplay.Feature.GameState
{
    [Serializable]
    public class FarmLevelDTO
    {
        [JsonProperty("levelId")] public string LevelId;
        [JsonProperty("displayName")] public string DisplayName;
        [JsonProperty("moneyTarget")] public int MoneyTarget;
        /// <summary>
        /// These initialisers are the fallback values when a DTO is built through the parameterless
        /// constructor and a field is absent. For example, a JSON entry without handSize yields
        /// HandSize 5.
        /// </summary>
        [JsonProperty("harvestTurnCount")] public int HarvestTurnCount = 4;
        [JsonProperty("compostActionCount")] public int CompostActionCount = 2;
        [JsonProperty("handSize")] public int HandSize = 5;
        [JsonProperty("basketCapacity")] public int BasketCapacity = 5;

        public FarmLevelDTO() { }

        public FarmLevelDTO(string levelId, string displayName, int moneyTarget)
        {
            LevelId = levelId;
            DisplayName = displayName;
            MoneyTarget = moneyTarget;
        }
    }

    /// <summary>
    /// Keys each level asset by the LevelId inside its DTO and stores that DTO as the value.
    /// </summary>
    public class FarmLevelDataConfigs : BaseDataConfigs<FarmLevelSO, FarmLevelDTO>
    {
        public FarmLevelDataConfigs(ISODataLoader<FarmLevelSO> loader) 
            : base(loader, so => so.LevelDTO.LevelId, so => so.LevelDTO) { }
    }

    public class FarmLevelDataController
    {
        private const string ResourceSoPath = "SODatas/FarmLevels";

        private FarmLevelDataConfigs levelDataConfigs;

        private readonly Dictionary<string, FarmLevelData> levelDatas = new();
        public IReadOnlyDictionary<string, FarmLevelData> LevelDatas => levelDatas;
        public FarmLevelData ChosenLevel { get; private set; }

        public bool IsInited { get; private set; }
        public bool IsIniting { get; private set; }

        public event Action OnInitCompleted;

        public async UniTask InitAsync()
        {
            // Calls made during loading, and repeat calls after success, return at once; only
            // Release clears both flags.
            if (IsInited || IsIniting) return;

            IsIniting = true;

            var loader = new ResourcesSODataLoader<FarmLevelSO>(
                new JalleVik.CoreSystems.Database.Services.ResourceSOService.ResourceSOServiceGeneric<FarmLevelSO>(ResourceSoPath));

            levelDataConfigs = new FarmLevelDataConfigs(loader);
            // Removing before adding keeps UpdateLevelDataDictionary attached only once.
            levelDataConfigs.OnInitCompleted -= UpdateLevelDataDictionary;
            levelDataConfigs.OnInitCompleted += UpdateLevelDataDictionary;

            // IsInited is set inside UpdateLevelDataDictionary, not here, so it becomes true only
            // once the config set raises OnInitCompleted.
            await levelDataConfigs.LoadAsync();

            IsIniting = false;
        }

        private void UpdateLevelDataDictionary()
        {
            levelDatas.Clear();

            foreach (var dto in levelDataConfigs.Data.Values)
            {
                // Entries with a null DTO or a blank id are dropped, and for a duplicate id the
                // first one enumerated wins.
                if (dto == null || string.IsNullOrWhiteSpace(dto.LevelId)) continue;
                if (levelDatas.ContainsKey(dto.LevelId)) continue;

                var data = new FarmLevelData();
                data.SetLevelDTO(dto);
                levelDatas.Add(dto.LevelId, data);
            }

            // A level chosen earlier through SetChosenLevel survives a rebuild, because only a
            // null ChosenLevel is replaced. It stays null if no level loaded.
            ChosenLevel ??= GetFirstLevel();
            IsInited = true;
            OnInitCompleted?.Invoke();
            EventBus<OnInitializeFarmLevelDataControllerEvent>.Raise(default);

            Debug.Log($"[FarmLevelDataController] Loaded | SUCCESS | Total Levels: {levelDatas.Count}");
        }

        public FarmLevelData GetLevelById(string id)
        {
            return !string.IsNullOrEmpty(id) && levelDatas.TryGetValue(id, out var data) ? data : null;
        }

        public FarmLevelData GetFirstLevel()
        {
            // Uses dictionary enumeration order, not the id order of GetAllLevelsSorted, and
            // returns null when nothing is loaded.
            return levelDatas.Values.FirstOrDefault();
        }

        public List<FarmLevelData> GetAllLevels()
        {
            // Returns a fresh list, so changing it leaves the dictionary untouched.
            return new List<FarmLevelData>(levelDatas.Values);
        }

        public FarmLevelData GetLevelAtIndex(int index)
        {
            // The index refers to the id-sorted list, which is rebuilt on every call; an
            // out-of-range index gives null.
            var levels = GetAllLevelsSorted();
            if (index < 0 || index >= levels.Count) return null;
            return levels[index];
        }

        public FarmLevelData GetNextLevel(FarmLevelData currentLevel)
        {
            if (currentLevel == null) return GetFirstLevel();

            var levels = GetAllLevelsSorted();
            // When the current level's id is not found, FindIndex gives -1, so nextIndex is 0 and
            // the first sorted level is returned; the last level yields null.
            int currentIndex = levels.FindIndex(level =>
                level?.LevelDTO.Value?.LevelId == currentLevel.LevelDTO.Value?.LevelId);
            int nextIndex = currentIndex + 1;

            if (nextIndex < 0 || nextIndex >= levels.Count) return null;

            return levels[nextIndex];
        }

        /// <summary>
        /// Sorts by LevelId with the default string comparer, not numerically, so 'level_10' comes
        /// before 'level_2'.
        /// </summary>
        public List<FarmLevelData> GetAllLevelsSorted()
        {
            return levelDatas.Values
                .OrderBy(level => level?.LevelDTO.Value?.LevelId)
                .ToList();
        }

        public void SetChosenLevel(FarmLevelData levelData)
        {
            ChosenLevel = levelData;
        }

        public void Release()
        {
            EventBus<OnReleaseFarmLevelDataControllerEvent>.Raise(default);
            levelDataConfigs?.Release();
            levelDatas.Clear();
            ChosenLevel = null;
            // Dropping all subscribers and resetting both flags returns the controller to its
            // state before InitAsync, so a later InitAsync starts fresh.
            OnInitCompleted = null;
            IsInited = false;
            IsIniting = false;
        }
    }

    [Serializable]
    public class FarmLevelData
    {
        public ObservableVariable<FarmLevelDTO> LevelDTO = new();

        public void SetLevelDTO(FarmLevelDTO levelDTO)
        {
            LevelDTO.Value = levelDTO;
        }
    }
}
