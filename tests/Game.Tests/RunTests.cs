/*
 * Plays whole runs through the Player's typed input and checks them mostly on the text that show
 * prints. Play types lines and fails if any of them reports a target not on view; Text, Texts and
 * Cards pull values out of the printed screen with multiline regexes. Where random deals would
 * make a test slow or flaky, Deal and FillBasket reach into the level's managers through
 * LocatorService to set up the hand or the basket, then refresh or show so the screen matches. The
 * tests cover the board and stacks, harvests, selling, end of day and bankruptcy, compost, the
 * deck and combo lists, rewards, winning, retry and return to the main menu.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using FarmDesk.Gameplay.Feature.Card;
using FarmDesk.Gameplay.Feature.GameState;
using JalleVik.Core.UISystem;
using JalleVik.Core.UISystem.UICoreSystem;
using JalleVik.Module.UISystem.GameplayCards;
using StandIn.Player;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Jobs G3..G15: a run played through the Player's boot scene and typed input, checked on what
    /// `show` prints. Level 1 of the shipped data: target 40, 4 days, 2 composts, a hand of 5 from
    /// the 36-card deck. Two strawberries sell as a Pair: (6 + 6 + 2) x 1.5 x momentum 1.2 = 25.
    /// </summary>
    public class RunTests : PlayerTestBase
    {
        /// <summary>
        /// Replaced by every StartRun, so later Play calls type into the newest host.
        /// </summary>
        private PlayerHost host;

        /// <summary>
        /// Looked up on each access, so after a retry or a new launch it returns whatever manager
        /// is registered at that moment.
        /// </summary>
        private static GameplayLevelManager Level => LocatorService.GetInstance<GameplayLevelManager>();

        private string StartRun()
        {
            this.host = this.Launch();
            this.Play("click StartButton");
            return this.OnView("== MainGameplay");
        }

        /// <summary>Types the lines (each must find its target), then returns what `show` prints.</summary>
        private string Play(params string[] lines)
        {
            foreach (var line in lines)
            {
                // A typed line whose target cannot be found prints text containing " on view";
                // asserting its absence makes a mistyped or hidden target fail the test at once.
                Assert.DoesNotContain(" on view", this.Run(this.host, line));
            }
            // With no lines given this just returns the current screen, which is how OnView and
            // bare Play() read the view.
            return this.Run(this.host, "show");
        }

        private string OnView(string header)
        {
            var screen = this.Play();
            Assert.Contains(header, screen);
            return screen;
        }

        /// <summary>
        /// Reads the first "  text Name: value" line at two-space indent; if none matches,
        /// Groups[1].Value is the empty string rather than an exception.
        /// </summary>
        private static string Text(string screen, string name) =>
            Regex.Match(screen, "^  text " + name + ": (.*)$", RegexOptions.Multiline).Groups[1].Value;

        /// <summary>
        /// The optional "#n" suffix collects repeated elements too, e.g. "text StackCount: 1/7" and
        /// "text StackCount#2: 2/7" give ["1/7", "2/7"].
        /// </summary>
        private static List<string> Texts(string screen, string name) =>
            Regex.Matches(screen, "^  text " + name + @"(?:#\d+)?: (.*)$", RegexOptions.Multiline).Select(m => m.Groups[1].Value).ToList();

        /// <summary>Names of the cards on view in the zone whose card text ends with the word.</summary>
        private static List<string> Cards(string screen, string zone, string what = "") =>
            Regex.Matches(screen, @"^  card (\S+) \(" + zone + ", [^)\n]*" + what + @"\)$", RegexOptions.Multiline).Select(m => m.Groups[1].Value).ToList();

        /// <summary>
        /// The deck is shuffled with an unseeded random, so a test that needs certain cards in hand
        /// redraws the hand as End Day does (all discarded, then refilled) through the level's own
        /// managers, without spending a day, and refreshes the cards view as the program does.
        /// </summary>
        private string Deal(params FarmCardType[] wanted)
        {
            var hand = Level.HandManager;
            // The loop keeps going while some wanted type has fewer cards in hand than it was
            // listed, e.g. Pot, Pot, Seed, Seed needs two of each at once.
            for (var i = 0; wanted.GroupBy(t => t).Any(g => hand.Hand.Count(c => c.CardType == g.Key) < g.Count()); i++)
            {
                // Caps the redraws at 1000 so an impossible request fails instead of looping
                // forever.
                Assert.True(i < 1000);
                Level.DeckManager.DiscardRange(hand.RemoveAllCards());
                hand.RefillHand(Level.DeckManager);
            }
            // The managers were changed directly, not through input, so the cards view is
            // refreshed before the screen is read.
            UIManager.Instance.GetGUI<UIGameplayCards>(UIConfig.GameplayCards.Id).RefreshAll();
            return this.Play("wait 1");
        }

        /// <summary>
        /// Puts two strawberries in the basket as harvests would, random hands not giving them
        /// quickly; nearTarget first gives the level its target less 1, so the sale reaches it.
        /// </summary>
        private string FillBasket(bool nearTarget = false)
        {
            var state = Level.LevelState;
            // With nearTarget, money is raised to target less one, e.g. target 40 and 0 held adds
            // 39, so a 25 sale reaches 64 and passes the target; otherwise 0 is added.
            state.AddMoney(nearTarget ? state.MoneyTarget - 1 - state.CurrentMoney : 0);
            Level.HarvestBasket.TryAddSingleFruit(FruitType.Strawberry);
            Level.HarvestBasket.TryAddSingleFruit(FruitType.Strawberry);
            return this.Play();
        }

        /// <summary>Display names of the draw pile (the deck list) and of the hand.</summary>
        private List<string> DeckNames()
        {
            var screen = this.Play("click DeckListButton");
            this.Play("click CloseButton");
            // The deck list gives the draw pile; the text inside "(Hand, ...)" on each hand card
            // line is added so the result covers both.
            return Texts(screen, "DeckCardName").Concat(Regex.Matches(screen, @"\(Hand, ([^)\n]*)\)").Select(m => m.Groups[1].Value)).ToList();
        }

        private string GoBankrupt()
        {
            // Five end days on a four-day level go one past the last day; the 2-second wait covers
            // the delay before the result view, as the fail-banner test checks.
            this.Play("click EndDayButton", "click EndDayButton", "click EndDayButton", "click EndDayButton", "click EndDayButton", "wait 2");
            return this.OnView("== RunResult");
        }

        [Fact]
        public void StartRun_LoadsGameplay_ShowsLevelOneHud_DealsHand_PutsFixedPotOnBoard()
        {
            var screen = this.StartRun();

            Assert.True(SceneManager.GetSceneByName("Gameplay").isLoaded);
            Assert.DoesNotContain("== MainMenu", screen);
            Assert.Equal("Level 1", Text(screen, "LevelText"));
            Assert.Equal("0/40", Text(screen, "MoneyText"));
            Assert.Equal("0/4", Text(screen, "DayText"));
            Assert.Equal("2", Text(screen, "CompostLeftText"));
            // 36 cards in the deck less the hand of 5 gives 31.
            Assert.Equal("31", Text(screen, "DeckCountText"));
            Assert.Contains("button SellButton (off)", screen);
            Assert.Equal(5, Cards(screen, "Hand").Count);
            Assert.Equal(new[] { "card_pot" }, Cards(screen, "Board"));
            Assert.Equal(new[] { "1/7" }, Texts(screen, "StackCount"));

            // A lone card left in hand stands upright in the fan.
            foreach (var card in Level.HandManager.Hand.Skip(1).ToList())
            {
                Level.HandManager.TryRemoveFromHand(card);
            }
            UIManager.Instance.GetGUI<UIGameplayCards>(UIConfig.GameplayCards.Id).RefreshAll();
            this.Play("wait 1");
            var lone = UnityEngine.Object.FindObjectsOfType<UIFarmCard>().Single(view => view.CardInstance == Level.HandManager.Hand[0]);
            // The z angle is compared within 3 decimal places.
            Assert.Equal(0f, lone.transform.localEulerAngles.z, 3);
        }

        [Fact]
        public void PotsDraggedOntoEmptyBoard_BecomeStacksApart_EachTakesItsOwnSeed()
        {
            this.StartRun();
            // Deal makes sure two pots and two seeds are in hand; the first hand pot is dragged to
            // the board.
            var screen = this.Play("drag " + Cards(this.Deal(FarmCardType.Pot, FarmCardType.Pot, FarmCardType.Seed, FarmCardType.Seed), "Hand", "Pot")[0] + " board");

            // The fixed pot plus the dragged one make two pots on the board, each with its own
            // stack.
            Assert.Equal(2, Cards(screen, "Board", "Pot").Count);
            Assert.Equal(new[] { "1/7", "1/7" }, Texts(screen, "StackCount"));
            Assert.Equal(4, Cards(screen, "Hand").Count);

            screen = this.Play("drag " + Cards(screen, "Hand", "Pot")[0] + " board");
            var stacks = UnityEngine.Object.FindObjectsOfType<UICardStack>().Select(stack => (Vector2)stack.transform.position).ToList();
            Assert.Equal(3, stacks.Count);
            // Each stack position has exactly one stack, itself, within 140 units, so no two
            // stacks sit on top of one another.
            Assert.All(stacks, a => Assert.Single(stacks, b => Vector2.Distance(a, b) < 140f));
            // Skipping the first listed Board pot leaves the two dragged ones, each of which then
            // takes a seed.
            var placed = Cards(screen, "Board", "Pot").Skip(1).ToList();
            screen = this.Play("drag " + Cards(screen, "Hand", "Seed")[0] + " " + placed[0]);
            screen = this.Play("drag " + Cards(screen, "Hand", "Seed")[0] + " " + placed[1]);

            Assert.Equal(new[] { "1/7", "2/7", "2/7" }, Texts(screen, "StackCount"));
        }

        [Fact]
        public void SeedStacksOnPot_SecondSeedRefused_StaysInHand()
        {
            this.StartRun();
            var screen = this.Deal(FarmCardType.Seed, FarmCardType.Seed);

            screen = this.Play("drag " + Cards(screen, "Hand", "Seed")[0] + " card_pot");
            Assert.Equal("2/7", Text(screen, "StackCount"));
            Assert.Single(Cards(screen, "Board", "Seed"));
            var handSeeds = Cards(screen, "Hand", "Seed");

            screen = this.Play("drag " + handSeeds[0] + " card_pot");
            Assert.Equal("2/7", Text(screen, "StackCount"));
            Assert.Single(Cards(screen, "Board", "Seed"));
            // The refused seed stays in hand, so the hand seed list is the same as before the
            // drag.
            Assert.Equal(handSeeds, Cards(screen, "Hand", "Seed"));
        }

        [Fact]
        public void SoilWaterSeedOnPot_Harvests_FruitInBasket_CardsBackInDrawPile()
        {
            this.StartRun();
            var screen = this.Deal(FarmCardType.Soil, FarmCardType.Seed, FarmCardType.Water);

            screen = this.Play("drag " + Cards(screen, "Hand", "Soil")[0] + " card_pot");
            screen = this.Play("drag " + Cards(screen, "Hand", "Water")[0] + " card_pot");
            Assert.Equal("3/7", Text(screen, "StackCount"));
            // Captures the hand seed's card name and the word before " Seed", which is then
            // expected as the fruit in the basket.
            var seed = Regex.Match(screen, @"card (\S+) \(Hand, (\w+) Seed\)");
            screen = this.Play("drag " + seed.Groups[1].Value + " card_pot");

            Assert.Contains("image BasketFruit: " + seed.Groups[2].Value + "\n", screen);
            Assert.Equal("1/7", Text(screen, "StackCount"));
            Assert.Equal(new[] { "card_pot" }, Cards(screen, "Board"));
            // The three cards used come back to the draw pile: 31 + 3 = 34.
            Assert.Equal("34", Text(screen, "DeckCountText"));
            // Without "(off)" the Sell button is enabled now that the basket holds fruit.
            Assert.Contains("button SellButton\n", screen);
        }

        [Fact]
        public void Sell_PaysComboWithMomentum_EmptiesBasket_EmptyBasketRefused()
        {
            var screen = this.StartRun();
            Assert.Contains("button SellButton (off)", screen);
            // Selling with an empty basket leaves the money unchanged at 0/40.
            Assert.Equal("0/40", Text(this.Play("click SellButton"), "MoneyText"));

            Assert.Equal(2, Regex.Matches(this.FillBasket(), "image BasketFruit: Strawberry").Count);
            screen = this.Play("click SellButton");

            Assert.Equal("25/40", Text(screen, "MoneyText"));
            Assert.Equal("Pair", Text(screen, "ComboNameText"));
            Assert.Equal("x1.2", Text(screen, "MomentumMultiplierText"));
            Assert.Equal("25", Text(screen, "PayoutText"));
            Assert.DoesNotContain("image BasketFruit", screen);
            Assert.Contains("button SellButton (off)", screen);
            // A second sale with the basket now empty pays nothing.
            Assert.Equal("25/40", Text(this.Play("click SellButton"), "MoneyText"));

            // After 3 seconds the combo and payout texts are no longer printed.
            screen = this.Play("wait 3");
            Assert.DoesNotContain("ComboNameText", screen);
            Assert.DoesNotContain("PayoutText", screen);
        }

        [Fact]
        public void EndDayPastLastDay_ShowsFailBanner_ThenResultAfterTwoSeconds()
        {
            var screen = this.StartRun();
            for (var day = 1; day <= 4; day++)
            {
                screen = this.Play("click EndDayButton");
                Assert.Equal(day + "/4", Text(screen, "DayText"));
                // Each end day refills the hand back to 5.
                Assert.Equal(5, Cards(screen, "Hand").Count);
            }
            Assert.DoesNotContain("FailText", screen);

            screen = this.Play("click EndDayButton");
            Assert.Equal("BANKRUPT", Text(screen, "FailText"));
            // At 0.9 seconds the result is not yet shown; only after the further 2 seconds does it
            // appear.
            Assert.DoesNotContain("== RunResult", this.Play("wait 0.9"));
            this.Play("wait 2");
            screen = this.OnView("== RunResult");

            Assert.Equal("1", Text(screen, "LevelReachedText"));
            // The bankrupting fifth day is counted, so 5 days are reported, not 4.
            Assert.Equal("5", Text(screen, "CompletedDaysText"));
            Assert.Equal("0", Text(screen, "TotalMoneyText"));
            Assert.Equal("1", Text(screen, "BestLevelText"));
            Assert.Equal("0", Text(screen, "BestRevenueText"));
            Assert.DoesNotContain("FailText", screen);
            Assert.DoesNotContain("== GameplayCards", screen);
        }

        [Fact]
        public void Compost_NothingSelectedRefused_SelectedCardsReplaced_NoneLeftRefused()
        {
            this.StartRun();
            // Confirm with nothing selected is refused, so the Compost view is still shown.
            var screen = this.Play("click CompostButton", "click ConfirmButton");
            Assert.Contains("== Compost", screen);
            // One CompostCard button per hand card, with "#n" suffixes on repeats.
            Assert.Equal(5, Regex.Matches(screen, @"button CompostCard(#\d)?\n").Count);
            Assert.Equal("2", Text(screen, "CompostLeftText"));

            screen = this.Play("click CompostCard", "click CompostCard#2");
            Assert.Equal(2, Texts(screen, "CompostSelected").Count);
            screen = this.Play("click ConfirmButton");
            Assert.DoesNotContain("== Compost", screen);
            Assert.Equal("1", Text(screen, "CompostLeftText"));
            Assert.Equal(5, Cards(screen, "Hand").Count);
            // The two selected cards are replaced and the hand is back to 5, yet the draw pile
            // count still reads 31.
            Assert.Equal("31", Text(screen, "DeckCountText"));

            screen = this.Play("click CompostButton", "click CompostCard", "click ConfirmButton");
            Assert.Equal("0", Text(screen, "CompostLeftText"));
            Assert.Contains("button CompostButton (off)", screen);
            // With no composts left the Compost view does not open.
            Assert.DoesNotContain("== Compost", this.Play("click CompostButton"));
        }

        [Fact]
        public void DeckList_ShowsTheDrawPile_CloseHides()
        {
            this.StartRun();
            var screen = this.Play("click DeckListButton");

            var drawPile = LocatorService.GetInstance<GameplaySession>().DrawPileCards.Select(c => c.DTO.DisplayName).ToList();
            Assert.Equal(31, drawPile.Count);
            // The list shows the session's draw pile in the same order.
            Assert.Equal(drawPile, Texts(screen, "DeckCardName"));
            Assert.DoesNotContain("== DeckList", this.Play("click CloseButton"));
        }

        [Fact]
        public void ComboList_ShowsFormulaCombosAndFruitValues_CloseHides()
        {
            this.StartRun();
            var screen = this.Play("click ComboListButton");

            Assert.Contains("Harvest Money</color></b> = Fruit Value + Combo Bonus", Text(screen, "FormulaText"));
            Assert.Equal(new[] { "Loose Harvest", "Pair", "Two Pairs", "Trio", "Full Basket", "Orchard" }, Texts(screen, "ComboName"));
            Assert.Equal(new[] { "+0", "+2", "+4", "+6", "+8", "+12" }, Texts(screen, "ComboBonus"));
            Assert.Equal(new[] { "x1", "x1.5", "x2", "x2.5", "x3", "x4" }, Texts(screen, "ComboMultiplier"));
            Assert.Equal(new[] { "Tomato", "Blueberry", "Lemon", "Strawberry", "Watermelon" }, Texts(screen, "FruitName"));
            Assert.Equal(new[] { "3", "4", "5", "6", "8" }, Texts(screen, "FruitValue"));
            // Cuts out the Pair entry, from its ComboName line up to the next ComboName text line,
            // and counts its Strawberry example icons.
            Assert.Equal(2, Regex.Matches(Regex.Match(screen, @"ComboName(?:#\d+)?: Pair\n(?:(?!  text ComboName).*\n)*").Value, "image ExampleIcon: Strawberry\n").Count);
            // The backreference requires each FruitIcon line to be followed at once by a FruitName
            // line naming the same fruit.
            Assert.Equal(5, Regex.Matches(screen, @"image FruitIcon: (\w+)\n  text FruitName(?:#\d+)?: \1\n").Count);
            Assert.DoesNotContain("== ComboList", this.Play("click CloseButton"));
        }

        [Fact]
        public void TargetReached_OffersThreeRewards_ChosenCardJoinsDeck_LevelTwoStarts()
        {
            this.StartRun();
            var before = this.DeckNames();
            this.FillBasket(true);
            var screen = this.Play("click SellButton");

            Assert.Contains("== CardReward", screen);
            Assert.DoesNotContain("== GameplayCards", screen);
            var rewards = Texts(screen, "RewardCardName");
            Assert.Equal(3, rewards.Distinct().Count());
            // RewardCard#2 is the second reward, whose name is rewards[1] below.
            screen = this.Play("click RewardCard#2");

            Assert.DoesNotContain("== CardReward", screen);
            Assert.Equal("Level 2", Text(screen, "LevelText"));
            Assert.Equal("0/80", Text(screen, "MoneyText"));
            Assert.Equal("0/4", Text(screen, "DayText"));
            // The chosen card joins the draw pile: 31 + 1 = 32.
            Assert.Equal("32", Text(screen, "DeckCountText"));
            var after = this.DeckNames();
            Assert.Equal(before.Count + 1, after.Count);
            Assert.Equal(before.Count(n => n == rewards[1]) + 1, after.Count(n => n == rewards[1]));
        }

        [Fact]
        public void LastLevelDone_RunWon_ResultWithStats_BestValuesKeptOnLaterResult()
        {
            this.StartRun();
            this.FillBasket(true);
            // The end day here spends one day of level 2, which is the 1 completed day reported at
            // the end.
            this.Play("click SellButton", "click RewardCard", "click EndDayButton");
            this.FillBasket(true);
            this.Play("click SellButton", "click RewardCard");
            Assert.Equal("Level 3", Text(this.Play(), "LevelText"));
            this.FillBasket(true);
            var screen = this.Play("click SellButton");

            Assert.DoesNotContain("== CardReward", screen);
            Assert.Equal("3", Text(screen, "LevelReachedText"));
            Assert.Equal("1", Text(screen, "CompletedDaysText"));
            // Three sales of 25 make 75; the money FillBasket adds to approach each target is not
            // counted in this total.
            Assert.Equal("75", Text(screen, "TotalMoneyText"));
            Assert.Equal("3", Text(screen, "ComboCountText"));
            // The fruit went into the basket directly, not through harvests, so none are counted
            // as harvested.
            Assert.Equal("0", Text(screen, "FruitHarvestedText"));
            Assert.Equal("3", Text(screen, "BestLevelText"));
            Assert.Equal("75", Text(screen, "BestRevenueText"));

            this.StartRun();
            screen = this.GoBankrupt();
            Assert.Equal("1", Text(screen, "LevelReachedText"));
            // A later, poorer run still reports the best level and revenue from the won run.
            Assert.Equal("3", Text(screen, "BestLevelText"));
            Assert.Equal("75", Text(screen, "BestRevenueText"));
        }

        [Fact]
        public void RetryFromResult_StartsNewRunFromLevelOne()
        {
            this.StartRun();
            this.FillBasket(true);
            this.Play("click SellButton", "click RewardCard");
            // One level was cleared before bankruptcy, so level 2 is reported as reached.
            Assert.Equal("2", Text(this.GoBankrupt(), "LevelReachedText"));

            var screen = this.Play("click RetryButton");

            Assert.DoesNotContain("== RunResult", screen);
            Assert.Equal("Level 1", Text(screen, "LevelText"));
            Assert.Equal("0/40", Text(screen, "MoneyText"));
            Assert.Equal("0/4", Text(screen, "DayText"));
            // The new run starts with the level 1 deck, not the one grown by the reward.
            Assert.Equal("31", Text(screen, "DeckCountText"));
            Assert.Equal(5, Cards(screen, "Hand").Count);
            Assert.Equal(new[] { "card_pot" }, Cards(screen, "Board"));
        }

        [Fact]
        public void MainMenuFromResult_UnloadsGameplay_ShowsMainMenu()
        {
            this.StartRun();
            this.GoBankrupt();
            this.Play("click MainMenuButton");

            var screen = this.OnView("== MainMenu");

            Assert.False(SceneManager.GetSceneByName("Gameplay").isLoaded);
            Assert.DoesNotContain("== MainGameplay", screen);
            Assert.DoesNotContain("== RunResult", screen);
            Assert.Contains("button StartButton", screen);
        }
    }
}
