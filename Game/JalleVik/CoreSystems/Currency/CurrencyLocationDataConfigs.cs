/*
 * Passes the base config loader lambdas that read the location asset's DTO Id and return the DTO
 * itself.
 */
using JalleVik.CoreSystems.Database;

namespace JalleVik.CoreSystems.Currency
{
    public class CurrencyLocationDataConfigs : BaseDataConfigs<CurrencyLocationSO, CurrencyLocationDTO>
    {
        public CurrencyLocationDataConfigs(ISODataLoader<CurrencyLocationSO> loader)
            : base(loader, so => so.CurrencyLocationDTO.Id, so => so.CurrencyLocationDTO) { }
    }
}
