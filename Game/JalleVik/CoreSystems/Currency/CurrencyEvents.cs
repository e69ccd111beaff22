/*
 * Empty IEvent structs with no data, so a subscriber learns only that the signal its type names
 * was raised.
 */
namespace JalleVik.CoreSystems.Currency
{
    public struct OnInitializeCurrencyControllerEvent : IEvent
    {
    }

    public struct OnReleaseCurrencyControllerEvent : IEvent
    {
    }

    public struct OnInitializeCurrencyLocationControllerEvent : IEvent
    {
    }

    public struct OnReleaseCurrencyLocationControllerEvent : IEvent
    {
    }

    public struct OnUserCurrencyInitializeEvent : IEvent
    {
    }

    public struct OnUserCurrencyReleaseEvent : IEvent
    {
    }
}
