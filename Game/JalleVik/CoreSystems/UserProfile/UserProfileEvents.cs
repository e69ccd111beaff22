/*
 * Three IEvent structs with no fields, so raising one passes only its type.
 */
namespace JalleVik.CoreSystems.UserProfile
{
    public struct OnUserProfileDataInitializeEvent : IEvent
    {
    }

    public struct OnUserProfileDataChangedEvent : IEvent
    {
    }

    public struct OnUserProfileDataReleaseEvent : IEvent
    {
    }
}
