using JalleVik.CoreSystems.Settings;

namespace JalleVik.CoreSystems.Init.Users
{
    /// <summary>
    /// Init step that waits for OnUserSettingDataInitializeEvent and then runs the settings
    /// controller's own OnInit.
    /// </summary>
    public class InitUserSettingData : InitBase
    {
        private EventBinding<OnUserSettingDataInitializeEvent> userSettingDataControllerInitBinding;

        public InitUserSettingData()
        {
            userSettingDataControllerInitBinding = new EventBinding<OnUserSettingDataInitializeEvent>();
            userSettingDataControllerInitBinding.AddToEventNoArgs(OnInit);
            // Registration happens in the constructor, so the step listens from the moment it is
            // created, before any init order runs.
            EventBus<OnUserSettingDataInitializeEvent>.Register(userSettingDataControllerInitBinding);
        }

        public override void OnInit()
        {
            LocatorService.GetInstance<UserSettingDataController>().OnInit();
        }

        public override void OnRelease()
        {
            // The handler has to be removed and the binding deregistered so that a released step
            // never runs on a later event.
            base.OnRelease();
            userSettingDataControllerInitBinding.RemoveFromEventNoArgs(OnInit);
            EventBus<OnUserSettingDataInitializeEvent>.Deregister(userSettingDataControllerInitBinding);
        }
    }
}
