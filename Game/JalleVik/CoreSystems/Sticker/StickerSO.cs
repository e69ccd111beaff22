using Newtonsoft.Json;
using UnityEngine;

namespace JalleVik.CoreSystems.Sticker
{
    /// <summary>
    /// Editor asset holding one sticker DTO plus a JSON copy that can be generated from it or read
    /// back into it.
    /// </summary>
    [CreateAssetMenu(fileName = "SO_Sticker", menuName = "ValreTix/Base/StickerSO")]
    public class StickerSO : ScriptableObject
    {
        [Header("STICKER DATA")]
        [SerializeField]
        private StickerDTO stickerDTO;

        [Header("GENERATED DATA")]
        [SerializeField]
        private string JsonData;

        public StickerDTO StickerDTO => stickerDTO;

        public string GetJsonData()
        {
            return JsonData;
        }

        /// <summary>
        /// Editor menu action; overwrites JsonData with the current DTO.
        /// </summary>
        [ContextMenu("Generate Json Data")]
        private void GenerateJsonData()
        {
            JsonData = JsonConvert.SerializeObject(stickerDTO, Formatting.Indented);
        }

        /// <summary>
        /// Editor menu action; replaces the DTO with whatever JsonData holds.
        /// </summary>
        [ContextMenu("Generate Sticker DTO From Json")]
        private void GenerateStickerDTOFromJson()
        {
            stickerDTO = JsonConvert.DeserializeObject<StickerDTO>(JsonData);
        }
    }
}
