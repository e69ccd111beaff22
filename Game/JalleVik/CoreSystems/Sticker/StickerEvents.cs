/*
 * Four IEvent structs with no payload; each signal is identified only by its type.
 */
namespace JalleVik.CoreSystems.Sticker
{
    public struct OnInitializeStickerDataControllerEvent : IEvent
    {
    }

    public struct OnReleaseStickerDataControllerEvent : IEvent
    {
    }

    public struct OnUserStickerInitializeEvent : IEvent
    {
    }

    public struct OnUserStickerReleaseEvent : IEvent
    {
    }
}
