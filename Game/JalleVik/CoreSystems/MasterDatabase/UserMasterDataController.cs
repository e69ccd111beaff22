/*
 * Keeps the player's master record (currencies, shop packages, level statuses and best-run stats)
 * in memory and writes changes through UserMasterDataService. OnInit loads the record, registers
 * this instance as the store behind the currency, shop-package and level-status gateways, saves
 * the record back, raises the init event and then sets IsInited. OnRelease undoes this in reverse:
 * it raises the release event, clears the gateways, drops the service's storage handle and resets
 * the record. The three list families share one pattern. Get and Load return the live list, Set
 * and Save(list) replace it and persist, the single-item Save replaces by id, and the single-item
 * Delete removes the first match and persists.
 */
using JalleVik.CoreSystems.Currency;
using JalleVik.CoreSystems.GameLevels;
using JalleVik.CoreSystems.ShopPackage;
using System.Collections.Generic;
using UnityEngine;

namespace JalleVik.CoreSystems.MasterDatabase
{
    public class UserMasterDataController : IUserCurrencyDataStore, IUserShopPackageDataStore, IUserLevelStatusDataStore
    {
        /// <summary>
        /// Replaced by OnInit's load and reset to a fresh instance by DeleteAll and OnRelease. The
        /// getters hand out this record's lists themselves, not copies, so a caller editing them
        /// changes state here without anything being stored until a Save method runs.
        /// </summary>
        private UserMasterData masterData = new();
        /// <summary>
        /// The parameterless constructor creates its own service; the other constructor uses the
        /// one passed in.
        /// </summary>
        private UserMasterDataService masterDataService;

        // event
        private OnUserMasterDataInitializeEvent onUserMasterDataInitedEvent;
        private OnUserMasterDataReleaseEvent onUserMasterDataReleaseEvent;

        /// <summary>
        /// Returns the same live instance as GetMasterData.
        /// </summary>
        public UserMasterData MasterData => masterData;
        /// <summary>
        /// Becomes true only at the end of OnInit; OnRelease sets it back to false.
        /// </summary>
        public bool IsInited { get; private set; }

        public UserMasterDataController()
        {
            this.masterDataService = new();
        }

        public UserMasterDataController(UserMasterDataService service)
        {
            this.masterDataService = service;
        }

        public void OnInit()
        {
            // LoadMasterData never returns null and fills null lists with empty ones, so the list
            // methods below can call Find, Add and Clear directly.
            this.masterData = this.masterDataService.LoadMasterData();

            // OnRelease later clears these three gateways with this same instance.
            UserCurrencyDataStoreGateway.SetDataStore(this);
            UserShopPackageDataStoreGateway.SetDataStore(this);
            UserLevelStatusDataStoreGateway.SetDataStore(this);

            // Writes the loaded record back, so on a first run with nothing stored, a record with
            // empty lists is created in storage.
            SaveAll();

            // Raised before IsInited is set, so handlers of this event still see IsInited as
            // false.
            EventBus<OnUserMasterDataInitializeEvent>.Raise(onUserMasterDataInitedEvent);

            Debug.Log($"[UserMasterDataController] Loaded | SUCCESS");

            IsInited = true;
        }

        public UserMasterData GetMasterData()
        {
            return this.masterData;
        }

        /// <summary>
        /// Writes the whole in-memory record, overwriting the stored one.
        /// </summary>
        public void SaveAll()
        {
            this.masterDataService.SaveMasterData(this.masterData);
        }

        /// <summary>
        /// A null record is ignored and the current one is kept; otherwise the record is replaced
        /// and written in full.
        /// </summary>
        public void SetMasterData(UserMasterData data)
        {
            if (data == null)
            {
                return;
            }

            this.masterData = data;

            SaveAll();
        }

        public List<UserCurrencyDTO> GetUserCurrencies()
        {
            return this.masterData.UserCurrencies;
        }

        /// <summary>
        /// Returns the in-memory list, just like GetUserCurrencies; storage is not read again.
        /// </summary>
        public List<UserCurrencyDTO> LoadUserCurrencies()
        {
            return this.masterData.UserCurrencies;
        }

        public void SetUserCurrencies(List<UserCurrencyDTO> userCurrencies)
        {
            SaveUserCurrencies(userCurrencies);
        }

