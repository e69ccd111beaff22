/*
 * Pairs a saved UserStickerDTO with its catalog StickerData and mirrors the owned and equipped
 * flags as observable values.
 */
using JalleVik.Core.Common;

namespace JalleVik.CoreSystems.Sticker
{
    public class UserStickerData
    {
        public ObservableVariable<UserStickerDTO> UserStickerDTO = new();
        public ObservableVariable<StickerData> StickerData = new();
        public ObservableVariable<bool> IsOwned = new(false);
        public ObservableVariable<bool> IsEquipped = new(false);

        /// <summary>
        /// Writes both the observable and the DTO so a later save sees the change;
        /// UserStickerDTO.Value must be set first.
        /// </summary>
        public void SetIsOwned(bool isOwned)
        {
            IsOwned.Value = isOwned;
            UserStickerDTO.Value.IsOwned = isOwned;
        }

        public void SetIsEquipped(bool isEquipped)
        {
            IsEquipped.Value = isEquipped;
            UserStickerDTO.Value.IsEquipped = isEquipped;
        }
    }
}
