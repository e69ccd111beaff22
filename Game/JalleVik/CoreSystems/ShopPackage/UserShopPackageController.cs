/*
 * Keeps the player's per-package ownership records, keyed by package id, in step with the shop
 * catalogue and a persistent data store. OnInit loads saved records, adds one for each catalogue
 * package without a record, and sets default-owned or default-equipped packages to purchased. It
 * then saves everything and raises the init event. Each record links the saved DTO to the
 * catalogue entry from the service locator. A purchase updates the record, persists it and raises
 * a purchased event.
 */
using Cysharp.Threading.Tasks;
using JalleVik.Core.Common;
using System.Collections.Generic;
using System.Linq;

namespace JalleVik.CoreSystems.ShopPackage
{
    /// <summary>
    /// Bus event carrying the id of a package just marked purchased; PurchaseUserShopPackage raises
    /// it.
    /// </summary>
    public struct OnUserShopPackagePurchasedEvent : IEvent
    {
        public string PackageID;
        public OnUserShopPackagePurchasedEvent(string packageID)
        {
            PackageID = packageID;
        }
    }
    public class UserShopPackageController
    {
        #region VARIABLES
        /// <summary>
        /// Leaves the store unset, so OnInit falls back to the store registered in the gateway.
        /// </summary>
        public UserShopPackageController()
        {
        }
        public UserShopPackageController(IUserShopPackageDataStore dataStore)
        {
            userShopPackageDataStore = dataStore;
        }
        public Dictionary<string, UserShopPackageData> UserShopPackageDatas => userShopPackageDatas;
        private IUserShopPackageDataStore userShopPackageDataStore;
        private Dictionary<string, UserShopPackageData> userShopPackageDatas = new();
        public bool IsInited { get; private set; }
        /// <summary>
        /// Nothing in this class assigns these fields, so the events are raised with their default
        /// values.
        /// </summary>
        private OnUserShopPackageInitializeEvent onUserShopPackageInitedEvent;
        private OnUserShopPackageReleaseEvent onUserShopPackageReleaseEvent;
        private OnUserShopPackagePurchasedEvent onUserShopPackagePurchasedEvent;
        #endregion
        #region INITED
        /// <summary>
        /// If no store was injected and none is registered, it returns before loading, leaving the
        /// table empty and IsInited false.
        /// </summary>
        public void OnInit()
        {
            if(userShopPackageDataStore==null)
            {
                userShopPackageDataStore = UserShopPackageDataStoreGateway.GetDataStore();
            }

            if (userShopPackageDataStore == null)
            {
                return;
            }

            // Order matters. Saved records load first so they take precedence over catalogue
            // defaults; missing packages are added next. Default ownership is applied after that,
            // so a default-owned package saved as unpurchased still ends up purchased. Only then
            // is everything saved.
            LoadUserShopPackageDictionary(userShopPackageDataStore.LoadUserShopPackages());
            LoadShopPackageInitial();
            ApplyDefaultOwnedPackages();
            //update
            SaveAll();
            EventBus<OnUserShopPackageInitializeEvent>.Raise(onUserShopPackageInitedEvent);
            IsInited = true;
        }
        #endregion
        #region LOAD
        private void LoadUserShopPackageDictionary(List<UserShopPackageDTO> userShopPackages)
        {
            // If the saved list repeats an id, the first record is kept.
            foreach (var package in userShopPackages)
            {
                if (userShopPackageDatas.ContainsKey(package.ID) == false)
                {
                    AddUserShopPackage(package);
                }
            }
        }
        /// <summary>
        /// Adds a record for each catalogue package missing from the table, starting it purchased
        /// only when the package is owned or equipped by default.
        /// </summary>
        private void LoadShopPackageInitial()
        {
            //if user package dictionary does not contain a package which ShopPackageController contains then create it
            ShopPackageController shopPackageController = LocatorService.GetInstance<ShopPackageController>();
            Dictionary<string, ShopPackageData> shopPackages = shopPackageController.ShopPackages;
            foreach (ShopPackageData shopPackage in shopPackages.Values)
            {
                if (userShopPackageDatas.ContainsKey(shopPackage.ShopPackageDTO.Value.ID) == false)
                {
                    UserShopPackageDTO userShopPackageDTO = new UserShopPackageDTO();
                    userShopPackageDTO.ID = shopPackage.ShopPackageDTO.Value.ID;
                    userShopPackageDTO.IsPurchased = IsDefaultPurchased(shopPackage.ShopPackageDTO.Value);
                    AddUserShopPackage(userShopPackageDTO);
                }
            }
        }
        /// <summary>
        /// Runs after both loads, so it also overrides saved records. It sets the flag on the
        /// observable and in the DTO that SaveAll writes.
        /// </summary>
        private void ApplyDefaultOwnedPackages()
        {
            ShopPackageController shopPackageController = LocatorService.GetInstance<ShopPackageController>();
            if (shopPackageController?.ShopPackages == null)
            {
                return;
            }

            foreach (var shopPackage in shopPackageController.ShopPackages.Values)
            {
                var shopPackageDTO = shopPackage?.ShopPackageDTO.Value;
                if (shopPackageDTO != null &&
                    IsDefaultPurchased(shopPackageDTO) &&
                    userShopPackageDatas.TryGetValue(shopPackageDTO.ID, out var userShopPackageData))
                {
                    userShopPackageData.SetIsPurchased(true);
                }
            }
        }
        /// <summary>
        /// Either default flag counts as owned; a null DTO counts as not owned.
        /// </summary>
        private bool IsDefaultPurchased(ShopPackageDTO shopPackageDTO)
        {
            return shopPackageDTO != null && (shopPackageDTO.IsOwnedByDefault || shopPackageDTO.IsEquippedByDefault);
        }
        #endregion
        #region GET && SET DATAS
        public UserShopPackageData GetUserShopPackageData(string packageID)
        {
            return userShopPackageDatas.TryGetValue(packageID, out var data) ? data : null;
        }
        public List<UserShopPackageDTO> GetUserShopPackageDTOs()
        {
            return userShopPackageDatas.Values.Select(data => data.UserShopPackageDTO.Value).ToList();
        }
        /// <summary>
        /// Orders records by their catalogue package's PriorityOrder, ascending. Every record needs
        /// a linked catalogue entry for the comparison to work.
        /// </summary>
        public List<UserShopPackageData> GetAllUserShopPackageDataSorted()
        {
            List<UserShopPackageData> sortedDatas = userShopPackageDatas.Values.ToList();
            sortedDatas.Sort((a,b)=>a.ShopPackageData.Value.ShopPackageDTO.Value.PriorityOrder.CompareTo(b.ShopPackageData.Value.ShopPackageDTO.Value.PriorityOrder));
            return sortedDatas;
        }
        /// <summary>
        /// Collects the player's records for catalogue packages that grant at least one of the
        /// given reward item ids. Matching packages without a player record are left out.
        /// </summary>
        public List<UserShopPackageData> GetUserShopPackageData(List<string> rewardIDs)
        {
            List<UserShopPackageData> userShopPackages = new(); 
            foreach (var shopPackage in LocatorService.GetInstance<ShopPackageController>()?.ShopPackages)
            {
                // Kiểm tra nếu ShopPackageDTO có bất kỳ reward item nào khớp với ID
                if (shopPackage.Value.ShopPackageDTO.Value.RewardItems.Any(reward => rewardIDs.Contains(reward.ItemId)))
                {
                    UserShopPackageData userShopPackage = GetUserShopPackageData(shopPackage.Key);
                    if(userShopPackage != null) userShopPackages.Add(userShopPackage);
                }
            }
            return userShopPackages;
        }

