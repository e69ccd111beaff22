/*
 * Static holder for the single data store that UserShopPackageController falls back to when none
 * is injected. SetDataStore replaces any earlier store. GetDataStore logs an error and returns
 * null when none is set.
 */
using UnityEngine;

namespace JalleVik.CoreSystems.ShopPackage
{
    public static class UserShopPackageDataStoreGateway
    {
        private static IUserShopPackageDataStore dataStore;

        public static IUserShopPackageDataStore DataStore => dataStore;
        public static bool HasDataStore => dataStore != null;

        public static void SetDataStore(IUserShopPackageDataStore store)
        {
            dataStore = store;
        }

        public static IUserShopPackageDataStore GetDataStore()
        {
            if (dataStore == null)
            {
                Debug.LogError("[UserShopPackageDataStoreGateway] DataStore is not registered.");
            }
            return dataStore;
        }

        /// <summary>
        /// Clears only if the given store is the current one, so an earlier owner cannot unregister
        /// a newer store.
        /// </summary>
        public static void ClearDataStore(IUserShopPackageDataStore store)
        {
            if (dataStore == store)
            {
                dataStore = null;
            }
        }
    }
}
