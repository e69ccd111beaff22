namespace FarmDesk.Gameplay.Feature.Card
{
    /// <summary>
    /// Raised by FarmCardDataController once the card data has loaded.
    /// </summary>
    public struct OnInitializeFarmCardDataControllerEvent : IEvent
    {
    }

    /// <summary>
    /// Raised by FarmCardDataController when it releases its data.
    /// </summary>
    public struct OnReleaseFarmCardDataControllerEvent : IEvent
    {
    }
}
