/*
 * Event payload implementing IEvent that carries a new speed index as an int.
 */
namespace JalleVik.Core.Gameplay.Module.Gameplay
{
    public struct OnChangeSpeedNameEvent : IEvent
    {
        public int NewSpeedIndex;
    }
}
