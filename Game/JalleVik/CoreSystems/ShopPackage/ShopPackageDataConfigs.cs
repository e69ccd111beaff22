/*
 * Indexes loaded shop package assets by their DTO ID through the shared config base, and offers
 * lookup by ID and a priority-ordered list.
 */
using System.Collections.Generic;
using System.Linq;
using JalleVik.CoreSystems.Database;

namespace JalleVik.CoreSystems.ShopPackage
{
    public class ShopPackageDataConfigs : BaseDataConfigs<ShopPackageSO, ShopPackageDTO>
    {
        public ShopPackageDataConfigs(
            ISODataLoader<ShopPackageSO> loader)
            : base(loader, so => so.ShopPackageDTO.ID, so => so.ShopPackageDTO)
        {
        }

        public ShopPackageDTO GetShopPackageByID(string id)
        {
            return Data.TryGetValue(id, out ShopPackageDTO shopPackageDTO)
                ? shopPackageDTO
                : null;
        }

        /// <summary>
        /// Returns a new list sorted ascending by PriorityOrder, so 3, 1, 2 becomes 1, 2, 3.
        /// List.Sort is unstable, so ties have no fixed order.
        /// </summary>
        public List<ShopPackageDTO> GetAllShopPackageSorted()
        {
            List<ShopPackageDTO> shopPackageDTOs = Data.Values.ToList();
            shopPackageDTOs.Sort((a, b) => a.PriorityOrder.CompareTo(b.PriorityOrder));
            return shopPackageDTOs;
        }
    }
}
