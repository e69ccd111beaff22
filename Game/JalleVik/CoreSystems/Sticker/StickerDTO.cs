/*
 * Describes one sticker's ID, currency amount and three Resources sprite paths, serialized under
 * the JSON names given in the attributes.
 */
using System;
using Newtonsoft.Json;

namespace JalleVik.CoreSystems.Sticker
{
    [Serializable]
    public class StickerDTO
    {
        [JsonProperty("id")]
        public string Id;

        [JsonProperty("currencyAmount")]
        public int CurrencyAmount;

        /// <summary>
        /// "NONE" marks a missing sprite; StickerDataController skips loading for it and for blank
        /// paths.
        /// </summary>
        [JsonProperty("spriteResourcePath")]
        public string SpriteResourcePath = "NONE";

        [JsonProperty("packageSpriteResourcePath")]
        public string PackageSpriteResourcePath = "NONE";

        [JsonProperty("iconSpriteResourcePath")]
        public string IconSpriteResourcePath = "NONE";

        public StickerDTO()
        {
        }

        /// <summary>
        /// Only the ID and the main sprite path are required; the other paths default to "NONE" and
        /// the amount to 0.
        /// </summary>
        public StickerDTO(
            string id,
            string spriteResourcePath,
            string packageSpriteResourcePath = "NONE",
            string iconSpriteResourcePath = "NONE",
            int currencyAmount = 0)
        {
            Id = id;
            SpriteResourcePath = spriteResourcePath;
            PackageSpriteResourcePath = packageSpriteResourcePath;
            IconSpriteResourcePath = iconSpriteResourcePath;
            CurrencyAmount = currencyAmount;
        }
    }
}
