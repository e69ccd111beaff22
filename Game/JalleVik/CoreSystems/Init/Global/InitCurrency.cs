/*
 * Starts the currency data controller's asynchronous init when the step runs and also on each
 * raise of OnInitializeCurrencyControllerEvent, because the event binding points at the same
 * OnInit. Release only detaches that binding and leaves the controller registered.
 */
using Cysharp.Threading.Tasks;
using JalleVik.CoreSystems.Currency;

namespace JalleVik.CoreSystems.Init.Global
{
    public class InitCurrency : InitBase
    {
        private EventBinding<OnInitializeCurrencyControllerEvent> currencyControllerInitBinding;

        public InitCurrency()
        {
            currencyControllerInitBinding = new EventBinding<OnInitializeCurrencyControllerEvent>();
            currencyControllerInitBinding.AddToEventNoArgs(OnInit);
            EventBus<OnInitializeCurrencyControllerEvent>.Register(currencyControllerInitBinding);
        }

        public override void OnInit()
        {
            // Forget starts the UniTask without awaiting it, so OnInit returns before the
            // controller is ready, and this method never calls base.OnInit.
            LocatorService.GetInstance<CurrencyDataController>().InitAsync(false).Forget();
        }

        public override void OnRelease()
        {
            base.OnRelease();
            currencyControllerInitBinding.RemoveFromEventNoArgs(OnInit);
            EventBus<OnInitializeCurrencyControllerEvent>.Deregister(currencyControllerInitBinding);
        }
    }
}
