/*
 * Asset holding one card's DTO as edited in the inspector, plus a JSON copy of it; two
 * context-menu commands convert between the DTO and the JSON text in either direction.
 */
using Newtonsoft.Json;
using UnityEngine;

namespace FarmDesk.Gameplay.Feature.Card
{
    [CreateAssetMenu(fileName = "SO_FarmCard", menuName = "FarmDesk/Gameplay/Farm Card")]
    public class FarmCardSO : ScriptableObject
    {
        [Header("CARD DATA")]
        [SerializeField] private FarmCardDTO cardDTO;

        [Header("GENERATED DATA")]
        [SerializeField] private string jsonData;

        public FarmCardDTO CardDTO => cardDTO;

        public string GetJsonData()
        {
            // Returns the text stored by the last generation, not a fresh serialization of the
            // current DTO.
            return jsonData;
        }

        [ContextMenu("Generate Json Data")]
        private void GenerateJsonData()
        {
            jsonData = JsonConvert.SerializeObject(cardDTO, Formatting.Indented);
        }

        [ContextMenu("Generate Card DTO From Json")]
        private void GenerateCardDTOFromJson()
        {
            cardDTO = JsonConvert.DeserializeObject<FarmCardDTO>(jsonData);
        }
    }
}
