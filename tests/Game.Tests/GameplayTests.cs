/*
 * Drives a GameplaySession through whole turns as a player would. Each test starts a run from a
 * chosen starting deck, moves cards between hand, board and pot, and checks the resulting basket,
 * money, day, deck and saved best stats. xUnit builds a new test-class instance for each test, so
 * the constructor boots again and takes the session from LocatorService before every test. The
 * Harvest helper plays one full stack onto the fixed pot. By the expected results, a seed with
 * soil and water gives one fruit and each fertilizer adds one more.
 */
using System.Collections.Generic;
using System.Linq;
using FarmDesk.Gameplay.Feature.Card;
using FarmDesk.Gameplay.Feature.GameState;
using FarmDesk.Gameplay.Feature.Harvest;
using FarmDesk.Gameplay.Feature.Run;
using FarmDesk.Gameplay.Feature.Scoring;
using FarmDesk.Gameplay.Feature.Stacking;
using JalleVik.Core.UISystem;
using JalleVik.CoreSystems.MasterDatabase;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Jobs G3..G13 through the GameplaySession that InitGameplayRuntime registers, on the shipped
    /// cards and levels (targets 40, 80, 130; 4 days, 2 composts, hand and basket 5). The draw pile
    /// is shuffled, so most runs use a deck of at most 5 cards: the whole deck is then in hand.
    /// </summary>
    public class GameplayTests : TestWorld
    {
        private readonly GameplaySession session;

        public GameplayTests()
        {
            InitTests.Boot();
            this.session = LocatorService.GetInstance<GameplaySession>();
        }

        /// <summary>
        /// Board slot 0 holds the pot the board starts with; pots placed from the hand are added
        /// after it.
        /// </summary>
        private CardInstance FixedPot => this.session.BoardCards[0];

        /// <summary>
        /// Ids may repeat, and each id gives one card in the starting deck, so four card_soil ids
        /// give four soil cards.
        /// </summary>
        private void StartRun(params string[] cardIds)
        {
            this.session.StartRun(this.session.BuildStartingDeck(cardIds));
        }

        /// <summary>
        /// What a player does to harvest: pots from the hand go on the board, then the hand's soil,
        /// water and fertilizer, and last one seed of the given card, are dragged onto the fixed pot.
        /// </summary>
        private StackResult Harvest(string seedId = "card_tomatoSeed")
        {
            // ToList takes a snapshot first, because each successful placement takes a pot out of
            // the hand being looped over.
            foreach (var pot in this.session.HandCards.Where(c => c.CardType == FarmCardType.Pot).ToList())
            {
                this.session.TryPlacePotOnBoard(pot);
            }
            // Soil goes on first, along with every card type ordered after Seed in FarmCardType,
            // which the tests use for water and fertilizer. The chosen seed is appended last, so
            // the returned result is the one for the completing card. Other seeds and pots are
            // left out.
            var cards = this.session.HandCards
                .Where(c => c.CardType == FarmCardType.Soil || c.CardType > FarmCardType.Seed)
                .Append(this.session.FindHandCard(seedId))
                .ToList();
            // Only the last stack's result is kept; the earlier ones just add ingredients.
            StackResult result = default;
            foreach (var card in cards)
            {
                result = this.session.TryStackCards(card, this.FixedPot);
            }
            return result;
        }

        // G4, G5
        [Fact]
        public void PotFromHand_GoesOnBoard_IngredientStacks_SecondSeedAndNonIngredientRefused()
        {
            this.StartRun("card_pot", "card_soil", "card_tomatoSeed", "card_blueberrySeed", "card_water");
            var pot = this.session.FindHandCard("card_pot");

            // A pot cannot be stacked onto the fixed pot, and a soil card cannot go on the board.
            // A pot can go on the board, and the hand shrinks from 5 to 4.
            Assert.Equal("Invalid stack recipe.", this.session.TryStackCards(pot, this.FixedPot).ErrorMessage);
            Assert.False(this.session.TryPlacePotOnBoard(this.session.FindHandCard("card_soil")));
            Assert.True(this.session.TryPlacePotOnBoard(pot));
            Assert.Equal(new[] { this.FixedPot, pot }, this.session.BoardCards);
            Assert.Equal(CardZone.Board, pot.Zone);
            Assert.Equal(4, this.session.HandCards.Count);

            var seed = this.session.FindHandCard("card_tomatoSeed");
            var added = this.session.TryStackCards(seed, this.FixedPot);
            Assert.Equal(StackResultType.AddedIngredient, added.ResultType);
            Assert.Equal(new[] { seed }, this.session.GetPotIngredients(this.FixedPot));
            Assert.DoesNotContain(seed, this.session.HandCards);

            // A pot takes only one seed. The blueberry seed is refused with its message and stays
            // in hand, and the tomato seed remains the only ingredient.
            var secondSeed = this.session.FindHandCard("card_blueberrySeed");
            var refused = this.session.TryStackCards(secondSeed, this.FixedPot);
            Assert.False(refused.IsSuccess);
            Assert.Equal("Pot cannot accept this ingredient.", refused.ErrorMessage);
            Assert.Contains(secondSeed, this.session.HandCards);
            Assert.Equal(new[] { seed }, this.session.GetPotIngredients(this.FixedPot));
        }

        // G5: pot plus six ingredients is the most a stack holds.
        [Fact]
        public void Pot_TakesSixIngredients_SeventhRefusedAsFull()
        {
            // Seven ingredient cards against a hand of five: the sixth and seventh reach the hand
            // from the draw pile while the loop runs.
            this.StartRun("card_soil", "card_soil", "card_soil", "card_soil", "card_fertilizer", "card_fertilizer", "card_fertilizer");
            for (int i = 0; i < 6; i++)
            {
                Assert.True(this.session.TryStackCards(this.session.HandCards[0], this.FixedPot).IsSuccess);
            }

            // Six ingredients are in. The seventh is refused with the full message, and the count
            // stays 6.
            var refused = this.session.TryStackCards(this.session.HandCards[0], this.FixedPot);

            Assert.Equal("Pot stack is full.", refused.ErrorMessage);
            Assert.Equal(6, this.session.GetPotIngredients(this.FixedPot).Count);
        }

        // G6
        [Fact]
        public void Harvest_PutsFruitInBasket_AndItsCardsBackInTheDrawPile()
        {
            // Seed, soil, water and one fertilizer give two tomatoes. The four cards go to the
            // draw pile and leave the pot empty, only the blueberry seed stays in hand, and no day
            // passes.
            this.StartRun("card_tomatoSeed", "card_soil", "card_water", "card_fertilizer", "card_blueberrySeed");

            var result = this.Harvest();

            Assert.Equal(StackResultType.HarvestedFruit, result.ResultType);
            Assert.Equal(new[] { FruitType.Tomato, FruitType.Tomato }, this.session.BasketFruits);
            Assert.Equal(4, result.ConsumedCards.Count);
            Assert.Equal(result.ConsumedCards.OrderBy(c => c.InstanceId), this.session.DrawPileCards.OrderBy(c => c.InstanceId));
            Assert.All(this.session.DrawPileCards, c => Assert.Equal(CardZone.DrawPile, c.Zone));
            Assert.Empty(this.session.GetPotIngredients(this.FixedPot));
            Assert.Equal(new[] { "card_blueberrySeed" }, this.session.HandCards.Select(c => c.CardId));
            Assert.Equal(2, LocatorService.GetInstance<RunState>().FruitHarvestedCount);
            Assert.Equal(0, this.session.LevelState.CurrentDay);
        }

        // G6: two harvests of three fill the basket of five, which sells as one Orchard; the sixth
        // fruit stays.
        [Fact]
        public void FullBasket_SellsItself_AndKeepsTheFruitLeftOver()
        {
            // Two fertilizers make each harvest give three tomatoes, so the second harvest brings
            // the basket to 6, one past its size of 5.
            this.StartRun("card_tomatoSeed", "card_soil", "card_water", "card_fertilizer", "card_fertilizer");
            var sold = new List<SellHarvestResult>();
            var binding = new EventBinding<OnHarvestSoldEvent>(e => sold.Add(e.Result));
            EventBus<OnHarvestSoldEvent>.Register(binding);

            this.Harvest();
            Assert.Equal(3, this.session.BasketFruits.Count);
            this.Harvest();
            EventBus<OnHarvestSoldEvent>.Deregister(binding);

            Assert.Equal(new[] { FruitType.Tomato }, this.session.BasketFruits);
            // The handler saw exactly one sale, the automatic one when the basket filled.
            var sale = Assert.Single(sold);
            Assert.Equal(ComboType.Orchard, sale.ComboResult.ComboType);
            Assert.Equal(5, sale.SoldFruits.Count);
            // (5 x 3 + 12) x 4 x 1.2 = 129.6
            Assert.Equal(129, sale.Payout);
            // The 129.6 was cut to 129, not rounded to 130, and that whole payout became the
            // level's money.
            Assert.Equal(129, this.session.LevelState.CurrentMoney);
        }

        // G7
        [Fact]
        public void Sale_PaysComboTimesMomentum_IntoMoney_LooseHarvestResetsMomentum_EmptyBasketRefused()
        {
            // One fertilizer gives two tomatoes, sold here as a Pair. This first sale puts
            // momentum at level 1, with a multiplier of 1.2.
            this.StartRun("card_tomatoSeed", "card_soil", "card_water", "card_fertilizer", "card_blueberrySeed");
            this.Harvest();

            var pair = this.session.TrySellHarvest();

            Assert.Equal(ComboType.Pair, pair.ComboResult.ComboType);
            Assert.Equal(1, pair.MomentumLevel);
            Assert.Equal(1.2f, pair.MomentumMultiplier, 3);
            // (3 + 3 + 2) x 1.5 x 1.2 = 14.4
            Assert.Equal(14, pair.Payout);
            // The payout is credited both to the level's money and to the run result.
            Assert.Equal(14, this.session.LevelState.CurrentMoney);
            Assert.Equal(14, this.session.LastRunProgressResult.CurrentMoney);
            Assert.Empty(this.session.BasketFruits);

            // Selling an empty basket fails and leaves money at 14.
            Assert.False(this.session.TrySellHarvest().IsSuccess);
            Assert.Equal(14, this.session.LevelState.CurrentMoney);

            // One blueberry: seed, then (after the emptied hand is refilled) soil and water.
            this.session.TryStackCards(this.session.FindHandCard("card_blueberrySeed"), this.FixedPot);
            this.session.TryStackCards(this.session.FindHandCard("card_soil"), this.FixedPot);
            this.session.TryStackCards(this.session.FindHandCard("card_water"), this.FixedPot);
            var loose = this.session.TrySellHarvest();

            // The single blueberry sells as a LooseHarvest. It pays 4, bringing money from 14 to
            // 18, and resets momentum to 0.
            Assert.Equal(ComboType.LooseHarvest, loose.ComboResult.ComboType);
            Assert.Equal(0, this.session.MomentumLevel);
            Assert.Equal(4, loose.Payout);
            Assert.Equal(18, this.session.LevelState.CurrentMoney);
        }

        // G8
        [Fact]
        public void EndDay_RedrawsHand_AdvancesDay_UntilBankrupt_ThenASaleEndsTheRun()
        {
            // Without fertilizer the harvest gives one tomato and uses three cards, leaving the
            // two blueberry seeds in hand.
            this.StartRun("card_tomatoSeed", "card_soil", "card_water", "card_blueberrySeed", "card_blueberrySeed");
            this.Harvest();
            Assert.Equal(2, this.session.HandCards.Count);

            // Each end of day refills the hand to 5, which with a five-card deck empties the draw
            // pile. The fifth end, past the level's 4 days, still succeeds but makes the level
            // bankrupt.
            for (int day = 1; day <= 5; day++)
            {
                Assert.True(this.session.TryEndDay());
                Assert.Equal(day, this.session.LevelState.CurrentDay);
                Assert.Equal(5, this.session.HandCards.Count);
                Assert.Equal(0, this.session.DrawPileCount);
            }
            Assert.True(this.session.LevelState.IsBankrupt);
            // Once the level is bankrupt, ending the day is refused and the day stays at 5.
            Assert.False(this.session.TryEndDay());
            Assert.Equal(5, this.session.LevelState.CurrentDay);

            // Selling the one tomato ends the run as Bankrupt. Its payout of 3 is saved as best
            // revenue, with best level 1.
            this.session.TrySellHarvest();

            Assert.Equal(RunFlowState.Bankrupt, this.session.RunStateType);
            Assert.Equal(1, LocatorService.GetInstance<UserMasterDataController>().GetBestLevel());
            Assert.Equal(3, LocatorService.GetInstance<UserMasterDataController>().GetBestRevenue());
        }

        // G9, on the default starting deck as the game starts a run.
        [Fact]
        public void Compost_ReturnsCardsAndRefillsHand_RefusedWithNothingSelectedOrNoneLeft()
        {
            // StartRun with no ids uses the default deck of 36 cards.
            this.session.StartRun();
            Assert.Equal(36, this.session.HandCards.Count + this.session.DrawPileCount);

            // Composting three cards returns them to the draw pile and refills the hand: 5 in hand
            // plus 31 in the pile still make 36, with one of the two composts left.
            var done = this.session.TryCompost(this.session.HandCards.Take(3).ToList());

            Assert.True(done.IsSuccess);
            Assert.Equal(1, done.CompostRemaining);
            Assert.Equal(1, this.session.LevelState.CompostRemaining);
            Assert.Equal(5, this.session.HandCards.Count);
            Assert.Equal(31, this.session.DrawPileCount);

            // An empty selection is refused with its message, and four cards are refused without
            // using a compost. One card is accepted and uses the last compost.
            Assert.Equal("No cards selected.", this.session.TryCompost(new CardInstance[0]).ErrorMessage);
            Assert.False(this.session.TryCompost(this.session.HandCards.Take(4).ToList()).IsSuccess);
            Assert.True(this.session.TryCompost(this.session.HandCards.Take(1).ToList()).IsSuccess);
            var hand = this.session.HandCards.ToList();
            // With no compost left the action is refused, and the hand stays exactly as it was.
            var noneLeft = this.session.TryCompost(hand.Take(1).ToList());

            Assert.Equal("No compost actions left.", noneLeft.ErrorMessage);
            Assert.Equal(0, this.session.LevelState.CompostRemaining);
            Assert.Equal(hand, this.session.HandCards);
        }

        // G12: a Trio of tomatoes pays (9 + 6) x 2.5 x 1.2 = 45, over level 1's target of 40.
        [Fact]
        public void TargetReached_OffersThreeRewards_ChosenCardJoinsDeck_NextLevelStarts()
        {
            // Two fertilizers give three tomatoes, a Trio worth 45.
            this.StartRun("card_tomatoSeed", "card_soil", "card_water", "card_fertilizer", "card_fertilizer");
            this.Harvest();

            var sale = this.session.TrySellHarvest();

            Assert.True(sale.IsTargetReached);
            Assert.Equal(RunFlowState.ChoosingReward, this.session.RunStateType);
            var choices = this.session.LastRunProgressResult.RewardChoices;
            // The three offered rewards are three different cards.
            Assert.Equal(3, choices.Select(c => c.CardDTO.Value.Id).Distinct().Count());

            // Choosing a reward starts level index 1. The result still reports the 45 earned,
            // while the new level starts at money 0, day 0 and target 80. The chosen card becomes
            // the sixth deck card, the whole deck is back in hand and draw pile, and the board
            // keeps only the fixed pot.
            var next = this.session.ChooseReward(choices[1]);

            Assert.Equal(RunFlowState.PlayingLevel, next.State);
            Assert.Equal(1, next.CurrentLevelIndex);
            Assert.Equal(45, next.CurrentMoney);
            Assert.Equal(80, this.session.LevelState.MoneyTarget);
            Assert.Equal(0, this.session.LevelState.CurrentMoney);
            Assert.Equal(0, this.session.LevelState.CurrentDay);
            Assert.Equal(6, this.session.CurrentDeck.Count);
            Assert.Same(choices[1], this.session.CurrentDeck[5].CardData);
            Assert.Equal(
                this.session.CurrentDeck.Select(c => c.CardId).OrderBy(id => id),
                this.session.HandCards.Concat(this.session.DrawPileCards).Select(c => c.CardId).OrderBy(id => id));
            Assert.Single(this.session.BoardCards);
        }

        // G13: watermelon only, one per harvest and day; five fill the basket (Orchard, 249), over
        // every target. The rewards (at most two) keep the deck within one hand.
        [Fact]
        public void LastLevelWon_BestLevelAndRevenueSaved()
        {
            // Three cards make one watermelon per harvest. The loop takes the first reward
            // whenever one is offered, and ends the day when the level is still playing on the
            // same day, so the hand is redrawn.
            this.StartRun("card_watermelonSeed", "card_soil", "card_water");
            while (this.session.RunStateType != RunFlowState.RunWon)
            {
                Assert.NotEqual(RunFlowState.Bankrupt, this.session.RunStateType);
                if (this.session.RunStateType == RunFlowState.ChoosingReward)
                {
                    this.session.ChooseReward(this.session.RewardChoices[0]);
                }
                int day = this.session.LevelState.CurrentDay;
                this.Harvest("card_watermelonSeed");
                if (this.session.RunStateType == RunFlowState.PlayingLevel && this.session.LevelState.CurrentDay == day)
                {
                    Assert.True(this.session.TryEndDay());
                }
            }

            var result = this.session.LastRunProgressResult;
            // The run ends on level index 2, recorded as best level 3. The result's money is the
            // total over all three levels, so it equals the best revenue and is at least three
            // Orchard sales of 249.
            Assert.Equal(2, result.CurrentLevelIndex);
            Assert.Equal(3, result.BestLevel);
            Assert.True(result.BestRevenue >= 3 * 249);
            Assert.Equal(result.CurrentMoney, result.BestRevenue);
            // A fresh master data controller reads the same best level and revenue back.
            var nextLaunch = new UserMasterDataController();
            nextLaunch.OnInit();
            Assert.Equal(3, nextLaunch.GetBestLevel());
            Assert.Equal(result.BestRevenue, nextLaunch.GetBestRevenue());
        }
    }
}
