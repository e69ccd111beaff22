/*
 * Represents one card in play. It shares a FarmCardData with other copies of the same card, but it
 * carries its own id, zone and card and fruit types, and those types can be changed at runtime
 * apart from the DTO.
 */
using System;

namespace FarmDesk.Gameplay.Feature.Card
{
    [Serializable]
    public class CardInstance
    {
        public string InstanceId;
        public FarmCardData CardData;
        public CardZone Zone;
        public FarmCardType RuntimeCardType;
        public FruitType RuntimeFruitType;

        public FarmCardDTO DTO => CardData?.CardDTO.Value;
        public string CardId => DTO?.Id;
        public FarmCardType CardType => RuntimeCardType;
        public FruitType FruitType => RuntimeFruitType;

        public CardInstance(FarmCardData cardData, CardZone zone)
        {
            // The "N" format gives 32 hex digits without hyphens, and every instance gets a fresh
            // one, clones included.
            InstanceId = Guid.NewGuid().ToString("N");
            CardData = cardData;
            Zone = zone;
            // With no data or DTO, the card falls back to a Fruit card with no fruit type.
            RuntimeCardType = DTO?.CardType ?? FarmCardType.Fruit;
            RuntimeFruitType = DTO?.FruitType ?? FruitType.None;
        }

        /// <summary>
        /// The copy rebuilds its types from the DTO, so a type set through ChangeRuntimeType is not
        /// carried over.
        /// </summary>
        public CardInstance CloneToZone(CardZone zone)
        {
            return new CardInstance(CardData, zone);
        }

        public void ChangeRuntimeType(FarmCardType cardType, FruitType fruitType = FruitType.None)
        {
            RuntimeCardType = cardType;
            RuntimeFruitType = fruitType;
        }
    }
}
