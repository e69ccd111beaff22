/*
 * Sets up an initialization step that runs only after InitUserMasterData and counts as done when
 * OnUserCurrencyInitializeEvent is raised, because the event binding calls InitBase.OnInit. The
 * step's own OnInit only asks the located UserCurrencyController to initialize.
 */
using JalleVik.CoreSystems.Currency;

namespace JalleVik.CoreSystems.Init.Users
{
    public class InitUserCurrency : InitBase
    {
        EventBinding<OnUserCurrencyInitializeEvent> userCurrencyControllerInitBinding;
        
        public InitUserCurrency()
        {
            userCurrencyControllerInitBinding = new EventBinding<OnUserCurrencyInitializeEvent>();
            
            AddDependency<InitUserMasterData>();
            
            userCurrencyControllerInitBinding.AddToEventNoArgs(base.OnInit);
            // The step is marked done when the currency init event is raised; OnRelease must deregister this
            // same binding.
            EventBus<OnUserCurrencyInitializeEvent>.Register(userCurrencyControllerInitBinding);
        }

        public override void OnInit()
        {
            LocatorService.GetInstance<UserCurrencyController>().OnInit();
        }

        public override void OnRelease()
        {
            // The base release runs first, then the handler added in the constructor is removed
            // and the binding is deregistered.
            base.OnRelease();
            userCurrencyControllerInitBinding.RemoveFromEventNoArgs(base.OnInit);
            EventBus<OnUserCurrencyInitializeEvent>.Deregister(userCurrencyControllerInitBinding);
        }
    }
}
