/*
 * Loads the FarmCardSO assets from a Resources folder, turns each DTO into a FarmCardData with its
 * sprite, and serves them by card id. InitAsync builds the config loader and awaits its load. The
 * dictionary is filled only in UpdateCardDataDictionary, which runs from the configs' completion
 * event and then marks the controller ready and announces it. Sprites are loaded once per resource
 * path. Release empties everything and resets the flags, so InitAsync can run again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cysharp.Threading.Tasks;
using UnityEngine;

namespace FarmDesk.Gameplay.Feature.Card
{
    using JalleVik.CoreSystems.Database;
    using JalleVik.CoreSystems.Database.Services.ResourceSOService;

    public class FarmCardDataController
    {
        private const string ResourceSoPath = "SODatas/FarmCards";

        private FarmCardDataConfigs cardDataConfigs;

        private readonly Dictionary<string, FarmCardData> cardDatas = new Dictionary<string, FarmCardData>();
        private readonly Dictionary<string, Sprite> spriteCacheByPath = new Dictionary<string, Sprite>();

        public IReadOnlyDictionary<string, FarmCardData> CardDatas => cardDatas;

        public bool IsInited { get; private set; }
        public bool IsIniting { get; private set; }

        public event Action OnInitCompleted;

        public async UniTask InitAsync()
        {
            // A call made while a load is running or after it has finished returns at once.
            if (IsInited || IsIniting)
            {
                return;
            }

            IsIniting = true;

            ISODataLoader<FarmCardSO> loader = new ResourcesSODataLoader<FarmCardSO>(
                new ResourceSOServiceGeneric<FarmCardSO>(ResourceSoPath));

            cardDataConfigs = new FarmCardDataConfigs(loader);
            // Removing the handler before adding it keeps it from being attached twice to the
            // configs' event.
            cardDataConfigs.OnInitCompleted -= UpdateCardDataDictionary;
            cardDataConfigs.OnInitCompleted += UpdateCardDataDictionary;

            await cardDataConfigs.LoadAsync();
            // IsInited is not set here; it turns true only once the completion callback has run.
            IsIniting = false;
        }

        private void UpdateCardDataDictionary()
        {
            cardDatas.Clear();
            spriteCacheByPath.Clear();

            foreach (FarmCardDTO cardDto in cardDataConfigs.Data.Values)
            {
                if (cardDto == null || string.IsNullOrWhiteSpace(cardDto.Id))
                {
                    continue;
                }

                // When two DTOs share an id, the first one enumerated is kept and the later ones
                // are dropped.
                if (!cardDatas.ContainsKey(cardDto.Id))
                {
                    var cardData = new FarmCardData();
                    cardData.SetCardDTO(cardDto);
                    cardData.SetCardSprite(GetOrLoadSprite(cardDto.SpriteResourcePath));
                    cardDatas.Add(cardDto.Id, cardData);
                }
            }

            IsInited = true;
            OnInitCompleted?.Invoke();

            EventBus<OnInitializeFarmCardDataControllerEvent>.Raise(new OnInitializeFarmCardDataControllerEvent());
            Debug.Log($"[FarmCardDataController] Loaded | SUCCESS | Total Cards: {cardDatas.Count}");
        }

        private Sprite GetOrLoadSprite(string resourcePath)
        {
            if (string.IsNullOrWhiteSpace(resourcePath))
            {
                return null;
            }

            // A path that loaded nothing is cached as null too, so it is not retried until the
            // cache is cleared.
            if (spriteCacheByPath.TryGetValue(resourcePath, out Sprite cachedSprite))
            {
                return cachedSprite;
            }

            Sprite sprite = Resources.Load<Sprite>(resourcePath);
            if (sprite == null)
            {
                // When no Sprite loads directly at this path, falls back to the first Sprite that
                // LoadAll returns for the same path.
                sprite = Resources.LoadAll<Sprite>(resourcePath).FirstOrDefault();
            }

            spriteCacheByPath[resourcePath] = sprite;
            return sprite;
        }

        public FarmCardData GetCardById(string id)
        {
            return string.IsNullOrEmpty(id) || !cardDatas.TryGetValue(id, out FarmCardData cardData) ? null : cardData;
        }

        public List<FarmCardData> GetAllCards()
        {
            // Returns a copy, so callers can change the list without touching the dictionary.
            return new List<FarmCardData>(cardDatas.Values);
        }

        public void Release()
        {
            EventBus<OnReleaseFarmCardDataControllerEvent>.Raise(new OnReleaseFarmCardDataControllerEvent());
            cardDataConfigs?.Release();
            cardDatas.Clear();
            spriteCacheByPath.Clear();
            // Drops outside listeners and resets both flags, so a later InitAsync loads from
            // scratch.
            OnInitCompleted = null;
            IsInited = false;
            IsIniting = false;
        }
    }
}
