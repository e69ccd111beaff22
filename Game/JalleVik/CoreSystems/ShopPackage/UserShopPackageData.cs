/*
 * Runtime record for one package, pairing the saved DTO with its catalogue entry. SetIsPurchased
 * updates the observable flag and the DTO together, so what is saved matches what listeners see.
 * The DTO must be assigned before SetIsPurchased is called.
 */
using JalleVik.Core.Common;

namespace JalleVik.CoreSystems.ShopPackage
{
    public class UserShopPackageData
    {
        public ObservableVariable<UserShopPackageDTO> UserShopPackageDTO = new ObservableVariable<UserShopPackageDTO>();
        public ObservableVariable<ShopPackageData> ShopPackageData = new ObservableVariable<ShopPackageData>();
        public ObservableVariable<bool> IsPurchased = new(false);
        public void SetIsPurchased(bool isPurchased)
        {
            this.IsPurchased.Value = isPurchased;
            this.UserShopPackageDTO.Value.IsPurchased = isPurchased;
        }
    }
}
