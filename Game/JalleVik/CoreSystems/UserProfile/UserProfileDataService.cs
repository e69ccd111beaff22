using JalleVik.CoreSystems.Database.Services;

namespace JalleVik.CoreSystems.UserProfile
{
    public class UserProfileDataService
    {
        private ILocalDataService dataService;

        /// <summary>
        /// The storage handle, opened again on first use after OnRelease, so a released controller
        /// can be initialised again.
        /// </summary>
        private ILocalDataService DataService => this.dataService ??= LocalDataServiceFactory.CreateDefault();

        public UserProfileDataService()
        {
            this.dataService = LocalDataServiceFactory.CreateDefault();
        }

        public void DeleteAll()
        {
            this.DataService.DeleteDataAll<UserProfileData>();
        }

        public UserProfileData LoadUserProfileData()
        {
            // No stored profile gives a new object with default name and no id; the controller
            // fills in the id.
            return this.DataService.LoadData<UserProfileData>() ?? new UserProfileData();
        }

        public void SaveUserProfileData(UserProfileData userProfileData)
        {
            // Each save replaces the whole stored profile.
            this.DataService.SaveData(userProfileData, overwrite: true);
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
