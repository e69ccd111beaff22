/*
 * Loads sticker assets from Resources or Addressables, builds a StickerData with resolved sprites
 * for each valid sticker ID, and serves lookups by ID. InitAsync creates the loader and config and
 * awaits loading. The config's completion callback rebuilds both dictionaries, sets IsInited, then
 * notifies the C# event and the event bus. Sprites come from a cache keyed by resource path, so
 * stickers that share a path share one Sprite instance. Release empties everything and drops the
 * event subscribers so InitAsync can run again.
 */
using System;
using System.Collections.Generic;
using Cysharp.Threading.Tasks;
using JalleVik.CoreSystems.Database.Services.AddressableSOService;
using JalleVik.CoreSystems.Database.Services.ResourceSOService;
using UnityEngine;

namespace JalleVik.CoreSystems.Sticker
{
    public class StickerDataController
    {
        private readonly Dictionary<string, StickerData> stickersById = new();
        /// <summary>
        /// Keyed by the exact path string and shared by all stickers and all three sprite kinds.
        /// </summary>
        private readonly Dictionary<string, Sprite> spriteCacheByPath = new();

        private const string ResourceSoPath = "SODatas/Stickers";
        private const string AddressableSoLabel = "StickerSOs";

        public Dictionary<string, StickerData> StickersById => stickersById;

        public IReadOnlyDictionary<string, Sprite> SpriteCacheByPath => spriteCacheByPath;

        public event Action OnInitCompleted;

        public bool IsInited { get; private set; }

        public bool IsIniting { get; private set; }

        private StickerDataConfigs stickerDataConfigs;

        /// <summary>
        /// Returns at once if the controller is already loaded or loading; a second caller does not
        /// wait for the first load.
        /// </summary>
        public async UniTask InitAsync(bool useAddressables = false)
        {
            if (IsInited || IsIniting)
            {
                return;
            }

            IsIniting = true;
            ISODataLoader<StickerSO> stickerSoDataLoader = !useAddressables
                ? new ResourcesSODataLoader<StickerSO>(new ResourceSOServiceGeneric<StickerSO>(ResourceSoPath))
                : new AddressablesDataLoader<StickerSO>(new AddressableSOServiceGeneric<StickerSO>(AddressableSoLabel));

            stickerDataConfigs = new StickerDataConfigs(stickerSoDataLoader);
            stickerDataConfigs.OnInitCompleted -= UpdateStickerDataDictionary;
            stickerDataConfigs.OnInitCompleted += UpdateStickerDataDictionary;
            await stickerDataConfigs.LoadAsync();
            IsIniting = false;
        }

        /// <summary>
        /// Rebuilds from scratch on each completion, so neither entries nor cached sprites outlive
        /// a reload. Entries with null or blank IDs are skipped. For a repeated ID, the first in
        /// ordinal ID order wins.
        /// </summary>
        private void UpdateStickerDataDictionary()
        {
            stickersById.Clear();
            spriteCacheByPath.Clear();

            foreach (StickerDTO stickerDto in stickerDataConfigs.GetAllStickersSorted())
            {
                if (stickerDto == null || string.IsNullOrWhiteSpace(stickerDto.Id))
                {
                    continue;
                }

                if (stickersById.ContainsKey(stickerDto.Id))
                {
                    continue;
                }

                StickerData data = new StickerData();
                data.SetStickerDTO(stickerDto);
                data.SetStickerSprite(GetOrLoadSprite(stickerDto.SpriteResourcePath, stickerDto.Id));
                data.SetPackageSprite(GetOrLoadSprite(stickerDto.PackageSpriteResourcePath, stickerDto.Id));
                data.SetIconSprite(GetOrLoadSprite(stickerDto.IconSpriteResourcePath, stickerDto.Id));
                stickersById.Add(stickerDto.Id, data);
            }

            Debug.Log("[StickerDataController] Loaded | SUCCESS | Total Stickers: " + stickersById.Count);
            // IsInited is set before the listeners run, so their handlers see the controller as
            // ready.
            IsInited = true;
            OnInitCompleted?.Invoke();
            EventBus<OnInitializeStickerDataControllerEvent>.Raise(new OnInitializeStickerDataControllerEvent());
        }

        private Sprite GetOrLoadSprite(string resourcePath, string stickerId)
        {
            if (string.IsNullOrWhiteSpace(resourcePath) || resourcePath == "NONE")
            {
                return null;
            }

            // A cached null also returns here, so a path that failed to load is not retried or
            // warned about again.
            if (spriteCacheByPath.TryGetValue(resourcePath, out Sprite cachedSprite))
            {
                return cachedSprite;
            }

            // Resource path must be relative, e.g. "Stickers/Doge" for Resources/Stickers/Doge.asset
            Sprite sprite = Resources.Load<Sprite>(resourcePath);
            if (sprite == null)
            {
                Debug.LogWarning("[StickerDataController] Cannot load sprite at Resources/" + resourcePath + " for sticker '" + stickerId + "'.");
            }

            spriteCacheByPath[resourcePath] = sprite;

            return sprite;
        }

        public StickerData GetStickerById(string id)
        {
            // Unknown IDs give null; a null id throws from ContainsKey.
            return !stickersById.ContainsKey(id) ? null : stickersById[id];
        }

        public bool HasStickerById(string id)
        {
            return stickersById.ContainsKey(id);
        }

        public Sprite GetSprite(string id)
        {
            return GetStickerById(id)?.StickerSprite.Value;
        }

        /// <summary>
        /// Returns a copy of the list, but the StickerData objects in it are shared.
        /// </summary>
        public List<StickerData> GetAllStickers()
        {
            return new List<StickerData>(stickersById.Values);
        }

        /// <summary>
        /// Raises the release event first, so listeners can still read the stickers before they are
        /// cleared. It also resets IsIniting and removes every OnInitCompleted subscriber.
        /// </summary>
        public void Release()
        {
            EventBus<OnReleaseStickerDataControllerEvent>.Raise(new OnReleaseStickerDataControllerEvent());

            stickerDataConfigs?.Release();
            stickersById.Clear();
            spriteCacheByPath.Clear();
            OnInitCompleted = null;

            IsInited = false;
            IsIniting = false;
        }
    }
}
