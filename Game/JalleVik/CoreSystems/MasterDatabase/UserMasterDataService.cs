/*
 * Reads and writes the single stored UserMasterData record through a local data service created by
 * LocalDataServiceFactory. Partial saves and deletes work as read-modify-write: they load the
 * whole stored record, change one part and save the whole record with overwrite. LoadMasterData is
 * the read path for all of them; it supplies a new record when nothing is stored and fills null
 * lists. OnRelease and Dispose drop the handle, and the lazy DataService property opens a new one
 * on next use.
 */
using JalleVik.CoreSystems.Database.Services;
using JalleVik.CoreSystems.Currency;
using JalleVik.CoreSystems.GameLevels;
using System.Collections.Generic;
using UnityEngine;

namespace JalleVik.CoreSystems.MasterDatabase
{
    public class UserMasterDataService
    {
        /// <summary>
        /// Accessed only through DataService. The constructor opens it eagerly and OnRelease sets
        /// it to null.
        /// </summary>
        private ILocalDataService dataService;

        /// <summary>
        /// The storage handle, opened again on first use after OnRelease, so a released controller
        /// can be initialised again.
        /// </summary>
        private ILocalDataService DataService => this.dataService ??= LocalDataServiceFactory.CreateDefault();

        public UserMasterDataService()
        {
            this.dataService = LocalDataServiceFactory.CreateDefault();
        }

        /// <summary>
        /// Removes only stored data; any record a caller already holds in memory is untouched.
        /// </summary>
        public void DeleteAll()
        {
            this.DataService.DeleteDataAll<UserMasterData>();
        }

        /// <summary>
        /// Load, clear and save: the other lists and the best-run stats in storage are kept.
        /// </summary>
        public void DeleteUserCurrencies()
        {
            var data = LoadMasterData();
            data.UserCurrencies.Clear();

            SaveMasterData(data);
        }

        public void DeleteUserShopPackages()
        {
            var data = LoadMasterData();
            data.UserShopPackages.Clear();

            SaveMasterData(data);
        }

        public void DeleteUserLevelStatuses()
        {
            var data = LoadMasterData();
            data.UserLevelStatuses.Clear();

            SaveMasterData(data);
        }

        /// <summary>
        /// Zeroes both stats and keeps all lists.
        /// </summary>
        public void DeleteBestRunStats()
        {
            var data = LoadMasterData();
            data.BestLevel = 0;
            data.BestRevenue = 0;

            SaveMasterData(data);
        }

        /// <summary>
        /// With nothing stored, a new UserMasterData is returned. With a stored record whose
        /// UserShopPackages is null, that list becomes empty and the other fields stay as stored.
        /// </summary>
        public UserMasterData LoadMasterData()
        {
            var loadedData = this.DataService.LoadData<UserMasterData>() ?? new UserMasterData();

            if (loadedData.UserCurrencies == null)
            {
                loadedData.UserCurrencies = new List<UserCurrencyDTO>();
            }

            if (loadedData.UserShopPackages == null)
            {
                loadedData.UserShopPackages = new List<UserShopPackageDTO>();
            }

            if (loadedData.UserLevelStatuses == null)
            {
                loadedData.UserLevelStatuses = new List<UserLevelStatusDTO>();
            }

            return loadedData;
        }

        /// <summary>
        /// Reads storage through LoadMasterData on every call.
        /// </summary>
        public List<UserCurrencyDTO> LoadUserCurrencies()
        {
            return LoadMasterData().UserCurrencies;
        }

        public List<UserShopPackageDTO> LoadUserShopPackages()
        {
            return LoadMasterData().UserShopPackages;
        }

        public List<UserLevelStatusDTO> LoadUserLevelStatuses()
        {
            return LoadMasterData().UserLevelStatuses;
        }

        public int LoadBestLevel()
        {
            return LoadMasterData().BestLevel;
        }

        public int LoadBestRevenue()
        {
            return LoadMasterData().BestRevenue;
        }

        public void SaveMasterData(UserMasterData masterData)
        {
            // Every save overwrites the stored record.
            this.DataService.SaveData(masterData, overwrite: true);
        }

        /// <summary>
        /// Only the currency list comes from the argument; every other field is taken from storage
        /// as it is now.
        /// </summary>
        public void SaveUserCurrencies(List<UserCurrencyDTO> userCurrencies)
        {
            var loadedMasterData = LoadMasterData();
            loadedMasterData.UserCurrencies = userCurrencies;

            SaveMasterData(loadedMasterData);
        }

        public void SaveUserShopPackages(List<UserShopPackageDTO> userShopPackages)
        {
            var loadedMasterData = LoadMasterData();
            loadedMasterData.UserShopPackages = userShopPackages;

            SaveMasterData(loadedMasterData);
        }

        public void SaveUserLevelStatuses(List<UserLevelStatusDTO> userLevelStatuses)
        {
            var loadedMasterData = LoadMasterData();
            loadedMasterData.UserLevelStatuses = userLevelStatuses;

            SaveMasterData(loadedMasterData);
        }

        /// <summary>
        /// Stores the values as given; keeping the higher value is done by the controller before
        /// this call.
        /// </summary>
        public void SaveBestRunStats(int bestLevel, int bestRevenue)
        {
            var loadedMasterData = LoadMasterData();
            loadedMasterData.BestLevel = bestLevel;
            loadedMasterData.BestRevenue = bestRevenue;

            SaveMasterData(loadedMasterData);
        }

        public void OnRelease()
        {
            // The handle is dropped; the next call opens a new one.
            dataService = null;
        }

        /// <summary>
        /// Does the same as OnRelease.
        /// </summary>
        public void Dispose()
        {
            OnRelease();
        }
    }
}
