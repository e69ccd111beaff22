/*
 * Converts a combo into money: (base total + bonus) × combo multiplier × momentum, rounded down
 * and never below 0. For example, (22 + 4) × 2 × 1 = 52.
 */
namespace FarmDesk.Gameplay.Feature.Scoring
{
    public class PayoutCalculator
    {
        public int CalculatePayout(ComboResult comboResult, float momentumMultiplier)
        {
            float payoutValue = (comboResult.FruitBaseTotal + comboResult.ComboBonus)
                * comboResult.ComboMultiplier
                * momentumMultiplier;

            return System.Math.Max(0, (int)System.Math.Floor(payoutValue));
        }
    }
}
