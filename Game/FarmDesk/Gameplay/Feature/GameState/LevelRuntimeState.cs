/*
 * Tracks one level's money, day count, compost uses, hand size and basket capacity, and reads the
 * limits from the level DTO with fallbacks when it is missing. StartLevel resets the counters and
 * announces the score and turn state on the event bus. AddMoney and TryConsumeTurn announce their
 * own changes, while using compost raises no event.
 */
using System;
using FarmDesk.Gameplay.Feature.Harvest;

namespace FarmDesk.Gameplay.Feature.GameState
{
    [Serializable]
    public class LevelRuntimeState
    {
        public FarmLevelData LevelData;

        public int CurrentMoney;
        public int CurrentDay;
        public int MaxDay;
        public int CompostRemaining;
        public int HandSize;
        public int BasketCapacity;

        public FarmLevelDTO DTO => LevelData?.LevelDTO.Value;
        public int MoneyTarget => DTO?.MoneyTarget ?? 0;
        public int TurnsRemaining => Math.Max(0, MaxDay - CurrentDay);
        /// <summary>
        /// A target of 0, as when no DTO is set, never counts as reached.
        /// </summary>
        public bool IsTargetReached => MoneyTarget > 0 && CurrentMoney >= MoneyTarget;
        /// <summary>
        /// With MaxDay 4, turns move CurrentDay from 0 up to 5; at 5, without the target reached,
        /// the level is bankrupt and TryConsumeTurn refuses further turns.
        /// </summary>
        public bool IsBankrupt => CurrentDay > MaxDay && !IsTargetReached;

        public void StartLevel(FarmLevelData levelData)
        {
            LevelData = levelData;
            FarmLevelDTO dto = levelData != null ? levelData.LevelDTO.Value : null;

            CurrentMoney = 0;
            CurrentDay = 0;
            // Without a DTO the fallbacks are 4 days, 2 composts, a hand of 5 and the basket
            // default. Days, hand and basket are floored at 1 and compost at 0, so a DTO value of
            // 0 days still gives MaxDay 1.
            MaxDay = Math.Max(1, dto != null ? dto.HarvestTurnCount : 4);
            CompostRemaining = Math.Max(0, dto != null ? dto.CompostActionCount : 2);
            HandSize = Math.Max(1, dto != null ? dto.HandSize : 5);
            BasketCapacity = Math.Max(1, dto != null ? dto.BasketCapacity : HarvestBasket.DefaultCapacity);

            RaiseStateEvents();
        }

        public void AddMoney(int amount)
        {
            // Negative amounts add nothing, so money never goes down here.
            CurrentMoney += Math.Max(0, amount);
            RaiseScoreUpdatedEvent();
        }

        public bool TryConsumeTurn()
        {
            if (IsBankrupt)
            {
                return false;
            }

            CurrentDay++;
            RaiseTurnbaseUpdatedEvent();
            return true;
        }

        public bool TryConsumeCompost()
        {
            if (CompostRemaining <= 0)
            {
                return false;
            }

            CompostRemaining--;
            return true;
        }

        private void RaiseStateEvents()
        {
            RaiseScoreUpdatedEvent();
            RaiseTurnbaseUpdatedEvent();
        }

        private void RaiseScoreUpdatedEvent()
        {
            EventBus<OnLevelScoreUpdatedEvent>.Raise(new OnLevelScoreUpdatedEvent(CurrentMoney, MoneyTarget));
        }

        private void RaiseTurnbaseUpdatedEvent()
        {
            EventBus<OnTurnbaseUpdatedEvent>.Raise(new OnTurnbaseUpdatedEvent(CurrentDay, MaxDay, 0, 0));
        }
    }
}
