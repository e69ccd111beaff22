/*
 * Holds one level's DTO for the level loader, plus a JSON text field. Two editor context-menu
 * actions convert between them: one writes the DTO out as indented JSON, the other overwrites the
 * DTO from the stored JSON.
 */
using UnityEngine;
using Newtonsoft.Json;

namespace FarmDesk.Gameplay.Feature.GameState
{
    [CreateAssetMenu(fileName = "SO_FarmLevel", menuName = "FarmDesk/Gameplay/Farm Level")]
    public class FarmLevelSO : ScriptableObject
    {
        [Header("LEVEL DATA")]
        [SerializeField] private FarmLevelDTO levelDTO;

        [Header("GENERATED DATA")]
        [SerializeField] private string jsonData;

        public FarmLevelDTO LevelDTO => levelDTO;

        public string GetJsonData() => jsonData;

        [ContextMenu("Generate Json Data")]
        private void GenerateJsonData()
        {
            jsonData = JsonConvert.SerializeObject(levelDTO, Formatting.Indented);
        }

        [ContextMenu("Generate Level DTO From Json")]
        private void GenerateLevelDTOFromJson()
        {
            levelDTO = JsonConvert.DeserializeObject<FarmLevelDTO>(jsonData);
        }
    }
}
