/*
 * Outcome of a stacking attempt, made only through the Success and Fail factories because the
 * constructor is private. A success carries the board card and the consumed card, plus the fruit
 * type, count and consumed cards for a harvest. A failure carries only an error message, with
 * ResultType Invalid and every other field empty.
 */
using System.Collections.Generic;
using FarmDesk.Gameplay.Feature.Card;

namespace FarmDesk.Gameplay.Feature.Stacking
{
    public readonly struct StackResult
    {
        public readonly bool IsSuccess;
        public readonly StackResultType ResultType;
        public readonly CardInstance BoardCard;
        public readonly CardInstance ConsumedCard;
        public readonly IReadOnlyList<CardInstance> ConsumedCards;
        public readonly FruitType FruitType;
        public readonly int FruitCount;
        public readonly string ErrorMessage;

        private StackResult(bool isSuccess, StackResultType resultType, CardInstance boardCard,
            CardInstance consumedCard, IReadOnlyList<CardInstance> consumedCards,
            FruitType fruitType, int fruitCount, string errorMessage)
        {
            IsSuccess = isSuccess;
            ResultType = resultType;
            BoardCard = boardCard;
            ConsumedCard = consumedCard;
            ConsumedCards = consumedCards;
            FruitType = fruitType;
            FruitCount = fruitCount;
            ErrorMessage = errorMessage;
        }

        /// <summary>
        /// The optional arguments default to no fruit, zero count and a null list, which fits an
        /// ingredient that only joined the pot. ErrorMessage is always null here.
        /// </summary>
        public static StackResult Success(
            StackResultType resultType,
            CardInstance boardCard,
            CardInstance consumedCard,
            FruitType fruitType = FruitType.None,
            int fruitCount = 0,
            IReadOnlyList<CardInstance> consumedCards = null)
        {
            return new StackResult(true, resultType, boardCard, consumedCard, consumedCards, fruitType, fruitCount, null);
        }

        /// <summary>
        /// Card fields are null and FruitCount is 0 here, so IsSuccess tells which fields hold
        /// data.
        /// </summary>
        public static StackResult Fail(string errorMessage)
        {
            return new StackResult(false, StackResultType.Invalid, null, null, null, FruitType.None, 0, errorMessage);
        }
    }
}
