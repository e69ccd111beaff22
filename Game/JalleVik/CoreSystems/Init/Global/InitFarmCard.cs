/*
 * Starts the farm card data controller's asynchronous init from the step's OnInit and from
 * OnInitializeFarmCardDataControllerEvent, which the constructor routes to the same method. Unlike
 * the currency steps, release also tears the controller down and removes it from LocatorService
 * before the step's own release and unsubscription.
 */
using Cysharp.Threading.Tasks;
using FarmDesk.Gameplay.Feature.Card;

namespace JalleVik.CoreSystems.Init.Global
{
    public class InitFarmCard : InitBase
    {
        private EventBinding<OnInitializeFarmCardDataControllerEvent> farmCardControllerInitBinding;

        public InitFarmCard()
        {
            farmCardControllerInitBinding = new EventBinding<OnInitializeFarmCardDataControllerEvent>();
            farmCardControllerInitBinding.AddToEventNoArgs(OnInit);
            EventBus<OnInitializeFarmCardDataControllerEvent>.Register(farmCardControllerInitBinding);
        }

        public override void OnInit()
        {
            // Fire-and-forget: OnInit returns before loading finishes and does not call
            // base.OnInit itself.
            LocatorService.GetInstance<FarmCardDataController>().InitAsync().Forget();
        }

        public override void OnRelease()
        {
            // The IsRegistered check lets OnRelease run when no controller was ever set or one was
            // already released; GetInstance is reached only when a registration exists. Release is
            // called before ReleaseInstance, while the instance can still be fetched.
            if (LocatorService.IsRegistered<FarmCardDataController>())
            {
                LocatorService.GetInstance<FarmCardDataController>().Release();
                LocatorService.ReleaseInstance<FarmCardDataController>();
            }

            base.OnRelease();
            farmCardControllerInitBinding.RemoveFromEventNoArgs(OnInit);
            EventBus<OnInitializeFarmCardDataControllerEvent>.Deregister(farmCardControllerInitBinding);
        }
    }
}
