/*
 * Persistence contract for player currency balances: load every record, save one or a list, and
 * delete one by currency id or all.
 */
using System.Collections.Generic;

namespace JalleVik.CoreSystems.Currency
{
    public interface IUserCurrencyDataStore
    {
        List<UserCurrencyDTO> LoadUserCurrencies();
        void SaveUserCurrency(UserCurrencyDTO userCurrency);
        void SaveUserCurrencies(List<UserCurrencyDTO> userCurrencies);
        void DeleteUserCurrency(string currencyId);
        void DeleteUserCurrencies();
    }
}
