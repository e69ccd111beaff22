/*
 * Keeps the player's balance for each currency id in memory, seeded from a data store and from the
 * currency catalog. OnInit resolves the store, loads the saved balances, adds any catalog currency
 * that has no record yet at its initial value, writes the merged set back, then raises the
 * initialized event and sets IsInited. Add, Spend and Set change one balance through
 * UserCurrencyData.SetValueCurrent and save that single record at once. OnRelease empties the
 * in-memory map but leaves the store as it is. As IShopData, GetData hands back the
 * UserCurrencyData as an object.
 */
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using JalleVik.CoreSystems.ShopPackage;
using UnityEngine;

namespace JalleVik.CoreSystems.Currency
{
    public class UserCurrencyController : IShopData
    {
        /// <summary>
        /// Keyed by currency id; AddUserCurrency overwrites any existing entry with the same id.
        /// </summary>
        private Dictionary<string, UserCurrencyData> userCurrencyDatas = new();
        private IUserCurrencyDataStore userCurrencyDataStore;
        private OnUserCurrencyInitializeEvent onUserCurrencyInitedEvent;
        private OnUserCurrencyReleaseEvent onUserCurrencyReleaseEvent;

        public Dictionary<string, UserCurrencyData> UserCurrencyDatas => userCurrencyDatas;
        public bool IsInited {get; private set;}
        
        public UserCurrencyController(){}

        public UserCurrencyController(IUserCurrencyDataStore dataStore)
        {
            userCurrencyDataStore = dataStore;
        }

        public void OnInit()
        {
            // An injected store takes precedence; the gateway is consulted only when none was
            // passed, as with the parameterless constructor.
            if (userCurrencyDataStore == null)
            {
                userCurrencyDataStore = UserCurrencyDataStoreGateway.GetDataStore();
            }

            // With no store from either source, initialization stops here: no event is raised and
            // IsInited stays false.
            if (userCurrencyDataStore == null)
            {
                return;
            }

            List<UserCurrencyDTO> storedUserCurrencies = userCurrencyDataStore.LoadUserCurrencies();
            // Order matters: saved balances go in first, so LoadCurrencyInitial only fills ids
            // with no saved record. Reversed, the seeding would claim every id, and the saved
            // balances would be skipped as duplicates.
            LoadUserCurrencyDictionary(storedUserCurrencies);
            LoadCurrencyInitial();

            // Persists the seeded currencies, so the next load finds them as saved records.
            SaveAll();
            EventBus<OnUserCurrencyInitializeEvent>.Raise(onUserCurrencyInitedEvent);
            Debug.Log("[UserCurrencyController] Loaded | SUCCESS | Total User Currencies: " + userCurrencyDatas.Count);
            IsInited = true;
        }

        private void LoadUserCurrencyDictionary(List<UserCurrencyDTO> userCurrencies)
        {
            foreach (UserCurrencyDTO userCurrency in userCurrencies)
            {
                // If the stored list repeats an id, the first record wins and later ones are
                // ignored.
                if (!userCurrencyDatas.ContainsKey(userCurrency.CurrencyId))
                {
                    AddUserCurrency(userCurrency);
                }
            }
        }

        private void LoadCurrencyInitial()
        {
            foreach (CurrencyData currency in LocatorService.GetInstance<CurrencyDataController>().CurrenciesById.Values)
            {
                // Example: the catalog has gold with InitialValue 100 and the store holds only
                // gems, so gold is added with Amount 100.
                if (!userCurrencyDatas.ContainsKey(currency.CurrencyDTO.Value.Id))
                {
                    UserCurrencyDTO userCurrency = new()
                    {
                        CurrencyId = currency.CurrencyDTO.Value.Id,
                        Amount = currency.CurrencyDTO.Value.InitialValue
                    };
                    AddUserCurrency(userCurrency);
                }
            }
        }

        public List<UserCurrencyData> GetAllUserCurrencyData(List<CurrencyData> currencies)
        {
            // Keeps input order and length; an id with no balance yields a null entry, unlike the
            // id-list overload below.
            return currencies.Select(currency => GetUserCurrencyData(currency.CurrencyDTO.Value.Id)).ToList();
        }
        
