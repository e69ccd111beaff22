/*
 * Wires the user profile data startup step: the constructor hooks the base step's OnInit to the
 * profile data init event on the event bus, the OnInit override asks the located
 * UserProfileDataController to initialize, and OnRelease undoes that hook. No dependencies are
 * declared here.
 */
using JalleVik.CoreSystems.UserProfile;

namespace JalleVik.CoreSystems.Init.Users
{
    public class InitUserProfileData : InitBase
    {
        private EventBinding<OnUserProfileDataInitializeEvent> userProfileDataControllerInitBinding;
        
        public InitUserProfileData()
        {
            userProfileDataControllerInitBinding = new EventBinding<OnUserProfileDataInitializeEvent>();
            
            userProfileDataControllerInitBinding.AddToEventNoArgs(base.OnInit);
            // The step is marked done when the profile data init event is raised; OnRelease unregisters this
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
            // Removal works because a new base.OnInit delegate compares equal to the one added in
            // the constructor.
            userProfileDataControllerInitBinding.RemoveFromEventNoArgs(base.OnInit);
            EventBus<OnUserProfileDataInitializeEvent>.Deregister(userProfileDataControllerInitBinding);
        }
    }
}
