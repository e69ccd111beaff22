using JalleVik.CoreSystems.UserProfile;

namespace JalleVik.CoreSystems.Init.Users
{
    public class InitUserProfileData : InitBase
    {
        private EventBinding<OnUserProfileDataInitializeEvent> userProfileDataControllerInitBinding;
        
        public InitUserProfileData()
        {
            userProfileDataControllerInitBinding = new EventBinding<OnUserProfileDataInitializeEvent>();
            
            userProfileDataControllerInitBinding.AddToEventNoArgs(OnInit);
            // Init runs when the profile data init event is raised; OnRelease unregisters this
            // same binding.
            EventBus<OnUserProfileDataInitializeEvent>.Register(userProfileDataControllerInitBinding);
        }

        public override void OnInit()
        {
            LocatorService.GetInstance<UserProfileDataController>().OnInit();
        }
        
        public override void OnRelease()
        {
            base.OnRelease();
            userProfileDataControllerInitBinding.RemoveFromEventNoArgs(OnInit);
            EventBus<OnUserProfileDataInitializeEvent>.Deregister(userProfileDataControllerInitBinding);
        }
    }
}
