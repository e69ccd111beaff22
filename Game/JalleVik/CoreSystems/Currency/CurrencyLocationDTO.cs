/*
 * Describes one currency location: an id, a UI name, and the ids of the currencies listed for it.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace JalleVik.CoreSystems.Currency
{
    [Serializable]
    public class CurrencyLocationDTO
    {
        [JsonProperty("id")] public string Id;
        [JsonProperty("uiName")] public string UIName;
        /// <summary>
        /// Starts as an empty list, so a newly created DTO never begins with a null list.
        /// </summary>
        [JsonProperty("currencyIds")] public List<string> Currencies = new List<string>();
    }
}
