/*
 * Holds one level's data as a serializable record whose JSON field names are fixed by attributes,
 * so it can round-trip through Newtonsoft. Two derived getters turn the level name into a numeric
 * index and a fallback title. The level lists are sorted by that index.
 */
using Newtonsoft.Json;
using UnityEngine;

namespace JalleVik.CoreSystems.GameLevels
{
    [System.Serializable]
    public class GameLevelDTO
    {
        [JsonProperty("levelId")] public string LevelId;
        [JsonProperty("levelName")] public string LevelName;
        [JsonProperty("levelDisplayName")] public string LevelDisplayName;
        [JsonProperty("isTutorialLevel")] public bool IsTutorialLevel;
        [JsonProperty("targetScore")] public int TargetScore;
        [JsonProperty("coinReward")] public int CoinReward;
        [JsonProperty("levelScriptableObject")] public ScriptableObject LevelScriptableObject;
        /// <summary>
        /// Parses LevelName as an integer, so the name "12" gives 12. A null, empty or non-numeric
        /// name gives 0 and sorts together with level 0.
        /// </summary>
        public int LevelIndex
        {
            get
            {
                if (!int.TryParse(LevelName, out var index))
                    return 0;
                return index;
            }
        }

        /// <summary>
        /// Falls back to "LEVEL n" built from LevelIndex when no display name is set. For example,
        /// a blank display name with the name "3" gives "LEVEL 3".
        /// </summary>
        public string DisplayName
        {
            get
            {
                if (string.IsNullOrWhiteSpace(LevelDisplayName))
                    return $"LEVEL {LevelIndex}";
                return LevelDisplayName;
            }
        }

        /// <summary>
        /// Starts empty, so a default-constructed DTO reports zero keys. GameLevelData compares its
        /// count of loaded prefabs against this list's count.
        /// </summary>
        [JsonProperty("levelAddressableKeies")] public System.Collections.Generic.List<string> LevelAddressableKeies = new();

        public GameLevelDTO() { }

        public GameLevelDTO(string levelId, string levelName, System.Collections.Generic.List<string> levelAddressableKeies)
        {
            this.LevelId = levelId;
            this.LevelName = levelName;
            this.LevelAddressableKeies = levelAddressableKeies;
        }
    }
}
