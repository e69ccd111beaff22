/*
 * Loads currency-location definitions from ScriptableObject assets, through Resources or
 * Addressables, and indexes them by UI name rather than by the Id the configs key them with.
 * InitAsync builds the loader and configs and awaits loading. The configs' completion callback
 * fills the dictionary, marks the controller ready and raises its events. Lookups read only that
 * dictionary, so they return null or empty results until that callback has run. Release clears it
 * so InitAsync can run again.
 */
using JalleVik.Core.Common;
using System.Collections.Generic;
using System;
using UnityEngine;
using System.Linq;
using Cysharp.Threading.Tasks;

namespace JalleVik.CoreSystems.Currency
{
    public class CurrencyLocationController
    {
        readonly string RESOURCE_SO_PATH = "SODatas/CurrencyLocations";
        readonly string ADDRESSABLE_LOCATION_SO_LABEL = "CurrencyLocationSOs";
        public Dictionary<string, CurrencyLocationData> CurrencyLocationsByUIName => currencyLocationsByUIName;
        public bool IsInited { get; private set; }
        public bool IsIniting { get; private set; }

        private CurrencyLocationDataConfigs currencyLocationDataConfigs;
        Dictionary<string, CurrencyLocationData> currencyLocationsByUIName = new Dictionary<string, CurrencyLocationData>();
        public event Action OnInitCompleted;
        private bool useAddressables = false;

        public async UniTask InitAsync(bool useAddressables = false)
        {
            // Calls made while loading is under way or after it has finished return at once
            // without waiting.
            if (IsInited || IsIniting)
                return;
            IsIniting = true;

            this.useAddressables = useAddressables;
            ISODataLoader<CurrencyLocationSO> currencyLocationSODataLoader = (!useAddressables) ? new ResourcesSODataLoader<CurrencyLocationSO>(new JalleVik.CoreSystems.Database.Services.ResourceSOService.ResourceSOServiceGeneric<CurrencyLocationSO>(RESOURCE_SO_PATH))
                : new AddressablesDataLoader<CurrencyLocationSO>(new JalleVik.CoreSystems.Database.Services.AddressableSOService.AddressableSOServiceGeneric<CurrencyLocationSO>(ADDRESSABLE_LOCATION_SO_LABEL));

            currencyLocationDataConfigs = new CurrencyLocationDataConfigs(currencyLocationSODataLoader);
            // Removing before adding keeps exactly one handler attached to these configs.
            currencyLocationDataConfigs.OnInitCompleted -= UpdateCurrencyLocationDataDictionary;
            currencyLocationDataConfigs.OnInitCompleted += UpdateCurrencyLocationDataDictionary;
            try
            {
                await currencyLocationDataConfigs.LoadAsync();
            }
            finally
            {
                // Runs even when loading throws. IsInited then stays false, so a retry is
                // possible.
                IsIniting = false;
            }
        }
        void UpdateCurrencyLocationDataDictionary()
        {
            // The logged count is of config entries, including those skipped below.
            Debug.Log("[CurrencyLocationController] Loaded | SUCCESS | Total Currency Locations: " + currencyLocationDataConfigs.Data.Count);
            foreach (var currencyLocationDTO in currencyLocationDataConfigs.Data.Values)
            {
                string uiName = currencyLocationDTO.UIName;
                // Entries are keyed by UIName. An empty name is skipped, and when two locations
                // with different Ids share a UI name, only the first one enumerated is kept.
                if (!string.IsNullOrEmpty(uiName) && !currencyLocationsByUIName.ContainsKey(uiName))
                {
                    CurrencyLocationData currencyLocationData = new CurrencyLocationData();
                    currencyLocationData.SetCurrencyLocationDTO(currencyLocationDTO);
                    currencyLocationsByUIName.Add(uiName, currencyLocationData);
                }
            }
            // IsInited is set before the events fire, so handlers see the controller as ready.
            IsInited = true;
            OnInitCompleted?.Invoke();
            EventBus<OnInitializeCurrencyLocationControllerEvent>.Raise(default);
        }

        public CurrencyLocationData GetCurrencyLocationByUIName(string uiName)
        {
            if (!currencyLocationsByUIName.ContainsKey(uiName))
                return null;
            return currencyLocationsByUIName[uiName];
        }
        /// <summary>
        /// Returns null for an unknown UI name and an empty list for a known location with no
        /// currencies. The list returned is the DTO's own list, so a caller's changes show in the
        /// stored DTO.
        /// </summary>
        public List<string> GetCurrenciesAtLocation(string uiName)
        {
            if (!currencyLocationsByUIName.ContainsKey(uiName))
                return null;
            return currencyLocationsByUIName[uiName].CurrencyLocationDTO.Value.Currencies;
        }
        public List<CurrencyLocationData> GetAllCurrencyLocations()
        {
            return new List<CurrencyLocationData>(currencyLocationsByUIName.Values);
        }
        /// <summary>
        /// Returns the UI-name keys, not the DTOs' Id values.
        /// </summary>
        public List<string> GetAllCurrencyLocationIds()
        {
            return new List<string>(currencyLocationsByUIName.Keys);
        }

        public void Release()
        {
            // The event fires before the dictionary is cleared, so listeners can still read it.
            EventBus<OnReleaseCurrencyLocationControllerEvent>.Raise(default);
            currencyLocationsByUIName.Clear();
            OnInitCompleted = null;
            IsInited = false;
        }
    }
    /// <summary>
    /// Holds one location DTO in an ObservableVariable container, assigned through
    /// SetCurrencyLocationDTO.
    /// </summary>
    [Serializable]
    public class CurrencyLocationData
    {
        public ObservableVariable<CurrencyLocationDTO> CurrencyLocationDTO = new ObservableVariable<CurrencyLocationDTO>();
        public void SetCurrencyLocationDTO(CurrencyLocationDTO currencyLocationDTO)
        {
            CurrencyLocationDTO.Value = currencyLocationDTO;
        }
    }
}
