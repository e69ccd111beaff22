/*
 * Pairs a player balance with its catalog currency: observable slots hold the saved record, the
 * catalog entry and the live balance. UserCurrencyDTO is the JSON form, with currencyId and amount
 * keys.
 */
using System;
using JalleVik.Core.Common;
using Newtonsoft.Json;

namespace JalleVik.CoreSystems.Currency
{
    [Serializable]
    public class UserCurrencyData
    {
        public ObservableVariable<UserCurrencyDTO> UserCurrencyDTO = new();
        public ObservableVariable<CurrencyData> CurrencyData = new();
        public ObservableVariable<int> ValueCurrent = new();

        public void SetValueCurrent(int value)
        {
            ValueCurrent.Value = value;
            // UserCurrencyDTO.Value must already be set; writing Amount here keeps the saved
            // record equal to the displayed balance.
            UserCurrencyDTO.Value.Amount = value;
        }
    }

    [Serializable]
    public class UserCurrencyDTO
    {
        [JsonProperty("currencyId")] public string CurrencyId;
        [JsonProperty("amount")] public int Amount;

        public UserCurrencyDTO() { }
        public UserCurrencyDTO(string currencyId, int amount)
        {
            CurrencyId = currencyId;
            Amount = amount;
        }
    }
}
