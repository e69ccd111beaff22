/*
 * Asset holding one currency-location DTO edited in the inspector, plus a stored JSON string. Two
 * editor context-menu commands convert between the DTO and the string.
 */
using JalleVik.Core.Common;
using Newtonsoft.Json;
using UnityEngine;

namespace JalleVik.CoreSystems.Currency
{
    [CreateAssetMenu(fileName = "SO_CurrencyLocation", menuName = "ValreTix/Base/CurrencyLocationSO")]
    public class CurrencyLocationSO : ScriptableObject
    {
        [Header("CURRENCY LOCATION DATAS")]
        [SerializeField] private CurrencyLocationDTO currencyLocationDTO;

        [Header("GENERATED DATAS")]
        [SerializeField] private string JsonData;

        public CurrencyLocationDTO CurrencyLocationDTO => currencyLocationDTO;

        public string GetJsonData()
        {
            return JsonData;
        }

        [ContextMenu("Generate Json Data")]
        void GenerateJsonData()
        {
            // Overwrites the stored string with indented JSON of the DTO as it currently is.
            JsonData = JsonConvert.SerializeObject(currencyLocationDTO, Formatting.Indented);
        }

        [ContextMenu("Generate Currency Location DTO From Json")]
        void GenerateCurrencyLocationDTOFromJson()
        {
            // Replaces the DTO with one read from the stored string, discarding any inspector
            // edits not yet written to JSON.
            currencyLocationDTO = JsonConvert.DeserializeObject<CurrencyLocationDTO>(JsonData);
        }
    }
}
