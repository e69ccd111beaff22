/*
 * Drives a run through its levels: it starts the first level, reacts to each sold harvest, offers
 * reward cards between levels, and ends the run on a win or on bankruptcy. RunManager holds only
 * the flow State and the current reward offer. Money, deck, level index and stats live in the
 * RunState passed to every call, and level data comes from the level data controller. The expected
 * order is StartRun, then ResolveSoldHarvest for each sale, then ChooseRewardAndStartNextLevel
 * after a cleared level while State is ChoosingReward. Each path that changes progress builds a
 * RunProgressResult snapshot, returns it and also publishes it as OnRunProgressChangedEvent. Early
 * error exits only return their snapshot.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FarmDesk.Gameplay.Feature.Card;
using FarmDesk.Gameplay.Feature.GameState;
using FarmDesk.Gameplay.Feature.Harvest;
using JalleVik.CoreSystems.MasterDatabase;

namespace FarmDesk.Gameplay.Feature.Run
{
    /// <summary>
    /// Snapshot of run progress handed to callers and event listeners. As built by CreateResult,
    /// RewardChoices is a separate copy of the manager's list, so later changes to the offer don't
    /// alter a result already sent.
    /// </summary>
    public readonly struct RunProgressResult
    {
        public readonly RunFlowState State;
        public readonly int CurrentLevelIndex;
        public readonly int CurrentMoney;
        public readonly int TotalDaysUsed;
        public readonly int ComboCount;
        public readonly int FruitHarvestedCount;
        public readonly int BestLevel;
        public readonly int BestRevenue;
        public readonly bool HasNextLevel;
        public readonly IReadOnlyList<FarmCardData> RewardChoices;
        /// <summary>
        /// Short status text such as "Run started.", or the sale's own error message when a sale
        /// failed.
        /// </summary>
        public readonly string Message;

        public RunProgressResult(
            RunFlowState state,
            int currentLevelIndex,
            int currentMoney,
            int totalDaysUsed,
            int comboCount,
            int fruitHarvestedCount,
            int bestLevel,
            int bestRevenue,
            bool hasNextLevel,
            IReadOnlyList<FarmCardData> rewardChoices,
            string message)
        {
            State = state;
            CurrentLevelIndex = currentLevelIndex;
            CurrentMoney = currentMoney;
            TotalDaysUsed = totalDaysUsed;
            ComboCount = comboCount;
            FruitHarvestedCount = fruitHarvestedCount;
            BestLevel = bestLevel;
            BestRevenue = bestRevenue;
            HasNextLevel = hasNextLevel;
            RewardChoices = rewardChoices;
            Message = message;
        }
    }

    /// <summary>
    /// Payload published on the event bus whenever progress changes; it carries the same snapshot
    /// the call returned.
    /// </summary>
    public struct OnRunProgressChangedEvent : IEvent
    {
        public RunProgressResult Result;

        public OnRunProgressChangedEvent(RunProgressResult result)
        {
            Result = result;
        }
    }

    public class RunManager
    {
        /// <summary>
        /// Current reward offer. BuildRewardChoices fills it after a cleared level, and it is
        /// emptied when a level starts, the run is won or the run goes bankrupt.
        /// ChooseRewardAndStartNextLevel only accepts cards found in this list.
        /// </summary>
        private readonly List<FarmCardData> rewardChoices = new List<FarmCardData>();
        /// <summary>
        /// One generator shared by every reward shuffle of this manager.
        /// </summary>
        private readonly Random random = new Random();

        /// <summary>
        /// StartRun and a new level set PlayingLevel, a cleared level sets ChoosingReward (or
        /// RunWon when no level follows), and bankruptcy sets Bankrupt. Before StartRun it holds
        /// the enum's default value.
        /// </summary>
        public RunFlowState State { get; private set; }

        public IReadOnlyList<FarmCardData> RewardChoices => rewardChoices;

        public RunProgressResult StartRun(
            RunState runState,
            GameplayLevelManager gameplayLevelManager,
            FarmLevelDataController levelDataController,
            IEnumerable<FarmCardData> startingDeck)
        {
            // A missing dependency only returns an error snapshot: nothing is reset and no event
            // is raised. startingDeck itself is not checked and goes to ResetRun as given.
            if (runState == null || gameplayLevelManager == null || levelDataController == null)
                return CreateResult(runState, levelDataController, "Missing run dependency.");

            FarmLevelData firstLevel = levelDataController.GetFirstLevel();
            if (firstLevel == null)
                return CreateResult(runState, levelDataController, "Missing first level.");

            // The run state is reset before its CurrentDeck is handed to StartLevel. The chosen
            // level is set before the level starts, so CompleteCurrentLevel later finds this level
            // through ChosenLevel.
            runState.ResetRun(startingDeck);
            levelDataController.SetChosenLevel(firstLevel);
            gameplayLevelManager.StartLevel(firstLevel, runState.CurrentDeck);
            State = RunFlowState.PlayingLevel;
            // Drops any offer left from a previous run, so the first snapshot lists no reward
            // choices.
            rewardChoices.Clear();

            RunProgressResult result = CreateResult(runState, levelDataController, "Run started.");
            RaiseProgress(result);
            return result;
        }

        /// <summary>
        /// A failed sale only reports its error. Otherwise payout and combo stats are committed,
        /// then the run branches to level completion, bankruptcy or continued play. runState may be
        /// null; then nothing is committed and the snapshot falls back to zeros.
        /// </summary>
        public RunProgressResult ResolveSoldHarvest(
            SellHarvestResult sellHarvestResult,
            RunState runState,
            GameplayLevelManager gameplayLevelManager,
            FarmLevelDataController levelDataController,
            FarmCardDataController cardDataController,
            UserMasterDataController masterDataController = null)
        {
            if (!sellHarvestResult.IsSuccess)
                return CreateResult(runState, levelDataController, sellHarvestResult.ErrorMessage);

            // Revenue and combo stats are committed before branching, so the best-stat save and
            // the completion or bankruptcy snapshot already include this sale.
            runState?.CommitRevenue(sellHarvestResult.Payout);
            runState?.CommitSoldComboStats(sellHarvestResult.ComboResult.ComboType);

            // Target is checked before bankruptcy, so a sale flagged as both completes the level
            // instead of ending the run.
            if (sellHarvestResult.IsTargetReached)
                return CompleteCurrentLevel(runState, gameplayLevelManager, levelDataController, cardDataController, masterDataController);

            if (sellHarvestResult.IsBankrupt)
                return BankruptRun(runState, gameplayLevelManager, levelDataController, masterDataController);

            // Ordinary sale: play continues in the same level and the updated money is published.
            State = RunFlowState.PlayingLevel;
            RunProgressResult result = CreateResult(runState, levelDataController, "Harvest sold.");
            RaiseProgress(result);
            return result;
        }

        /// <summary>
        /// Called in any phase other than ChoosingReward, it returns an error snapshot and changes
        /// nothing. Otherwise it applies the pick and starts the next level, or ends the run as won
        /// when no level follows.
        /// </summary>
        public RunProgressResult ChooseRewardAndStartNextLevel(
            FarmCardData rewardCard,
            RunState runState,
            GameplayLevelManager gameplayLevelManager,
            FarmLevelDataController levelDataController,
            UserMasterDataController masterDataController = null)
        {
            if (State != RunFlowState.ChoosingReward)
                return CreateResult(runState, levelDataController, "Run is not waiting for a reward choice.");

            // A null card, or one not in the current offer, is ignored rather than rejected, so
            // passing null skips the reward and still advances.
            if (rewardCard != null && rewardChoices.Contains(rewardCard))
                runState.AddRewardCard(rewardCard);

            // Lookup happens before AdvanceLevel, so CurrentLevelIndex + 1 is the level about to
            // be played; after clearing index 0 it asks for index 1.
            FarmLevelData nextLevel = levelDataController.GetLevelAtIndex(runState.CurrentLevelIndex + 1);
            if (nextLevel == null)
                return CompleteRun(runState, levelDataController, masterDataController);

            // The index advances before StartLevel and before the snapshot, so the published
            // CurrentLevelIndex is the level now being played. The old offer is cleared for the
            // same reason.
            runState.AdvanceLevel();
            rewardChoices.Clear();
            levelDataController.SetChosenLevel(nextLevel);
            gameplayLevelManager.StartLevel(nextLevel, runState.CurrentDeck);
            State = RunFlowState.PlayingLevel;

            RunProgressResult result = CreateResult(runState, levelDataController, "Next level started.");
            RaiseProgress(result);
            return result;
        }

        /// <summary>
        /// Handles a sale that reached the level target. It records the days spent, saves best
        /// stats, then either ends the run when the chosen level has no successor, or builds a
        /// reward offer and waits in ChoosingReward.
        /// </summary>
        private RunProgressResult CompleteCurrentLevel(
            RunState runState,
            GameplayLevelManager gameplayLevelManager,
            FarmLevelDataController levelDataController,
            FarmCardDataController cardDataController,
            UserMasterDataController masterDataController)
        {
            FarmLevelData currentLevel = levelDataController.ChosenLevel;
            FarmLevelData nextLevel = levelDataController.GetNextLevel(currentLevel);

            // Days come from the level manager's current day, or 0 when no level manager is given.
            runState?.RecordLevelDays(
                runState.CurrentLevelIndex,
                gameplayLevelManager?.LevelState.CurrentDay ?? 0);

            // Save best run stats before reward/next-level flow.
            SaveBestStats(runState, masterDataController);

            if (nextLevel == null)
                return CompleteRun(runState, levelDataController, masterDataController);

            // With no run state, the offer is built as for level index 0, which uses the early
            // weight table.
            BuildRewardChoices(cardDataController, runState != null ? runState.CurrentLevelIndex : 0);
            State = RunFlowState.ChoosingReward;

            RunProgressResult result = CreateResult(runState, levelDataController, "Level completed. Choose a reward.");
            RaiseProgress(result);
            return result;
        }

        /// <summary>
        /// Ends a won run. It is reached when the cleared level has no successor or when no level
        /// follows a reward pick. The run state is ended before best stats are saved, and the offer
        /// is cleared so the final snapshot lists no choices.
        /// </summary>
        private RunProgressResult CompleteRun(
            RunState runState,
            FarmLevelDataController levelDataController,
            UserMasterDataController masterDataController)
        {
            runState?.EndRun();
            SaveBestStats(runState, masterDataController);

            rewardChoices.Clear();
            State = RunFlowState.RunWon;

            RunProgressResult result = CreateResult(runState, levelDataController, "Run completed.");
            RaiseProgress(result);
            return result;
        }

        /// <summary>
        /// Ends a lost run: days are recorded, the run is ended, best stats are saved and the offer
        /// is cleared, then State becomes Bankrupt. Unlike a cleared level, no reward offer is
        /// built.
        /// </summary>
        private RunProgressResult BankruptRun(
            RunState runState,
            GameplayLevelManager gameplayLevelManager,
            FarmLevelDataController levelDataController,
            UserMasterDataController masterDataController)
        {
            // Record days/level on bankruptcy as well as on level completion.
            runState?.RecordLevelDays(
                runState.CurrentLevelIndex,
                gameplayLevelManager?.LevelState.CurrentDay ?? 0);

            runState?.EndRun();
            SaveBestStats(runState, masterDataController);

            rewardChoices.Clear();
            State = RunFlowState.Bankrupt;

            RunProgressResult result = CreateResult(runState, levelDataController, "Bankrupt.");
            RaiseProgress(result);
            return result;
        }

        /// <summary>
        /// Fills the offer with at most three distinct cards. With no card data controller the
        /// offer stays empty, and fewer than three distinct usable cards give a shorter offer.
        /// </summary>
        private void BuildRewardChoices(FarmCardDataController cardDataController, int currentLevelIndex)
        {
            rewardChoices.Clear();
            if (cardDataController == null)
                return;

            // Higher-weight cards get more copies in the random pool; after shuffling,
            // the first copy of each distinct card is kept.
            List<FarmCardData> shuffled = BuildWeightedRewardPool(cardDataController.GetAllCards(), currentLevelIndex)
                .Where(card => card?.CardDTO.Value != null)
                .OrderBy(_ => random.Next())
                .GroupBy(card => card.CardDTO.Value.Id)
                .Select(group => group.First())
                .Take(3)
                .ToList();

            // Example: at index 0 the pool holds tomato five times and pot twice, so a tomato copy
            // is more likely to land early after the shuffle and survive the per-Id grouping.
            // Cards whose CardDTO value is null are dropped before shuffling and can never be
            // offered.
            rewardChoices.AddRange(shuffled);
        }

        // Pool entries per card = its reward weight. From the third level on, weight
        // shifts toward strawberry and watermelon seeds and away from tomato.
        private static List<FarmCardData> BuildWeightedRewardPool(
            IEnumerable<FarmCardData> cards,
            int currentLevelIndex)
        {
            List<FarmCardData> pool = new List<FarmCardData>();
            // A null card list gives an empty pool, and so an empty offer.
            if (cards == null)
                return pool;

            // Index 1 still uses the early weights; index 2 and above use the late ones.
            bool isLateGameReward = currentLevelIndex >= 2;

            foreach (FarmCardData card in cards)
            {
                // Each card is added weight times; with early weights tomato takes five slots and
                // strawberry one.
                int weight = GetRewardWeight(card, isLateGameReward);
                for (int i = 0; i < weight; i++)
                    pool.Add(card);
            }

            return pool;
        }

        /// <summary>
        /// Maps a card Id to its pool weight. A null card or null DTO value gives a null id, which
        /// falls to the default of 1. Water, soil and pot keep the same weight in both phases.
        /// </summary>
        private static int GetRewardWeight(FarmCardData card, bool isLateGameReward)
        {
            string id = card?.CardDTO.Value?.Id;

            switch (id)
            {
                case "card_strawberrySeed":
                    return isLateGameReward ? 6 : 1;
                case "card_watermelonSeed":
                    return isLateGameReward ? 5 : 1;
                case "card_tomatoSeed":
                    return isLateGameReward ? 2 : 5;
                case "card_blueberrySeed":
                    return isLateGameReward ? 3 : 4;
                case "card_leemonSeed":
                    return isLateGameReward ? 3 : 3;
                case "card_fertilizer":
                    return isLateGameReward ? 3 : 2;
                case "card_water":
                    return 3;
                case "card_soil":
                    return 3;
                case "card_pot":
                    return 2;
                default:
                    // Unknown/new reward cards still appear, just with baseline weight.
                    return 1;
            }
        }

        /// <summary>
        /// Persists the run state's best level and revenue. The save is skipped when either
        /// argument is null, so callers that omit the optional master data controller save nothing.
        /// </summary>
        private static void SaveBestStats(RunState runState, UserMasterDataController masterDataController)
        {
            if (runState == null || masterDataController == null)
                return;

            masterDataController.SaveBestRunStats(runState.BestLevel, runState.BestRevenue);
        }

        /// <summary>
        /// Uses 0 for every stat when runState is null. HasNextLevel asks the level controller for
        /// CurrentLevelIndex + 1 (index 1 when runState is null) and is false without a controller.
        /// The offer is copied so that later Clear or AddRange calls leave the snapshot unchanged.
        /// </summary>
        private RunProgressResult CreateResult(RunState runState, FarmLevelDataController levelDataController, string message)
        {
            bool hasNextLevel = levelDataController?.GetLevelAtIndex((runState?.CurrentLevelIndex ?? 0) + 1) != null;

            return new RunProgressResult(
                State,
                runState?.CurrentLevelIndex ?? 0,
                runState?.CurrentMoney ?? 0,
                runState?.TotalDaysUsed ?? 0,
                runState?.ComboCount ?? 0,
                runState?.FruitHarvestedCount ?? 0,
                runState?.BestLevel ?? 0,
                runState?.BestRevenue ?? 0,
                hasNextLevel,
                new List<FarmCardData>(rewardChoices),
                message);
        }

        /// <summary>
        /// Publishes the snapshot on the event bus, wrapped in OnRunProgressChangedEvent.
        /// </summary>
        private static void RaiseProgress(RunProgressResult result)
        {
            EventBus<OnRunProgressChangedEvent>.Raise(new OnRunProgressChangedEvent(result));
        }
    }
}
