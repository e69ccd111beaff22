/*
 * Passes the base config loader two lambdas: one reads the currency asset's DTO Id, the other
 * returns that DTO.
 */
using JalleVik.CoreSystems.Database;

namespace JalleVik.CoreSystems.Currency
{
    public class CurrencyDataConfigs : BaseDataConfigs<CurrencySO, CurrencyDTO>
    {
        public CurrencyDataConfigs(ISODataLoader<CurrencySO> loader)
            : base(loader, so => so.CurrencyDTO.Id, so => so.CurrencyDTO) { }
    }
}
