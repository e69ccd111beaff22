/*
 * Pairs one currency's definition with its sprite, each held in an ObservableVariable container.
 * Both setters just assign the container's Value.
 */
using JalleVik.Core.Common;
using System;
using UnityEngine;

namespace JalleVik.CoreSystems.Currency
{
    [Serializable]
    public class CurrencyData
    {
        public ObservableVariable<CurrencyDTO> CurrencyDTO = new ObservableVariable<CurrencyDTO>();
        public ObservableVariable<Sprite> CurrencySprite = new ObservableVariable<Sprite>();

        public void SetCurrencyDTO(CurrencyDTO currencyDTO)
        {
            CurrencyDTO.Value = currencyDTO;
        }

        public void SetCurrencySprite(Sprite sprite)
        {
            CurrencySprite.Value = sprite;
        }
    }
}
