/*
 * Gives callers one entry point to a run. It forwards player actions to the level manager and run
 * manager, and exposes read-only views of hand, board, deck piles, basket, momentum and rewards.
 * Services are looked up through LocatorService on each property access rather than stored. After
 * stacking or selling, sale results from the level manager go to the run manager, whose returned
 * progress becomes LastRunProgressResult. Starting a run or choosing a reward also places a fixed
 * pot on the board when a level is being played.
 */
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using FarmDesk.Gameplay.Feature.Card;
using FarmDesk.Gameplay.Feature.Harvest;
using FarmDesk.Gameplay.Feature.Hand;
using FarmDesk.Gameplay.Feature.Plant;
using FarmDesk.Gameplay.Feature.Run;
using FarmDesk.Gameplay.Feature.Stacking;
using JalleVik.CoreSystems;
using JalleVik.CoreSystems.MasterDatabase;

namespace FarmDesk.Gameplay.Feature.GameState
{
    public struct OnTurnbaseUpdatedEvent : IEvent
    {
        public int CurrentTurn;
        public int MaxTurnCount;
        public int RemainingMoveCount;
        public int MoveCountPerTurn;

        public OnTurnbaseUpdatedEvent(int currentTurn, int maxTurnCount, int remainingMoveCount, int moveCountPerTurn)
        {
            CurrentTurn = currentTurn;
            MaxTurnCount = maxTurnCount;
            RemainingMoveCount = remainingMoveCount;
            MoveCountPerTurn = moveCountPerTurn;
        }
    }

    public struct OnLevelScoreUpdatedEvent : IEvent
    {
        public int CurrentScore;
        public int TargetScore;

        public OnLevelScoreUpdatedEvent(int currentScore, int targetScore)
        {
            CurrentScore = currentScore;
            TargetScore = targetScore;
        }
    }

    public class GameplaySession
    {
        private const string FixedStartingPotCardId = "card_pot";
        /// <summary>
        /// Thirty-six entries; each repeated id adds another entry to the starting deck, so there
        /// are eight water cards.
        /// </summary>
        private static readonly string[] DefaultStartingDeckIds =
        {
            "card_pot", "card_pot", "card_pot", "card_pot",
            "card_soil", "card_soil", "card_soil", "card_soil", "card_soil", "card_soil", "card_soil",
            "card_tomatoSeed", "card_tomatoSeed", "card_tomatoSeed", "card_tomatoSeed", "card_tomatoSeed", "card_tomatoSeed",
            "card_blueberrySeed", "card_blueberrySeed", "card_blueberrySeed", "card_blueberrySeed",
            "card_leemonSeed", "card_leemonSeed", "card_leemonSeed",
            "card_strawberrySeed",
            "card_water", "card_water", "card_water", "card_water", "card_water", "card_water", "card_water", "card_water",
            "card_fertilizer", "card_fertilizer", "card_fertilizer"
        };

        /// <summary>
        /// Each of these resolves the service again on every access, so the session keeps no
        /// references of its own.
        /// </summary>
        private FarmCardDataController CardDataController => LocatorService.GetInstance<FarmCardDataController>();
        private FarmLevelDataController LevelDataController => LocatorService.GetInstance<FarmLevelDataController>();
        private GameplayLevelManager LevelManager => LocatorService.GetInstance<GameplayLevelManager>();
        private RunManager RunManager => LocatorService.GetInstance<RunManager>();
        private RunState RunState => LocatorService.GetInstance<RunState>();
        private UserMasterDataController MasterDataController => LocatorService.GetInstance<UserMasterDataController>();

        public RunFlowState RunStateType => RunManager.State;
        public LevelRuntimeState LevelState => LevelManager.LevelState;
        public RunProgressResult LastRunProgressResult { get; private set; }
        public IReadOnlyList<CardInstance> HandCards => LevelManager.HandManager.Hand;
        public IReadOnlyList<CardInstance> BoardCards => LevelManager.BoardManager.BoardCards;
        public IReadOnlyList<CardInstance> CurrentDeck => RunState.CurrentDeck;
        public IReadOnlyList<CardInstance> DrawPileCards => LevelManager.DeckManager.DrawPile;
        public IReadOnlyList<FruitType> BasketFruits => LevelManager.HarvestBasket.Fruits;
        public IReadOnlyList<FarmCardData> RewardChoices => RunManager.RewardChoices;
        public int MomentumLevel => LevelManager.MomentumState.Level;
        public float MomentumMultiplier => LevelManager.MomentumState.Multiplier;
        public int DrawPileCount => LevelManager.DeckManager.DrawPileCount;
        public int DiscardPileCount => LevelManager.DeckManager.DiscardPileCount;

