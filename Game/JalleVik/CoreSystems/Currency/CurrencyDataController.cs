/*
 * Loads currency definitions from ScriptableObject assets, through Resources or Addressables as
 * chosen at start, and turns each into a CurrencyData with a sprite taken from one Resources path.
 * InitAsync builds the loader and configs and awaits loading. The configs' completion callback
 * then fills the id-keyed dictionary, marks the controller ready, and raises its own event and a
 * bus event. Every lookup reads only that dictionary, so lookups find nothing before the callback
 * has run. Release empties the dictionary and clears IsInited, so InitAsync can run again.
 */
using JalleVik.Core.Common;
using System.Collections.Generic;
using System;
using UnityEngine;
using System.Linq;
using Cysharp.Threading.Tasks;
using JalleVik.CoreSystems.Database;

namespace JalleVik.CoreSystems.Currency
{
    public class CurrencyDataController
    {
        readonly string RESOURCE_PACKER_PATH = "Packers/Packer_Currency";
        readonly string RESOURCE_SO_PATH = "SODatas/Currencies";
        readonly string ADDRESSABLE_SO_LABEL = "CurrencySOs";
        /// <summary>
        /// Exposes the live dictionary itself, so changes made through it affect every later
        /// lookup.
        /// </summary>
        public Dictionary<string, CurrencyData> CurrenciesById => currenciesById;
        public bool IsInited { get; private set; }
        public bool IsIniting { get; private set; }


        private bool useAddressables = false;
        CurrencyDataConfigs currencyDataConfigs;
        Dictionary<string, CurrencyData> currenciesById = new Dictionary<string, CurrencyData>();
        private Sprite[] sprites;
        public event Action OnInitCompleted;

        public async UniTask InitAsync(bool useAddressables = false)
        {
            // A second call made while loading is under way, or after loading has finished,
            // returns at once without waiting for the first call.
            if (IsInited || IsIniting)
                return;
            IsIniting = true;

            this.useAddressables = useAddressables;
            ISODataLoader<CurrencySO> currencySODataLoader = (!useAddressables) ? new ResourcesSODataLoader<CurrencySO>(new JalleVik.CoreSystems.Database.Services.ResourceSOService.ResourceSOServiceGeneric<CurrencySO>(RESOURCE_SO_PATH))
                : new AddressablesDataLoader<CurrencySO>(new JalleVik.CoreSystems.Database.Services.AddressableSOService.AddressableSOServiceGeneric<CurrencySO>(ADDRESSABLE_SO_LABEL));

            currencyDataConfigs = new CurrencyDataConfigs(currencySODataLoader);
            // Removing the handler before adding it keeps it attached exactly once on these
            // configs, so the dictionary is filled once per load.
            currencyDataConfigs.OnInitCompleted -= UpdateCurrencyDataDictionary;
            currencyDataConfigs.OnInitCompleted += UpdateCurrencyDataDictionary;
            try
            {
                await currencyDataConfigs.LoadAsync();
            }
            finally
            {
                // Runs even if loading throws. IsInited stays false in that case, so a later
                // InitAsync call can retry.
                IsIniting = false;
            }
        }
        /// <summary>
        /// Runs as the configs' OnInitCompleted handler.
        /// </summary>
        void UpdateCurrencyDataDictionary()
        {
            // Sprites are loaded before the loop because GetSprite, called inside the loop, reads
            // this array.
            sprites = Resources.LoadAll<Sprite>(RESOURCE_PACKER_PATH);
            // The logged count covers every config entry, including those the loop below skips.
            Debug.Log("[CurrencyController] Loaded | SUCCESS | Total Currencies: " + currencyDataConfigs.Data.Count);
            foreach (var currencyDTO in currencyDataConfigs.Data.Values)
            {
                string id = currencyDTO.Id;
                // Entries with an empty id are skipped. When two entries share an id, only the
                // first one enumerated is kept.
                if (!string.IsNullOrEmpty(id) && !currenciesById.ContainsKey(id))
                {
                    CurrencyData currencyData = new CurrencyData();
                    currencyData.SetCurrencyDTO(currencyDTO);
                    currencyData.SetCurrencySprite(GetSprite(currencyDTO.CurrencyAtlasIndex));
                    currenciesById.Add(id, currencyData);
                }
            }
            // IsInited is set before both events fire, so their handlers already see the
            // controller as ready.
            IsInited = true;
            OnInitCompleted?.Invoke();
            EventBus<OnInitializeCurrencyControllerEvent>.Raise(default);
        }

        /// <summary>
        /// The id must not be null, because Dictionary.ContainsKey throws on a null key. An unknown
        /// id returns null.
        /// </summary>
        public CurrencyData GetCurrencyById(string id)
        {
            if (!currenciesById.ContainsKey(id))
                return null;
            return currenciesById[id];
        }
        public CurrencyData GetCurrencyByName(string name)
        {
            if (currenciesById.Values == null)
                return null;

            // A linear scan over a copy of the values that returns the first entry whose DTO name
            // matches, or null when none does.
            return new List<CurrencyData>(currenciesById.Values).Find(currencyData => currencyData.CurrencyDTO.Value.Name == name);
        }
        public bool HasCurrencyById(string id)
        {
            return currenciesById.ContainsKey(id);
        }
        public bool HasCurrencyByName(string name)
        {
            if (currenciesById.Values == null)
                return false;

            return new List<CurrencyData>(currenciesById.Values).Exists(currencyData => currencyData.CurrencyDTO.Value.Name == name);
        }
        /// <summary>
        /// Bounds-checked access: with 3 sprites loaded, index 3 or -1 returns null, as does any
        /// index before the sprites have loaded.
        /// </summary>
        public Sprite GetSprite(int index)
        {
            if (sprites == null || index < 0 || index >= sprites.Length)
                return null;
            return sprites[index];
        }
        public Sprite GetSprite(string id)
        {
            // An unknown id becomes index -1, which GetSprite(int) turns into null.
            return GetSprite(GetCurrencyById(id)?.CurrencyDTO.Value.CurrencyAtlasIndex ?? -1);
        }
        public List<string> GetAllCurrencyIds()
        {
            return new List<string>(currenciesById.Keys);
        }
        /// <summary>
        /// The returned list is a new one, but it holds the same CurrencyData objects that the
        /// dictionary holds.
        /// </summary>
        public List<CurrencyData> GetAllCurrencies()
        {
            return new List<CurrencyData>(currenciesById.Values);
        }
        /// <summary>
        /// Keeps the order of the input and drops unknown ids; repeated ids repeat. With only "a"
        /// known, ["a","x","a"] gives [a, a]. A null id in the list makes ContainsKey throw.
        /// </summary>
        public List<CurrencyData> GetCurrencyDatasByIds(List<string> ids)
        {
            List<CurrencyData> currencyDatas = new List<CurrencyData>();
            if (ids == null || ids.Count == 0)
                return currencyDatas;
            foreach (string id in ids)
            {
                if (currenciesById.ContainsKey(id))
                    currencyDatas.Add(currenciesById[id]);
            }
            return currencyDatas;
        }
        /// <summary>
        /// The release event fires while the dictionary is still full, so listeners can still read
        /// it. Subscribers to OnInitCompleted are dropped.
        /// </summary>
        public void Release()
        {
            EventBus<OnReleaseCurrencyControllerEvent>.Raise(default);
            currenciesById.Clear();
            OnInitCompleted = null;
            IsInited = false;
        }
    }
}
