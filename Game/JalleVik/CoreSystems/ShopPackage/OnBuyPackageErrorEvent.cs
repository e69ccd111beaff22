/*
 * Event payload carrying a text message about a package purchase error.
 */
namespace JalleVik.CoreSystems.ShopPackage
{
    public struct OnBuyPackageErrorEvent : IEvent
    {
        public string Message;
    }
}