        #endregion
        #region SAVE
        /// <summary>
        /// Writes one record through the store, which OnInit must have set.
        /// </summary>
        public void Save(UserShopPackageDTO userShopPackage)
        {
            userShopPackageDataStore.SaveUserShopPackage(userShopPackage);
        }
        public void Save(UserShopPackageData userShopPackageData)
        {
            userShopPackageDataStore.SaveUserShopPackage(userShopPackageData.UserShopPackageDTO.Value);
        }
        /// <summary>
        /// Writes every record's DTO in a single call, using a fresh list built from the table.
        /// </summary>
        public void SaveAll()
        {
            userShopPackageDataStore.SaveUserShopPackages(GetUserShopPackageDTOs());
        } 
        #endregion
        #region ADD && DELETE 
        /// <summary>
        /// Links the DTO to its catalogue entry and re-applies the DTO's own purchased flag. A
        /// record with the same id is replaced, so the loaders check for the id first to keep
        /// earlier records.
        /// </summary>
        public void AddUserShopPackage(UserShopPackageDTO userShopPackage)
        {
            if (userShopPackage == null) return;
            ShopPackageData shopPackageData = LocatorService.GetInstance<ShopPackageController>().GetShopPackageData(userShopPackage.ID);
            UserShopPackageData userShopPackageData = new UserShopPackageData();
            userShopPackageData.UserShopPackageDTO.Value = userShopPackage;
            userShopPackageData.ShopPackageData.Value = shopPackageData;
            userShopPackageData.SetIsPurchased(userShopPackage.IsPurchased);
            userShopPackageDatas[userShopPackage.ID] = userShopPackageData;
        }
        /// <summary>
        /// Removes the record from memory and deletes it from the store only when the id is
        /// present; an unknown id does nothing.
        /// </summary>
        public void RemoveUserShopPackage(string packageID)
        {
            if (userShopPackageDatas.ContainsKey(packageID))
            {
                userShopPackageDatas.Remove(packageID);
                userShopPackageDataStore.DeleteUserShopPackage(packageID);
            }
        }
        #endregion
        #region HELPERS

        /// <summary>
        /// Returns false for unknown ids as well as for unpurchased ones.
        /// </summary>
        public bool IsPackagePurchased(string packageID)
        {
            return userShopPackageDatas.TryGetValue(packageID, out var data) && data.IsPurchased.Value;
        }
        /// <summary>
        /// Marks the package purchased, persists only this record and raises the purchased event.
        /// An unknown id is ignored and raises no event.
        /// </summary>
        public void PurchaseUserShopPackage(string packageID)
        {
            if(userShopPackageDatas.TryGetValue(packageID, out var data))
            {
                data.SetIsPurchased(true);
                Save(data);
                EventBus<OnUserShopPackagePurchasedEvent>.Raise(new OnUserShopPackagePurchasedEvent(packageID));
            }
        }
        #endregion
        #region RELEASE
        /// <summary>
        /// Clears only memory. The store and its saved records remain, so a later OnInit reloads
        /// them.
        /// </summary>
        public void OnRelease()
        {
            EventBus<OnUserShopPackageReleaseEvent>.Raise(onUserShopPackageReleaseEvent);
            userShopPackageDatas.Clear();
            IsInited = false;
        }
        #endregion
    }
}
