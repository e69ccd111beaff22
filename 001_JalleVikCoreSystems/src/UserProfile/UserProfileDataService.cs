using JalleVik.CoreSystems.Database.Services;

namespace JalleVik.CoreSystems.UserProfile
{
    public class UserProfileDataService
    {
        private ILocalDataService dataService;

        public UserProfileDataService()
        {
            this.dataService = LocalDataServiceFactory.CreateDefault();
        }

        public void DeleteAll()
        {
            this.dataService.DeleteDataAll<UserProfileData>();
        }

        public UserProfileData LoadUserProfileData()
        {
            // No stored profile gives a new object with default name and no id; the controller
            // fills in the id.
            var loadedData = this.dataService.LoadData<UserProfileData>() ?? new UserProfileData();

            return loadedData;
        }

        public void SaveUserProfileData(UserProfileData userProfileData)
        {
            // Each save replaces the whole stored profile.
            this.dataService.SaveData(userProfileData, overwrite: true);
        }

        public void OnRelease()
        {
            dataService = null;
        }

        public void Dispose()
        {
            OnRelease();
        }
    }
}
