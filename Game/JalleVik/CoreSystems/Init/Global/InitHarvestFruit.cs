/*
 * Initializes the harvest fruit data controller and only reaches base.OnInit once the controller
 * reports IsInited. The completion event is bound to this same OnInit. After the async load, a
 * raise of OnInitializeHarvestFruitDataControllerEvent re-enters it, and the IsInited check then
 * picks the base.OnInit branch. Release tears down and unregisters the controller, then drops the
 * binding.
 */
using Cysharp.Threading.Tasks;
using FarmDesk.Gameplay.Feature.Harvest;

namespace JalleVik.CoreSystems.Init.Global
{
    public class InitHarvestFruit : InitBase
    {
        private EventBinding<OnInitializeHarvestFruitDataControllerEvent> harvestFruitControllerInitBinding;

        public InitHarvestFruit()
        {
            harvestFruitControllerInitBinding = new EventBinding<OnInitializeHarvestFruitDataControllerEvent>();
            harvestFruitControllerInitBinding.AddToEventNoArgs(OnInit);
            EventBus<OnInitializeHarvestFruitDataControllerEvent>.Register(harvestFruitControllerInitBinding);
        }

        public override void OnInit()
        {
            HarvestFruitDataController controller = LocatorService.GetInstance<HarvestFruitDataController>();
            // Already-initialized controllers skip loading and complete the step at once. The same
            // branch handles the second entry that comes through the event binding.
            if (controller.IsInited)
            {
                base.OnInit();
                return;
            }

            // No base.OnInit here. Completion is left to a later call of this method, through the
            // event, once IsInited is true. If IsInited is still false on that call, InitAsync
            // starts again.
            controller.InitAsync().Forget();
        }

        public override void OnRelease()
        {
            if (LocatorService.IsRegistered<HarvestFruitDataController>())
            {
                LocatorService.GetInstance<HarvestFruitDataController>().Release();
                LocatorService.ReleaseInstance<HarvestFruitDataController>();
            }

            base.OnRelease();
            harvestFruitControllerInitBinding.RemoveFromEventNoArgs(OnInit);
            EventBus<OnInitializeHarvestFruitDataControllerEvent>.Deregister(harvestFruitControllerInitBinding);
        }
    }
}
