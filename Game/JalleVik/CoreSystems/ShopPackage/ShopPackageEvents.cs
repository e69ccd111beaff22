/*
 * Four IEvent structs with no fields; subscribers tell the signals apart only by type.
 */
namespace JalleVik.CoreSystems.ShopPackage
{
    public struct OnShopPackageInitedEvent : IEvent
    {
    }

    public struct OnShopPackageReleaseEvent : IEvent
    {
    }

    public struct OnUserShopPackageInitializeEvent : IEvent
    {
    }

    public struct OnUserShopPackageReleaseEvent : IEvent
    {
    }
}
