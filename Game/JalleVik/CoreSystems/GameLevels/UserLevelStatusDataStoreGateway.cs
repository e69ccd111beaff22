/*
 * Static registry for a single level-status data store that a controller can fetch when none is
 * passed in.
 */
using UnityEngine;

namespace JalleVik.CoreSystems.GameLevels
{
    public static class UserLevelStatusDataStoreGateway
    {
        private static IUserLevelStatusDataStore dataStore;

        public static IUserLevelStatusDataStore DataStore => dataStore;
        public static bool HasDataStore => dataStore != null;

        public static void SetDataStore(IUserLevelStatusDataStore store)
        {
            // Overwrites any store registered earlier; passing null unregisters.
            dataStore = store;
        }

        public static IUserLevelStatusDataStore GetDataStore()
        {
            if (dataStore == null)
            {
                // Logs an error when nothing is registered but still returns null, leaving the
                // fallback to the caller.
                Debug.LogError("[UserLevelStatusDataStoreGateway] DataStore is not registered.");
            }

            return dataStore;
        }

        public static void ClearDataStore(IUserLevelStatusDataStore store)
        {
            // Clears only when the given store is the one registered, so a store that was replaced
            // by a newer one cannot unregister the newer one.
            if (dataStore == store)
            {
                dataStore = null;
            }
        }
    }
}
