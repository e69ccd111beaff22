namespace FarmDesk.Gameplay.Feature.GameState
{
    /// <summary>
    /// Raised by FarmLevelDataController once the level data has loaded.
    /// </summary>
    public struct OnInitializeFarmLevelDataControllerEvent : IEvent
    {
    }

    /// <summary>
    /// Raised by FarmLevelDataController when it releases its data.
    /// </summary>
    public struct OnReleaseFarmLevelDataControllerEvent : IEvent
    {
    }
}
