/*
 * Holds one card's definition and sprite in observable wrappers; each setter assigns its wrapper's
 * Value, and FarmCardDataController calls both once per card id.
 */
namespace FarmDesk.Gameplay.Feature.Card
{
    using System;

    using JalleVik.Core.Common;

    using UnityEngine;

    [Serializable]
    public class FarmCardData
    {
        public ObservableVariable<FarmCardDTO> CardDTO = new ObservableVariable<FarmCardDTO>();
        public ObservableVariable<Sprite> CardSprite = new ObservableVariable<Sprite>();

        public void SetCardDTO(FarmCardDTO cardDTO)
        {
            CardDTO.Value = cardDTO;
        }

        public void SetCardSprite(Sprite sprite)
        {
            CardSprite.Value = sprite;
        }
    }
}
