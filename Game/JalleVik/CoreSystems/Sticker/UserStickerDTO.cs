/*
 * Persisted per-user state for one sticker, keyed by catalog sticker ID and named in JSON by the
 * attributes.
 */
using System;
using Newtonsoft.Json;

namespace JalleVik.CoreSystems.Sticker
{
    [Serializable]
    public class UserStickerDTO
    {
        [JsonProperty("stickerId")]
        public string StickerId;

        [JsonProperty("isOwned")]
        public bool IsOwned;

        [JsonProperty("isEquipped")]
        public bool IsEquipped;
    }

}
