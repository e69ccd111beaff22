/*
 * Creates local data services that have already run Init, so callers can save and load at once;
 * the default is the file-based service.
 */
namespace JalleVik.CoreSystems.Database.Services
{
    public static class LocalDataServiceFactory
    {
        public static ILocalDataService CreateDefault() => CreateFile();

        public static ILocalDataService CreateFile()
        {
            var instance = new FileDataService();
            instance.Init();

            return instance;
        }

        public static ILocalDataService CreatePlayerPrefs()
        {
            var instance = new PlayerPrefsDataService();
            instance.Init();

            return instance;
        }
    }
}
