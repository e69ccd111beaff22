/*
 * Persistence contract for the player's sticker records: load every record, save one or a list,
 * and delete one by sticker id or all.
 */
using System.Collections.Generic;

namespace JalleVik.CoreSystems.Sticker
{
    public interface IUserStickerDataStore
    {
        List<UserStickerDTO> LoadUserStickers();
        void SaveUserSticker(UserStickerDTO userSticker);
        void SaveUserStickers(List<UserStickerDTO> userStickers);
        void DeleteUserSticker(string stickerId);
        void DeleteUserStickers();
    }
}