        /// <summary>
        /// The service reloads the stored record and swaps in only this list. Other parts of the
        /// stored record therefore come from storage, not from memory.
        /// </summary>
        public void SaveUserCurrencies()
        {
            this.masterDataService.SaveUserCurrencies(this.masterData.UserCurrencies);
        }

        /// <summary>
        /// A null list is ignored, so the current list stays and nothing is written.
        /// </summary>
        public void SaveUserCurrencies(List<UserCurrencyDTO> userCurrencies)
        {
            if (userCurrencies == null)
            {
                return;
            }

            this.masterData.UserCurrencies = userCurrencies;

            SaveUserCurrencies();
        }

        /// <summary>
        /// Replaces by CurrencyId by removing the first entry with the same id and then appending.
        /// An updated entry therefore moves to the end: with [gold, gem], saving a new gold gives
        /// [gem, gold].
        /// </summary>
        public void SaveUserCurrency(UserCurrencyDTO userCurrency)
        {
            if (userCurrency == null)
            {
                return;
            }

            var existUserCurrency = this.masterData.UserCurrencies.Find(uc => uc.CurrencyId == userCurrency.CurrencyId);
            if (existUserCurrency != null)
            {
                this.masterData.UserCurrencies.Remove(existUserCurrency);
            }
            this.masterData.UserCurrencies.Add(userCurrency);

            SaveUserCurrencies();
        }

        /// <summary>
        /// Clears the list in memory, and the service separately clears the stored list by load,
        /// clear and save.
        /// </summary>
        public void DeleteUserCurrencies()
        {
            this.masterData.UserCurrencies.Clear();
            this.masterDataService.DeleteUserCurrencies();
        }

        /// <summary>
        /// If no entry matches, it returns without saving; if several match, only the first is
        /// removed.
        /// </summary>
        public void DeleteUserCurrency(string currencyId)
        {
            var existUserCurrency = this.masterData.UserCurrencies.Find(userCurrency => userCurrency.CurrencyId == currencyId);
            if (existUserCurrency == null)
            {
                return;
            }
            this.masterData.UserCurrencies.Remove(existUserCurrency);

            SaveUserCurrencies();
        }

        public List<UserShopPackageDTO> GetUserShopPackages()
        {
            return this.masterData.UserShopPackages;
        }

        /// <summary>
        /// Returns the in-memory list, just like GetUserShopPackages.
        /// </summary>
        public List<UserShopPackageDTO> LoadUserShopPackages()
        {
            return this.masterData.UserShopPackages;
        }

        public void SaveUserShopPackages()
        {
            this.masterDataService.SaveUserShopPackages(this.masterData.UserShopPackages);
        }

        public void SaveUserShopPackages(List<UserShopPackageDTO> userShopPackages)
        {
            if (userShopPackages == null)
            {
                return;
            }

            this.masterData.UserShopPackages = userShopPackages;

            SaveUserShopPackages();
        }

        public void SetUserShopPackages(List<UserShopPackageDTO> userShopPackages)
        {
            SaveUserShopPackages(userShopPackages);
        }

        /// <summary>
        /// Replaces by ID in the same remove-then-append order as SaveUserCurrency, so a replaced
        /// package ends up last.
        /// </summary>
        public void SaveUserShopPackage(UserShopPackageDTO userShopPackage)
        {
            if (userShopPackage == null)
            {
                return;
            }

            var existUserShopPackage = this.masterData.UserShopPackages.Find(usp => usp.ID == userShopPackage.ID);
            if (existUserShopPackage != null)
            {
                this.masterData.UserShopPackages.Remove(existUserShopPackage);
            }
            this.masterData.UserShopPackages.Add(userShopPackage);

            SaveUserShopPackages();
        }

        public void DeleteUserShopPackages()
        {
            this.masterData.UserShopPackages.Clear();
            this.masterDataService.DeleteUserShopPackages();
        }

        /// <summary>
        /// Returns without saving when no package has this ID.
        /// </summary>
        public void DeleteUserShopPackage(string packageId)
        {
            var existUserShopPackage = this.masterData.UserShopPackages.Find(userShopPackage => userShopPackage.ID == packageId);
            if (existUserShopPackage == null)
            {
                return;
            }
            this.masterData.UserShopPackages.Remove(existUserShopPackage);

            SaveUserShopPackages();
        }

