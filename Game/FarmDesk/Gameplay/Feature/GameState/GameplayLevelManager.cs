/*
 * Runs one level's gameplay by owning the per-level systems and sequencing calls between them.
 * StartLevel resets each system from the level data and deals the opening hand. Stacking,
 * composting and placing pots go to the matching system, and afterwards the harvest turn ends if
 * the hand is empty or no move remains. Harvested fruit fills the basket, which sells
 * automatically when full. Each sale updates momentum and money, raises an event, and is queued
 * for collection through TryDequeueSellHarvestResult.
 */
using System.Collections.Generic;
using FarmDesk.Gameplay.Feature.Card;
using FarmDesk.Gameplay.Feature.Deck;
using FarmDesk.Gameplay.Feature.Harvest;
using FarmDesk.Gameplay.Feature.Hand;
using FarmDesk.Gameplay.Feature.Plant;
using FarmDesk.Gameplay.Feature.Scoring;
using FarmDesk.Gameplay.Feature.Stacking;
using JalleVik.CoreSystems;

namespace FarmDesk.Gameplay.Feature.GameState
{
    /// <summary>
    /// Coordinates per-level gameplay systems: resources, deck zones, hand, board, harvest, and scoring.
    /// </summary>
    public class GameplayLevelManager
    {
        /// <summary>
        /// Holds sale results waiting to be collected, in the order the sales happened. This
        /// includes sales triggered while adding harvested fruit, whose return values no caller
        /// sees.
        /// </summary>
        private readonly Queue<SellHarvestResult> pendingSellHarvestResults = new Queue<SellHarvestResult>();

        public LevelRuntimeState LevelState { get; } = new LevelRuntimeState();
        public DeckManager DeckManager { get; } = new DeckManager();
        public HandManager HandManager { get; } = new HandManager();
        public CompostManager CompostManager { get; } = new CompostManager();
        public BoardManager BoardManager { get; } = new BoardManager();
        public HarvestBasket HarvestBasket { get; } = new HarvestBasket();
        public StackResolver StackResolver { get; } = new StackResolver();
        public ComboEvaluator ComboEvaluator { get; } = new ComboEvaluator();
        public MomentumState MomentumState { get; } = new MomentumState();
        public PayoutCalculator PayoutCalculator { get; } = new PayoutCalculator();

        public void StartLevel(FarmLevelData levelData, IEnumerable<CardInstance> runDeck)
        {
            // LevelState goes first because the hand size and basket capacity below are read from
            // it after it takes the level data. The hand is filled last, once the deck holds the
            // run deck.
            LevelState.StartLevel(levelData);
            DeckManager.StartLevel(runDeck);
            HandManager.StartLevel(LevelState.HandSize);
            CompostManager.StartLevel(3);
            BoardManager.StartLevel();
            HarvestBasket.StartLevel(LevelState.BasketCapacity);
            MomentumState.StartLevel();
            HandManager.RefillHand(DeckManager);
        }

        public bool TryEndHarvestTurn()
        {
            // When TryConsumeTurn fails, no cards are drawn and false is returned.
            if (!LevelState.TryConsumeTurn()) return false;

            HandManager.RefillHand(DeckManager);
            return true;
        }

        public bool TryEndDay()
        {
            if (LevelState.IsBankrupt) return false;

            // The whole hand is discarded and a new hand drawn before the turn is consumed, so the
            // draw happens even when TryConsumeTurn then returns false.
            DeckManager.DiscardRange(HandManager.RemoveAllCards());
            HandManager.RefillHand(DeckManager);
            return LevelState.TryConsumeTurn();
        }

        public CompostResult TryCompost(IReadOnlyList<CardInstance> selectedCards)
        {
            var result = CompostManager.TryCompost(selectedCards, LevelState, HandManager, DeckManager);
            // After a successful compost the turn ends if the hand is empty. If it did not end
            // that way, it still ends when no move is possible.
            if (result.IsSuccess && !AdvanceTurnIfHandEmpty())
            {
                AdvanceTurnIfNoAvailableAction();
            }

            return result;
        }

        public StackResult TryResolveStack(CardInstance source, CardInstance target)
        {
            var result = StackResolver.TryResolveStack(source, target, HandManager, BoardManager, DeckManager, HarvestBasket);
            if (result.IsSuccess)
            {
                // Fruit is added before the turn checks, so a non-empty basket counts as an
                // available action in HasAvailablePlayerAction.
                if (result.ResultType == StackResultType.HarvestedFruit)
                {
                    AddHarvestedFruitToBasket(result.FruitType, result.FruitCount);
                }

                if (!AdvanceTurnIfHandEmpty())
                {
                    AdvanceTurnIfNoAvailableAction();
                }
            }

            return result;
        }

        private void AddHarvestedFruitToBasket(FruitType fruitType, int fruitCount)
        {
            if (fruitType == FruitType.None || fruitCount <= 0) return;

            // Fruit goes in one at a time and the basket sells whenever it fills. Example:
            // capacity 5 holding 3 with 4 harvested. The 4th and 5th fruit fill it, it sells and
            // empties, and the last two go in, leaving 2.
            for (int i = 0; i < fruitCount; i++)
            {
                // If the basket refuses another fruit while holding some, it is sold first to make
                // room.
                if (!HarvestBasket.CanAddSingleFruit() && HarvestBasket.Count > 0)
                {
                    TrySellHarvest();
                }

                HarvestBasket.TryAddSingleFruit(fruitType);
                if (HarvestBasket.IsFull)
                {
                    TrySellHarvest();
                }
            }
        }

