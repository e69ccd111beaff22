/*
 * Two IEvent structs with no fields; the type alone is the signal.
 */
namespace JalleVik.CoreSystems.GameLevels
{
    public struct OnUserLevelUnlockedInitializeEvent : IEvent
    {
    }

    public struct OnUserLevelUnlockedReleaseEvent : IEvent
    {
    }
}