        public RunProgressResult StartRun()
        {
            // Ids missing from the card data are skipped with a warning, so the deck can end up
            // smaller than this list.
            return StartRun(BuildStartingDeck(DefaultStartingDeckIds));
        }

        public RunProgressResult StartRun(IEnumerable<FarmCardData> startingDeck)
        {
            var result = RunManager.StartRun(RunState, LevelManager, LevelDataController, startingDeck);
            LastRunProgressResult = result;
            // The pot is added only if the run actually entered a playing level.
            EnsureFixedStartingPot(result);
            return result;
        }

        public StackResult TryStackCards(CardInstance source, CardInstance target)
        {
            var result = LevelManager.TryResolveStack(source, target);
            if (result.IsSuccess && result.ResultType == StackResultType.HarvestedFruit)
            {
                // Harvested fruit is committed to the run state before queued sales are resolved.
                RunState?.CommitHarvestedFruit(result.FruitCount);
            }
            // Runs even when stacking failed, draining every queued sale, including sales made
            // when the basket filled during this stack.
            ResolvePendingSellHarvests();
            return result;
        }

        public bool TryPlacePotOnBoard(CardInstance card)
        {
            return LevelManager.TryPlacePotOnBoard(card);
        }

        public bool TryEndDay()
        {
            return LevelManager.TryEndDay();
        }

        public IReadOnlyList<CardInstance> GetPotIngredients(CardInstance potCard)
        {
            return LevelManager.BoardManager.GetPotIngredients(potCard);
        }

        public CompostResult TryCompost(IReadOnlyList<CardInstance> selectedCards)
        {
            return LevelManager.TryCompost(selectedCards);
        }

        public SellHarvestResult TrySellHarvest()
        {
            var result = LevelManager.TrySellHarvest();
            ResolveSoldHarvest(result);
            // The manager queued this same result. Dequeuing removes the oldest queue entry, so a
            // later ResolvePendingSellHarvests does not resolve it again.
            LevelManager.TryDequeueSellHarvestResult(out _);
            return result;
        }

        private void ResolvePendingSellHarvests()
        {
            while (LevelManager.TryDequeueSellHarvestResult(out var result))
            {
                ResolveSoldHarvest(result);
            }
        }

        private void ResolveSoldHarvest(SellHarvestResult sellResult)
        {
            // Each resolution replaces LastRunProgressResult, so after several sales only the last
            // one's progress is kept.
            LastRunProgressResult = RunManager.ResolveSoldHarvest(
                sellResult,
                RunState,
                LevelManager,
                LevelDataController,
                CardDataController,
                MasterDataController);
        }

        public RunProgressResult ChooseReward(FarmCardData rewardCard)
        {
            // Picks the reward and starts the next level in one call. The fixed pot follows only
            // if the run is then in PlayingLevel.
            var result = RunManager.ChooseRewardAndStartNextLevel(rewardCard, RunState, LevelManager, LevelDataController, MasterDataController);
            LastRunProgressResult = result;
            EnsureFixedStartingPot(result);
            return result;
        }

        public FarmCardData GetCardData(string cardId)
        {
            return CardDataController.GetCardById(cardId);
        }

        public CardInstance FindHandCard(string cardId)
        {
            // Matches by card id, so with duplicates such as several pots, the first in hand order
            // is returned; null when none match.
            return HandCards.FirstOrDefault(card => card.CardId == cardId);
        }

        public CardInstance FindBoardCard(string cardId)
        {
            // Uses the same first-match rule as FindHandCard, over board cards.
            return BoardCards.FirstOrDefault(card => card.CardId == cardId);
        }

        private void EnsureFixedStartingPot(RunProgressResult result)
        {
            if (result.State != RunFlowState.PlayingLevel) return;

            var potCardData = CardDataController.GetCardById(FixedStartingPotCardId);
            // The level manager returns null when the card data is missing or is not a pot, which
            // triggers the warning.
            var potCard = LevelManager.AddFixedPotToBoard(potCardData);
            if (potCard == null)
            {
                Debug.LogWarning($"[GameplaySession] Missing fixed starting pot card id: {FixedStartingPotCardId}");
            }
        }

        public List<FarmCardData> BuildStartingDeck(IEnumerable<string> cardIds)
        {
            var result = new List<FarmCardData>();
            // A null id list gives an empty deck instead of an error.
            if (cardIds == null) return result;

            foreach (var cardId in cardIds)
            {
                var cardData = CardDataController.GetCardById(cardId);
                if (cardData == null)
                {
                    Debug.LogWarning($"[GameplaySession] Missing starting deck card id: {cardId}");
                    continue;
                }

                result.Add(cardData);
            }

            return result;
        }
    }
}
