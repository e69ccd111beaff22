/*
 * Plain card definition, stored in a FarmCardSO and read from or written to JSON under the
 * camelCase keys below.
 */
using System;
using Newtonsoft.Json;

namespace FarmDesk.Gameplay.Feature.Card
{
    [Serializable]
    public class FarmCardDTO
    {
        [JsonProperty("id")] public string Id;
        [JsonProperty("displayName")] public string DisplayName;
        [JsonProperty("cardType")] public FarmCardType CardType;
        [JsonProperty("fruitType")] public FruitType FruitType;
        [JsonProperty("spriteResourcePath")] public string SpriteResourcePath;
        /// <summary>
        /// Defaults to true under either constructor, and stays true when the JSON leaves this key
        /// out, because deserialization uses the parameterless constructor.
        /// </summary>
        [JsonProperty("isConsumedOnUse")] public bool IsConsumedOnUse = true;

        public FarmCardDTO() { }

        public FarmCardDTO(string id, string displayName, FarmCardType cardType, FruitType fruitType = FruitType.None)
        {
            Id = id;
            DisplayName = displayName;
            CardType = cardType;
            FruitType = fruitType;
        }
    }
}