        public bool TryPlacePotOnBoard(CardInstance card)
        {
            // Only pot cards still in the hand can be placed.
            if (card == null || card.CardType != FarmCardType.Pot || card.Zone != CardZone.Hand)
            {
                return false;
            }

            var placed = HandManager.TryMoveCardToBoard(card, BoardManager.MutableBoardCards);
            if (placed)
            {
                AdvanceTurnIfHandEmpty();
            }

            return placed;
        }

        public CardInstance AddFixedPotToBoard(FarmCardData potCardData)
        {
            if (potCardData?.CardDTO.Value == null || potCardData.CardDTO.Value.CardType != FarmCardType.Pot)
            {
                return null;
            }

            // The pot is created directly in the board zone rather than drawn from the deck or
            // hand.
            var potCard = new CardInstance(potCardData, CardZone.Board);
            BoardManager.AddBoardCard(potCard);
            return potCard;
        }

        public SellHarvestResult TrySellHarvest()
        {
            if (HarvestBasket.Count <= 0)
            {
                return SellHarvestResult.Fail("Harvest basket is empty.");
            }

            // The fruit list is copied because the basket is cleared below, while the result still
            // reports the sold fruits.
            var soldFruits = new List<FruitType>(HarvestBasket.Fruits);
            var comboResult = ComboEvaluator.Evaluate(soldFruits);
            // Momentum is updated before the payout, so the multiplier applied already includes
            // this sale's combo.
            MomentumState.ResolveCombo(comboResult.ComboType);
            int awardedMoney = PayoutCalculator.CalculatePayout(comboResult, MomentumState.Multiplier);
            LevelState.AddMoney(awardedMoney);
            HarvestBasket.Clear();

            // The result captures money, target, turns left and the target and bankruptcy flags
            // after the payout is added.
            var result = SellHarvestResult.Success(
                soldFruits,
                comboResult,
                MomentumState.Level,
                MomentumState.Multiplier,
                awardedMoney,
                LevelState.CurrentMoney,
                LevelState.MoneyTarget,
                LevelState.TurnsRemaining,
                LevelState.IsTargetReached,
                LevelState.IsBankrupt);
            EventBus<OnHarvestSoldEvent>.Raise(new OnHarvestSoldEvent(result));
            // The result is queued as well as returned, so sales made inside
            // AddHarvestedFruitToBasket can be collected later. An empty basket returns a failure
            // that is neither raised nor queued.
            pendingSellHarvestResults.Enqueue(result);
            return result;
        }

        public bool TryDequeueSellHarvestResult(out SellHarvestResult result)
        {
            if (pendingSellHarvestResults.Count <= 0)
            {
                result = default;
                return false;
            }

            result = pendingSellHarvestResults.Dequeue();
            return true;
        }

        private void AdvanceTurnIfNoAvailableAction()
        {
            if (LevelState.IsBankrupt || HasAvailablePlayerAction()) return;

            TryEndHarvestTurn();
        }

        private bool AdvanceTurnIfHandEmpty()
        {
            // Returns true only when the turn was actually ended. It returns false when the hand
            // is not empty, and also when the hand is empty but the turn could not be consumed.
            if (LevelState.IsBankrupt || HandManager.HandCount > 0) return false;

            return TryEndHarvestTurn();
        }

        private bool HasAvailablePlayerAction()
        {
            // Fruit in the basket means a sale is still possible.
            if (HarvestBasket.Count > 0) return true;

            var hand = HandManager.Hand;
            if (hand == null || hand.Count == 0) return false;

            for (int handIndex = 0; handIndex < hand.Count; handIndex++)
            {
                var handCard = hand[handIndex];
                // Any pot in the hand counts, whatever the board holds.
                if (CanPlaceOnEmptyBoard(handCard))
                {
                    return true;
                }

                for (int boardIndex = 0; boardIndex < BoardManager.BoardCards.Count; boardIndex++)
                {
                    if (CanStackHandCardOnBoard(handCard, BoardManager.BoardCards[boardIndex]))
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        private static bool CanPlaceOnEmptyBoard(CardInstance handCard)
        {
            return handCard != null &&
                   handCard.Zone == CardZone.Hand &&
                   handCard.CardType == FarmCardType.Pot;
        }

        private bool CanStackHandCardOnBoard(CardInstance handCard, CardInstance boardCard)
        {
            if (handCard == null || boardCard == null ||
                handCard.Zone != CardZone.Hand ||
                boardCard.Zone != CardZone.Board)
            {
                return false;
            }

            if (boardCard.CardType != FarmCardType.Pot)
            {
                return false;
            }

            // Stacking is allowed only onto board pots whose content accepts the hand card.
            var potContent = BoardManager.GetOrCreatePotContent(boardCard);
            return potContent != null && potContent.CanAdd(handCard);
        }
    }
}
