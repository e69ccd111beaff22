/*
 * Persistence contract for the player's shop package records: load every record, save one or a
 * list, and delete one by package id or all.
 */
using System.Collections.Generic;

namespace JalleVik.CoreSystems.ShopPackage
{
    public interface IUserShopPackageDataStore
    {
        List<UserShopPackageDTO> LoadUserShopPackages();
        void SaveUserShopPackage(UserShopPackageDTO userShopPackage);
        void SaveUserShopPackages(List<UserShopPackageDTO> userShopPackages);
        void DeleteUserShopPackage(string packageId);
        void DeleteUserShopPackages();
    }
}
