/*
 * Describes one currency definition, serialised both by Unity and by Newtonsoft JSON under the
 * keys shown. The parameterless constructor lets either serializer create an empty instance before
 * filling its fields.
 */
using Newtonsoft.Json;
using System;
using UnityEngine;

namespace JalleVik.CoreSystems.Currency
{
    [Serializable]
    public class CurrencyDTO
    {
        [JsonProperty("id")] public string Id;
        [JsonProperty("name")] public string Name;
        [JsonProperty("description")] public string Description;
        /// <summary>
        /// Index into the sprite array that CurrencyDataController loads; an index outside that
        /// array gives the currency a null sprite.
        /// </summary>
        [JsonProperty("currencyAtlasIndex")] public int CurrencyAtlasIndex;
        [JsonProperty("initialValue")] public int InitialValue;
        [JsonProperty("maxValue")] public int MaxValue;

        public CurrencyDTO() { }
        public CurrencyDTO(string id, string name, string description, int currencyAtlasIndex, int initialValue, int maxValue)
        {
            Id = id;
            Name = name;
            Description = description;
            CurrencyAtlasIndex = currencyAtlasIndex;
            InitialValue = initialValue;
            MaxValue = maxValue;
        }
    }
}