        public List<UserCurrencyDTO> GetUserCurrencyDTOs()
        {
            return UserCurrencyDatas.Values.Select(data => data.UserCurrencyDTO.Value).ToList();
        }
        
        public UserCurrencyData GetUserCurrencyData(string currencyId)
        {
            return userCurrencyDatas.ContainsKey(currencyId) ? userCurrencyDatas[currencyId] : null;
        }
        
        public List<UserCurrencyData> GetUserCurrencyData(List<string> currencyIds)
        {
            // Unknown ids are dropped, so the result can be shorter than the input.
            return currencyIds.Select(id => GetUserCurrencyData(id)).Where(data => data != null).ToList();
        }
        
        /// <summary>
        /// Writes the given record straight to the store without touching the in-memory map.
        /// </summary>
        public void Save(UserCurrencyDTO userCurrency)
        {
            userCurrencyDataStore.SaveUserCurrency(userCurrency);
        }
        
        public void Save(UserCurrencyData userCurrencyData)
        {
            userCurrencyDataStore.SaveUserCurrency(userCurrencyData.UserCurrencyDTO.Value);
        }
        
        public void SaveAll()
        {
            userCurrencyDataStore.SaveUserCurrencies(GetUserCurrencyDTOs());
        }

        /// <summary>
        /// The balance is set through SetValueCurrent so the observable and the record's Amount
        /// start out equal.
        /// </summary>
        public void AddUserCurrency(UserCurrencyDTO userCurrency)
        {
            if (userCurrency == null)
            {
                return;
            }

            CurrencyData currencyData = LocatorService.GetInstance<CurrencyDataController>().GetCurrencyById(userCurrency.CurrencyId);
            UserCurrencyData userCurrencyData = new();
            userCurrencyData.UserCurrencyDTO.Value = userCurrency;
            userCurrencyData.CurrencyData.Value = currencyData;

            userCurrencyData.SetValueCurrent(userCurrency.Amount);
            userCurrencyDatas[userCurrency.CurrencyId] = userCurrencyData;
        }

        /// <summary>
        /// Removes the entry from both the map and the store; an unknown id changes nothing and the
        /// store is not called.
        /// </summary>
        public void RemoveUserCurrency(string currencyId)
        {
            if (userCurrencyDatas.ContainsKey(currencyId))
            {
                userCurrencyDatas.Remove(currencyId);
                userCurrencyDataStore.DeleteUserCurrency(currencyId);
            }
        }

        public object GetData(string currencyId)
        {
            return GetUserCurrencyData(currencyId);
        }

        public bool IsEnough(string currencyId, int amount)
        {
            UserCurrencyData currency = GetUserCurrencyData(currencyId);
            // The check is inclusive: a balance of 50 is enough for an amount of 50.
            return currency.ValueCurrent.Value >= amount;
        }
        
        public bool Add(string currencyId, int amount)
        {
            // Example: with a balance of 30, adding 20 becomes Set(id, 50), which is saved at
            // once.
            return Set(currencyId, GetUserCurrencyData(currencyId).ValueCurrent.Value + amount);
        }

        public bool Spend(string currencyId, int amount)
        {
            // No check against the balance here; callers check IsEnough first, since a spend
            // larger than the balance would store a negative amount.
            return Set(currencyId, GetUserCurrencyData(currencyId).ValueCurrent.Value - amount);
        }

        /// <summary>
        /// Returns true on every path it completes, and persists only this one record, not the
        /// whole set.
        /// </summary>
        public bool Set(string currencyId, int amount)
        {
            UserCurrencyData userCurrencyData = GetUserCurrencyData(currencyId);
            userCurrencyData.SetValueCurrent(amount);

            Save(userCurrencyData);
            return true;
        }

        public Sprite GetSprite(string id)
        {
            CurrencyData currencyData = LocatorService.GetInstance<CurrencyDataController>().GetCurrencyById(id);
            // The null-conditional gives null when the currency lookup returns null.
            return currencyData?.CurrencySprite.Value;
        }

        public void OnRelease()
        {
            // Balances are still in the map while the event is raised; since the store is not
            // cleared, a later OnInit reloads the saved values.
            EventBus<OnUserCurrencyReleaseEvent>.Raise(onUserCurrencyReleaseEvent);
            userCurrencyDatas.Clear();
            IsInited = false;
        }
    }
}
