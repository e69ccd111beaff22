/*
 * A level asset that pairs a GameLevelDTO with its gameplay level asset and keeps a JSON copy of
 * the DTO in a serialized text field. Two editor context-menu actions convert between the DTO and
 * that text using indented Newtonsoft JSON. GetJsonData returns the stored text without
 * regenerating it.
 */
using Gameplay.Feature.Grid;
using JalleVik.CoreSystems.GameLevels;
using Newtonsoft.Json;
using UnityEngine;
namespace JalleVik.CoreSystems.GameLevels
{
    [CreateAssetMenu(fileName = "SO_GameLevel", menuName = "ValreTix/Base/GameLevelSO")]
    public class GameLevelSO : ScriptableObject
    {
        [Header("GAME LEVEL DATAS")]
        [SerializeField] private GameLevelDTO gameLevelDTO;
        public GameLevelDTO GameLevelDTO => gameLevelDTO;
        [Header("GAMEPLAY LEVEL DATAS")]
        [SerializeField] private GameplayLevelSO gameplayLevelSO;
        public GameplayLevelSO GameplayLevelSO => gameplayLevelSO;
        [Header("GENERATED DATAS")]
        [SerializeField] private string JsonData;
        public void SetGameLevelDTO(GameLevelDTO dto)
        {
            gameLevelDTO = dto;
        }
        public string GetJsonData()
        {
            return JsonData;
        }
        [ContextMenu("Generate Json Data")]
        private void GenerateJsonData()
        {
            JsonData = JsonConvert.SerializeObject(gameLevelDTO, Formatting.Indented);
        }
        [ContextMenu("Generate GameLevel DTO From Json")]
        private void GenerateGameLevelDTOFromJson()
        {
            // Replaces the whole DTO from the stored text, so inspector edits made since the last
            // generate are lost.
            gameLevelDTO = JsonConvert.DeserializeObject<GameLevelDTO>(JsonData);
        }

    }
}
