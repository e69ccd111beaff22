/*
 * Two-phase step: OnInit only asks the settings controller to start, and the event binding
 * completes the step. The binding is attached to base.OnInit rather than to the override, so
 * raising OnUserSettingDataInitializeEvent never calls the controller's OnInit again.
 */
using JalleVik.CoreSystems.Settings;

namespace JalleVik.CoreSystems.Init.Users
{
    /// <summary>
    /// Init step that runs the settings controller's OnInit and is marked done when the
    /// controller raises OnUserSettingDataInitializeEvent.
    /// </summary>
    public class InitUserSettingData : InitBase
    {
        private EventBinding<OnUserSettingDataInitializeEvent> userSettingDataControllerInitBinding;

        public InitUserSettingData()
        {
            userSettingDataControllerInitBinding = new EventBinding<OnUserSettingDataInitializeEvent>();
            // A delegate made from base.OnInit targets the base implementation on this instance
            // and bypasses the override. That avoids a loop of controller init and event raise.
            userSettingDataControllerInitBinding.AddToEventNoArgs(base.OnInit);
            EventBus<OnUserSettingDataInitializeEvent>.Register(userSettingDataControllerInitBinding);
        }

        public override void OnInit()
        {
            LocatorService.GetInstance<UserSettingDataController>().OnInit();
        }

        public override void OnRelease()
        {
            base.OnRelease();
            // Removal matches because a new base.OnInit delegate has the same target and method as
            // the one added in the constructor.
            userSettingDataControllerInitBinding.RemoveFromEventNoArgs(base.OnInit);
            EventBus<OnUserSettingDataInitializeEvent>.Deregister(userSettingDataControllerInitBinding);
        }
    }
}
