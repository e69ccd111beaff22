/*
 * Drives the farm level data controller's asynchronous init from both the step's OnInit and
 * OnInitializeFarmLevelDataControllerEvent. On release it shuts down and unregisters the
 * controller when one is registered, then releases the base step and drops the event binding in
 * the same order as the farm card step.
 */
using Cysharp.Threading.Tasks;
using FarmDesk.Gameplay.Feature.GameState;

namespace JalleVik.CoreSystems.Init.Global
{
    public class InitFarmLevel : InitBase
    {
        private EventBinding<OnInitializeFarmLevelDataControllerEvent> farmLevelControllerInitBinding;

        public InitFarmLevel()
        {
            farmLevelControllerInitBinding = new EventBinding<OnInitializeFarmLevelDataControllerEvent>();
            farmLevelControllerInitBinding.AddToEventNoArgs(OnInit);
            EventBus<OnInitializeFarmLevelDataControllerEvent>.Register(farmLevelControllerInitBinding);
        }

        public override void OnInit()
        {
            // The task is not awaited, so any code after this call runs before the controller has
            // finished loading.
            LocatorService.GetInstance<FarmLevelDataController>().InitAsync().Forget();
        }

        public override void OnRelease()
        {
            // Guarded so a second release, or a release without a registered controller, skips the
            // teardown instead of fetching a missing instance.
            if (LocatorService.IsRegistered<FarmLevelDataController>())
            {
                LocatorService.GetInstance<FarmLevelDataController>().Release();
                LocatorService.ReleaseInstance<FarmLevelDataController>();
            }

            base.OnRelease();
            farmLevelControllerInitBinding.RemoveFromEventNoArgs(OnInit);
            EventBus<OnInitializeFarmLevelDataControllerEvent>.Deregister(farmLevelControllerInitBinding);
        }
    }
}
