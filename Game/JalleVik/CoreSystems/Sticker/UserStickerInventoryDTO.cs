/*
 * Wraps the per-sticker records under the JSON name "userStickers"; the list starts empty rather
 * than null.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace JalleVik.CoreSystems.Sticker
{
    [Serializable]
    public class UserStickerInventoryDTO
    {
        [JsonProperty("userStickers")]
        public List<UserStickerDTO> UserStickers = new();
    }
}
