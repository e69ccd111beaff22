using System;
using System.Collections.Generic;
using JalleVik.CoreSystems.Currency;
using JalleVik.CoreSystems.GameLevels;
using JalleVik.CoreSystems.ShopPackage;
using Newtonsoft.Json;

namespace JalleVik.CoreSystems.MasterDatabase
{
    /// <summary>
    /// The player's saved record: owned currencies, shop packages, level statuses and the best
    /// run. The lists start empty.
    /// </summary>
    [Serializable]
    public class UserMasterData
    {
        [JsonProperty("userCurrencies")] public List<UserCurrencyDTO> UserCurrencies = new List<UserCurrencyDTO>();
        [JsonProperty("userShopPackages")] public List<UserShopPackageDTO> UserShopPackages = new List<UserShopPackageDTO>();
        [JsonProperty("userLevelStatuses")] public List<UserLevelStatusDTO> UserLevelStatuses = new List<UserLevelStatusDTO>();
        [JsonProperty("bestLevel")] public int BestLevel;
        [JsonProperty("bestRevenue")] public int BestRevenue;
    }

    public struct OnUserMasterDataInitializeEvent : IEvent
    {
    }

    public struct OnUserMasterDataReleaseEvent : IEvent
    {
    }
}
