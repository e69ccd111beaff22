/*
 * Asset holding one currency DTO edited in the inspector, plus a JSON copy of it. Editor
 * context-menu commands convert in either direction.
 */
using JalleVik.Core.Common;
using Newtonsoft.Json;
using UnityEngine;

namespace JalleVik.CoreSystems.Currency
{
    [CreateAssetMenu(fileName = "SO_Currency", menuName = "ValreTix/Base/CurrencySO")]
    public class CurrencySO : ScriptableObject
    {
        [Header("CURRENCY DATAS")]
        [SerializeField] private CurrencyDTO currencyDTO;

        [Header("GENERATED DATAS")]
        [SerializeField] private string JsonData;

        public CurrencyDTO CurrencyDTO => currencyDTO;

        public string GetJsonData()
        {
            return JsonData;
        }

        [ContextMenu("Generate Json Data")]
        void GenerateJsonData()
        {
            // Replaces the stored string with indented JSON of the current DTO.
            JsonData = JsonConvert.SerializeObject(currencyDTO, Formatting.Indented);
        }

        [ContextMenu("Generate Currency DTO From Json")]
        void GenerateCurrencyDTOFromJson()
        {
            // Rebuilds the DTO from the stored string, overwriting any inspector edits made since
            // the last export.
            currencyDTO = JsonConvert.DeserializeObject<CurrencyDTO>(JsonData);
        }
    }
}
