/*
 * Carries the outcome of one basket sale to callers and onto OnHarvestSoldEvent. Both factory
 * methods go through the private constructor, so a result is either a full success or a failure
 * holding only its reason.
 */
using System.Collections.Generic;
using FarmDesk.Gameplay.Feature.Card;
using FarmDesk.Gameplay.Feature.Scoring;

namespace FarmDesk.Gameplay.Feature.Harvest
{
    /// <summary>
    /// Outcome of one sale of the basket: the fruits sold, their combo, the momentum used, the
    /// money paid and the level's standing after it. A failure only carries ErrorMessage.
    /// </summary>
    public readonly struct SellHarvestResult
    {
        public readonly bool IsSuccess;
        /// <summary>
        /// Null on a failure, so check IsSuccess before reading it.
        /// </summary>
        public readonly IReadOnlyList<FruitType> SoldFruits;
        public readonly ComboResult ComboResult;
        public readonly int MomentumLevel;
        /// <summary>
        /// A failed result holds 0 here, not the neutral 1, so a caller multiplying by it must
        /// first check IsSuccess.
        /// </summary>
        public readonly float MomentumMultiplier;
        public readonly int Payout;
        public readonly int CurrentMoney;
        public readonly int MoneyTarget;
        public readonly int TurnsRemaining;
        public readonly bool IsTargetReached;
        public readonly bool IsBankrupt;
        public readonly string ErrorMessage;

        /// <summary>
        /// Private, so a result can be built only through Success or Fail, and IsSuccess always
        /// matches whether ErrorMessage is set.
        /// </summary>
        private SellHarvestResult(bool isSuccess, IReadOnlyList<FruitType> soldFruits, ComboResult comboResult,
            int momentumLevel, float momentumMultiplier, int payout, int currentMoney, int moneyTarget,
            int turnsRemaining, bool isTargetReached, bool isBankrupt, string errorMessage)
        {
            this.IsSuccess = isSuccess;
            this.SoldFruits = soldFruits;
            this.ComboResult = comboResult;
            this.MomentumLevel = momentumLevel;
            this.MomentumMultiplier = momentumMultiplier;
            this.Payout = payout;
            this.CurrentMoney = currentMoney;
            this.MoneyTarget = moneyTarget;
            this.TurnsRemaining = turnsRemaining;
            this.IsTargetReached = isTargetReached;
            this.IsBankrupt = isBankrupt;
            this.ErrorMessage = errorMessage;
        }

        public static SellHarvestResult Success(IReadOnlyList<FruitType> soldFruits, ComboResult comboResult,
            int momentumLevel, float momentumMultiplier, int payout, int currentMoney, int moneyTarget,
            int turnsRemaining, bool isTargetReached, bool isBankrupt)
        {
            // The null ErrorMessage here is what distinguishes a success from a failure.
            return new SellHarvestResult(true, soldFruits, comboResult, momentumLevel, momentumMultiplier, payout,
                currentMoney, moneyTarget, turnsRemaining, isTargetReached, isBankrupt, null);
        }

        public static SellHarvestResult Fail(string errorMessage)
        {
            // Every number is 0, both flags false and ComboResult its default, so a failure can't
            // be read as a real sale with zero payout.
            return new SellHarvestResult(false, null, default, 0, 0f, 0, 0, 0, 0, false, false, errorMessage);
        }
    }
}
