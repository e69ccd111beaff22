/*
 * Starts the currency location controller's asynchronous init when the step runs and again on each
 * raise of OnInitializeCurrencyLocationControllerEvent, since both paths reach the same OnInit.
 * OnRelease calls base.OnRelease first, then removes the handler and deregisters the binding.
 */
using Cysharp.Threading.Tasks;
using JalleVik.CoreSystems.Currency;

namespace JalleVik.CoreSystems.Init.Global
{
    public class InitCurrencyLocation : InitBase
    {
        private EventBinding<OnInitializeCurrencyLocationControllerEvent> currencyLocationControllerInitBinding;

        public InitCurrencyLocation()
        {
            currencyLocationControllerInitBinding = new EventBinding<OnInitializeCurrencyLocationControllerEvent>();
            currencyLocationControllerInitBinding.AddToEventNoArgs(OnInit);
            EventBus<OnInitializeCurrencyLocationControllerEvent>.Register(currencyLocationControllerInitBinding);
        }

        public override void OnInit()
        {
            // The argument false is passed on to InitAsync unchanged. Forget discards the task, so
            // this returns at once and does not call base.OnInit.
            LocatorService.GetInstance<CurrencyLocationController>().InitAsync(false).Forget();
        }

        public override void OnRelease()
        {
            base.OnRelease();
            currencyLocationControllerInitBinding.RemoveFromEventNoArgs(OnInit);
            EventBus<OnInitializeCurrencyLocationControllerEvent>.Deregister(currencyLocationControllerInitBinding);
        }
    }
}
