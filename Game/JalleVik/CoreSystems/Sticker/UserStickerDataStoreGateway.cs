/*
 * Static holder for one shared IUserStickerDataStore, used by UserStickerController when it is not
 * given a store.
 */
namespace JalleVik.CoreSystems.Sticker
{
    public static class UserStickerDataStoreGateway
    {
        private static IUserStickerDataStore dataStore;

        public static IUserStickerDataStore DataStore => dataStore;

        public static bool HasDataStore => dataStore != null;

        public static void SetDataStore(IUserStickerDataStore store)
        {
            dataStore = store;
        }

        public static IUserStickerDataStore GetDataStore()
        {
            return dataStore;
        }

        /// <summary>
        /// Clears only if the given store is the current one, so releasing an old store cannot
        /// remove a newer one.
        /// </summary>
        public static void ClearDataStore(IUserStickerDataStore store)
        {
            if (dataStore == store)
            {
                dataStore = null;
            }
        }
    }
}