        public List<UserLevelStatusDTO> GetUserLevelStatuses()
        {
            return this.masterData.UserLevelStatuses;
        }

        /// <summary>
        /// Returns the in-memory list, just like GetUserLevelStatuses.
        /// </summary>
        public List<UserLevelStatusDTO> LoadUserLevelStatuses()
        {
            return this.masterData.UserLevelStatuses;
        }

        public void SaveUserLevelStatuses()
        {
            this.masterDataService.SaveUserLevelStatuses(this.masterData.UserLevelStatuses);
        }

        public void SaveUserLevelStatuses(List<UserLevelStatusDTO> userLevelStatuses)
        {
            if (userLevelStatuses == null)
            {
                return;
            }

            this.masterData.UserLevelStatuses = userLevelStatuses;

            SaveUserLevelStatuses();
        }

        public void SetUserLevelStatuses(List<UserLevelStatusDTO> userLevelStatuses)
        {
            SaveUserLevelStatuses(userLevelStatuses);
        }

        /// <summary>
        /// Replaces by LevelId, so an updated level status moves to the end of the list.
        /// </summary>
        public void SaveUserLevelStatus(UserLevelStatusDTO userLevelStatus)
        {
            if (userLevelStatus == null)
            {
                return;
            }

            var existUserLevelStatus = this.masterData.UserLevelStatuses.Find(levelStatus => levelStatus.LevelId == userLevelStatus.LevelId);
            if (existUserLevelStatus != null)
            {
                this.masterData.UserLevelStatuses.Remove(existUserLevelStatus);
            }
            this.masterData.UserLevelStatuses.Add(userLevelStatus);

            SaveUserLevelStatuses();
        }

        public void DeleteUserLevelStatuses()
        {
            this.masterData.UserLevelStatuses.Clear();
            this.masterDataService.DeleteUserLevelStatuses();
        }

        /// <summary>
        /// Returns without saving when no status has this LevelId.
        /// </summary>
        public void DeleteUserLevelStatus(string levelId)
        {
            var existUserLevelStatus = this.masterData.UserLevelStatuses.Find(userLevelStatus => userLevelStatus.LevelId == levelId);
            if (existUserLevelStatus == null)
            {
                return;
            }
            this.masterData.UserLevelStatuses.Remove(existUserLevelStatus);

            SaveUserLevelStatuses();
        }

        public int GetBestLevel()
        {
            return this.masterData.BestLevel;
        }

        public int GetBestRevenue()
        {
            return this.masterData.BestRevenue;
        }

        /// <summary>
        /// Each stat keeps the higher of the stored and the new value. With stored 5/1200, calling
        /// (3, 2000) gives 5/2000. Both values are then written.
        /// </summary>
        public void SaveBestRunStats(int bestLevel, int bestRevenue)
        {
            this.masterData.BestLevel = Mathf.Max(this.masterData.BestLevel, bestLevel);
            this.masterData.BestRevenue = Mathf.Max(this.masterData.BestRevenue, bestRevenue);

            this.masterDataService.SaveBestRunStats(this.masterData.BestLevel, this.masterData.BestRevenue);
        }

        /// <summary>
        /// Zeroes both stats in memory and in storage.
        /// </summary>
        public void DeleteBestRunStats()
        {
            this.masterData.BestLevel = 0;
            this.masterData.BestRevenue = 0;

            this.masterDataService.DeleteBestRunStats();
        }

        /// <summary>
        /// Wipes storage and then replaces the in-memory record without saving. Gateway
        /// registrations and IsInited are left unchanged.
        /// </summary>
        public void DeleteAll()
        {
            this.masterDataService.DeleteAll();
            this.masterData = new UserMasterData();
        }

        public void OnRelease()
        {
            // Raised first, while the record is still loaded, so handlers can still read it.
            EventBus<OnUserMasterDataReleaseEvent>.Raise(onUserMasterDataReleaseEvent);

            UserCurrencyDataStoreGateway.ClearDataStore(this);
            UserShopPackageDataStoreGateway.ClearDataStore(this);
            UserLevelStatusDataStoreGateway.ClearDataStore(this);

            // The service drops its storage handle and opens a new one if OnInit runs again on
            // this instance.
            this.masterDataService.OnRelease();

            // Gives a fresh, empty-state record until the next OnInit loads the stored one.
            this.masterData = new UserMasterData();
            IsInited = false;
        }
    }
}
