/*
 * Runtime view of one sticker: its DTO and three resolved sprites, held as observable values that
 * StickerDataController fills after loading. Any sprite may be null when its path is "NONE",
 * blank, or fails to load.
 */
using System;
using JalleVik.Core.Common;
using UnityEngine;

namespace JalleVik.CoreSystems.Sticker
{
    [Serializable]
    public class StickerData
    {
        public ObservableVariable<StickerDTO> StickerDTO = new();

        public ObservableVariable<Sprite> StickerSprite = new();

        public ObservableVariable<Sprite> PackageSprite = new();

        public ObservableVariable<Sprite> IconSprite = new();

        public void SetStickerDTO(StickerDTO stickerDTO)
        {
            StickerDTO.Value = stickerDTO;
        }

        public void SetStickerSprite(Sprite sprite)
        {
            StickerSprite.Value = sprite;
        }
        public void SetPackageSprite(Sprite sprite)
        {
            PackageSprite.Value = sprite;
        }

        public void SetIconSprite(Sprite sprite)
        {
            IconSprite.Value = sprite;
        }
    }
}
