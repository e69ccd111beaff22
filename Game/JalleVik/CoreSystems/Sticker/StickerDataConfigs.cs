/*
 * Indexes loaded sticker assets by DTO ID through the shared config base, and provides lookup by
 * ID and an ID-ordered list.
 */
using System.Collections.Generic;
using System.Linq;
using JalleVik.CoreSystems.Database;

namespace JalleVik.CoreSystems.Sticker
{
    public class StickerDataConfigs : BaseDataConfigs<StickerSO, StickerDTO>
    {
        public StickerDataConfigs(
            ISODataLoader<StickerSO> loader)
            : base(loader, so => so.StickerDTO.Id, so => so.StickerDTO)
        {
        }

        public StickerDTO GetStickerById(string id)
        {
            return Data.TryGetValue(id, out StickerDTO stickerDto) ? stickerDto : null;
        }

        public List<StickerDTO> GetAllStickersSorted()
        {
            List<StickerDTO> stickerDTOs = Data.Values.ToList();
            // Ordinal comparison orders by character codes, so "B" sorts before "a" and "10"
            // before "9".
            stickerDTOs.Sort((a, b) => string.CompareOrdinal(a.Id, b.Id));
            return stickerDTOs;
        }
    }
}
