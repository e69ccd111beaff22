/*
 * Applies a card dropped onto another card. The only recipe handled is a hand ingredient (seed,
 * fertilizer, water or soil) onto a pot on the board, accepted in either source/target order. The
 * ingredient leaves the hand and joins the pot's contents. When the pot becomes ready, its recipe
 * cards are consumed, passed to the deck manager's DiscardRange and reported as a fruit harvest.
 * Any other pairing, and any missing argument, ends in a failed StackResult.
 */
using System.Collections.Generic;
using FarmDesk.Gameplay.Feature.Card;
using FarmDesk.Gameplay.Feature.Deck;
using FarmDesk.Gameplay.Feature.Hand;
using FarmDesk.Gameplay.Feature.Harvest;
using FarmDesk.Gameplay.Feature.Plant;

namespace FarmDesk.Gameplay.Feature.Stacking
{
    /// <summary>
    /// Resolves card-on-card stacking.
    /// </summary>
    public class StackResolver
    {
        /// <summary>
        /// Both cards and all four managers must be present; otherwise it fails before changing any
        /// state.
        /// </summary>
        public StackResult TryResolveStack(CardInstance source, CardInstance target,
            HandManager handManager, BoardManager boardManager, DeckManager deckManager, HarvestBasket harvestBasket)
        {
            if (source == null || target == null)
                return StackResult.Fail("Missing source or target card.");

            if (handManager == null || boardManager == null || deckManager == null || harvestBasket == null)
                return StackResult.Fail("Missing stack resolver dependency.");

            // Only the pot recipe is tried, so any pairing it doesn't claim ends in the
            // invalid-recipe failure.
            if (TryResolvePotIngredient(source, target, handManager, boardManager, deckManager, harvestBasket,
                    out StackResult potResult))
                return potResult;

            return StackResult.Fail("Invalid stack recipe.");
        }

        // Hand ingredient (seed or fertilizer/water/soil) onto a pot already on the board.
        // Returns true when this recipe applied; false lets the next recipe try.
        private bool TryResolvePotIngredient(CardInstance source, CardInstance target,
            HandManager handManager, BoardManager boardManager, DeckManager deckManager,
            HarvestBasket harvestBasket, out StackResult result)
        {
            CardInstance potCard = GetCardByType(source, target, FarmCardType.Pot);
            CardInstance ingredient = GetIngredientCard(source, target);
            result = default;

            // A pairing with no pot or no ingredient, such as seed onto water, is not this recipe.
            if (potCard == null || ingredient == null)
                return false;
            // The pot must already be on the board and the ingredient in the hand, whichever of
            // the two was dragged.
            if (potCard.Zone != CardZone.Board || ingredient.Zone != CardZone.Hand)
                return false;

            PotContentState potState = boardManager.GetOrCreatePotContent(potCard);
            // A refused ingredient still returns true, so the caller gets the pot-specific message
            // rather than the generic invalid recipe. A full pot gets its own message.
            if (potState == null || !potState.CanAdd(ingredient))
            {
                result = StackResult.Fail(potState != null && potState.IsFull
                    ? "Pot stack is full."
                    : "Pot cannot accept this ingredient.");
                return true;
            }

            // Removal comes before the pot is changed, so when it fails the pot stays untouched
            // and the generic failure is returned.
            if (!handManager.TryRemoveFromHand(ingredient))
                return false; // ingredient not in hand

            potState.Add(ingredient);

            if (!potState.IsReadyToHarvest)
            {
                result = StackResult.Success(StackResultType.AddedIngredient, potCard, ingredient);
                return true;
            }

            // Fruit type and count are read before ConsumeHarvestRecipe, so the result carries the
            // values the pot held when it became ready.
            FruitType harvestedFruitType = potState.FruitType;
            int harvestedFruitCount = potState.FruitCount;
            List<CardInstance> harvestedCards = potState.ConsumeHarvestRecipe();

            // The consumed cards go to DiscardRange, and the same list is returned as
            // ConsumedCards in the result.
            deckManager.DiscardRange(harvestedCards);

            result = StackResult.Success(
                StackResultType.HarvestedFruit,
                potCard,
                ingredient,
                harvestedFruitType,
                harvestedFruitCount,
                harvestedCards);
            return true;
        }

        /// <summary>
        /// The first card is checked before the second. When both are ingredients the first is
        /// taken, and the pairing then lacks a pot.
        /// </summary>
        private static CardInstance GetIngredientCard(CardInstance first, CardInstance second)
        {
            if (IsIngredient(first)) return first;
            if (IsIngredient(second)) return second;
            return null;
        }

        private static bool IsIngredient(CardInstance card)
        {
            if (card == null)
                return false;

            switch (card.CardType)
            {
                case FarmCardType.Seed:
                case FarmCardType.Fertilizer:
                case FarmCardType.Water:
                case FarmCardType.Soil:
                    return true;
                default:
                    return false;
            }
        }

        private static CardInstance GetCardByType(CardInstance first, CardInstance second, FarmCardType cardType)
        {
            // Same first-then-second order as the ingredient lookup; null cards are skipped by the
            // null-conditional check.
            if (first?.CardType == cardType) return first;
            if (second?.CardType == cardType) return second;
            return null;
        }

    }
}
