/*
 * Scores a harvested set of fruits. It sums per-fruit base values, counts each non-None fruit,
 * picks the most common fruit as the main fruit, and matches the pattern of group sizes against a
 * fixed ladder of combos. Each combo carries its own flat bonus and multiplier, which
 * PayoutCalculator combines with the base total.
 */
using System.Collections.Generic;
using System.Linq;
using FarmDesk.Gameplay.Feature.Card;

namespace FarmDesk.Gameplay.Feature.Scoring
{
    /// <summary>
    /// MainFruitType is None only when the input held no real fruit: it was null, empty or all
    /// None.
    /// </summary>
    public readonly struct ComboResult
    {
        public readonly ComboType ComboType;
        public readonly FruitType MainFruitType;
        public readonly int FruitBaseTotal;
        public readonly int ComboBonus;
        public readonly float ComboMultiplier;

        public ComboResult(
            ComboType comboType,
            FruitType mainFruitType,
            int fruitBaseTotal,
            int comboBonus,
            float comboMultiplier)
        {
            ComboType = comboType;
            MainFruitType = mainFruitType;
            FruitBaseTotal = fruitBaseTotal;
            ComboBonus = comboBonus;
            ComboMultiplier = comboMultiplier;
        }
    }

    public class ComboEvaluator
    {
        public ComboResult Evaluate(IReadOnlyList<FruitType> fruits)
        {
            // The base total is computed before the empty checks. It is 0 for null input and None
            // adds 0, so the literal 0 in the early returns matches what the sum would be.
            int fruitBaseTotal = CalculateFruitBaseTotal(fruits);

            if (fruits == null || fruits.Count == 0)
                return new ComboResult(ComboType.LooseHarvest, FruitType.None, 0, 0, 1f);

            // None entries are left out of the counts but still count toward fruits.Count below.
            Dictionary<FruitType, int> counts = fruits
                .Where(fruit => fruit != FruitType.None)
                .GroupBy(fruit => fruit)
                .ToDictionary(group => group.Key, group => group.Count());

            if (counts.Count == 0)
                return new ComboResult(ComboType.LooseHarvest, FruitType.None, 0, 0, 1f);

            // The main fruit is the most frequent one. Ties go to the lower enum value, so two
            // Lemons and two Tomatoes pick whichever is declared first in FruitType.
            FruitType mainFruit = counts
                .OrderByDescending(pair => pair.Value)
                .ThenBy(pair => pair.Key)
                .First()
                .Key;

            List<int> groupSizes = counts.Values.OrderByDescending(value => value).ToList();

            // Checks run from best to worst and the first match wins. Orchard and FullBasket need
            // exactly five entries, None included, so Strawberry×4 plus None gives sizes [4] and
            // falls through to Trio.
            if (fruits.Count == 5 && groupSizes[0] == 5)
                return new ComboResult(ComboType.Orchard, mainFruit, fruitBaseTotal, 12, 4f);

            if (fruits.Count == 5 && groupSizes.Count >= 2 && groupSizes[0] == 3 && groupSizes[1] == 2)
                return new ComboResult(ComboType.FullBasket, mainFruit, fruitBaseTotal, 8, 3f);

            if (groupSizes[0] >= 3)
                return new ComboResult(ComboType.Trio, mainFruit, fruitBaseTotal, 6, 2.5f);

            // Example: Lemon, Lemon, Tomato, Tomato, Strawberry gives sizes [2,2,1] and scores
            // TwoPairs. The base is 5+5+3+3+6 = 22, with bonus 4 and multiplier 2.
            if (groupSizes.Count(value => value >= 2) >= 2)
                return new ComboResult(ComboType.TwoPairs, mainFruit, fruitBaseTotal, 4, 2f);

            if (groupSizes[0] >= 2)
                return new ComboResult(ComboType.Pair, mainFruit, fruitBaseTotal, 2, 1.5f);

            return new ComboResult(ComboType.LooseHarvest, mainFruit, fruitBaseTotal, 0, 1f);
        }

        /// <summary>
        /// Null input gives 0, and each None or unlisted fruit adds 0.
        /// </summary>
        public int CalculateFruitBaseTotal(IReadOnlyList<FruitType> fruits)
        {
            if (fruits == null)
                return 0;

            int total = 0;
            foreach (FruitType fruit in fruits)
                total += GetFruitBaseValue(fruit);

            return total;
        }

        // Base values for the five fruits.
        public int GetFruitBaseValue(FruitType fruitType)
        {
            switch (fruitType)
            {
                case FruitType.Strawberry:
                    return 6;
                case FruitType.Blueberry:
                    return 4;
                case FruitType.Lemon:
                    return 5;
                case FruitType.Tomato:
                    return 3;
                case FruitType.Watermelon:
                    return 8;
                default:
                    // None and any value not listed are worth nothing.
                    return 0;
            }
        }
    }
}
