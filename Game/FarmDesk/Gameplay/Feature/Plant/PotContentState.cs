using System;
using System.Collections.Generic;
using System.Linq;
using FarmDesk.Gameplay.Feature.Card;

namespace FarmDesk.Gameplay.Feature.Plant
{
    /// <summary>
    /// The ingredients stacked on one pot. Rule: a pot takes Soil, Seed, Water and Fertilizer
    /// cards only, at most MaxIngredientCount (6, so the stack shows up to 7 cards with the pot),
    /// and only one Seed, since the seed decides the fruit. It is ready to harvest once it holds
    /// soil, a seed and water; the harvest gives one fruit of the seed's type plus one per
    /// fertilizer. Consuming the harvest returns every ingredient and leaves the pot empty.
    /// </summary>
    [Serializable]
    public class PotContentState
    {
        public const int MaxIngredientCount = 6;

        private readonly List<CardInstance> ingredients = new List<CardInstance>();

        public IReadOnlyList<CardInstance> Ingredients => this.ingredients;
        public bool IsFull => this.ingredients.Count >= MaxIngredientCount;
        public bool IsReadyToHarvest => this.Has(FarmCardType.Soil) && this.Has(FarmCardType.Seed) && this.Has(FarmCardType.Water);
        public FruitType FruitType => this.ingredients.FirstOrDefault(card => card.CardType == FarmCardType.Seed)?.FruitType ?? FruitType.None;
        public int FruitCount => this.IsReadyToHarvest ? 1 + this.ingredients.Count(card => card.CardType == FarmCardType.Fertilizer) : 0;

        public bool CanAdd(CardInstance card)
        {
            if (card == null || this.IsFull || this.ingredients.Contains(card))
            {
                return false;
            }

            switch (card.CardType)
            {
                case FarmCardType.Soil:
                case FarmCardType.Water:
                case FarmCardType.Fertilizer:
                    return true;
                case FarmCardType.Seed:
                    return !this.Has(FarmCardType.Seed);
                default:
                    return false;
            }
        }

        /// <summary>
        /// An added card sits on the board inside the pot, so it is no longer playable from hand.
        /// </summary>
        public bool Add(CardInstance card)
        {
            if (!this.CanAdd(card))
            {
                return false;
            }

            card.Zone = CardZone.Board;
            this.ingredients.Add(card);
            return true;
        }

        public List<CardInstance> ConsumeHarvestRecipe()
        {
            var consumedCards = new List<CardInstance>(this.ingredients);
            this.ingredients.Clear();
            return consumedCards;
        }

        private bool Has(FarmCardType cardType)
        {
            return this.ingredients.Any(card => card.CardType == cardType);
        }
    }
}
