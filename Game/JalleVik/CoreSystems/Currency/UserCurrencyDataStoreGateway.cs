/*
 * Holds one shared currency data store that UserCurrencyController.OnInit falls back on.
 * ClearDataStore only clears when given the current store, so an older owner cannot remove a newer
 * one.
 */
namespace JalleVik.CoreSystems.Currency
{
    public static class UserCurrencyDataStoreGateway
    {
        private static IUserCurrencyDataStore dataStore;

        public static IUserCurrencyDataStore DataStore => dataStore;
        public static bool HasDataStore => dataStore != null;

        public static void SetDataStore(IUserCurrencyDataStore store)
        {
            dataStore = store;
        }

        public static IUserCurrencyDataStore GetDataStore()
        {
            return dataStore;
        }

        public static void ClearDataStore(IUserCurrencyDataStore store)
        {
            if (dataStore == store)
            {
                dataStore = null;
            }
        }
    }
}
