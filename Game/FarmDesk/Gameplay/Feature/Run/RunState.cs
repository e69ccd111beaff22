using System;
using System.Collections.Generic;
using System.Linq;
using FarmDesk.Gameplay.Feature.Card;
using FarmDesk.Gameplay.Feature.Scoring;

namespace FarmDesk.Gameplay.Feature.Run
{
    /// <summary>
    /// What a run keeps across its levels. Rules: the deck is the starting deck plus each chosen
    /// reward card; CurrentMoney is the revenue of every sale in the run; the days of each level
    /// are recorded by level index, a second record for the same level replacing the first, and
    /// TotalDaysUsed is their sum; ComboCount counts sales of a Pair or better and
    /// FruitHarvestedCount every harvested fruit. BestLevel (levels reached, CurrentLevelIndex + 1)
    /// and BestRevenue are the highest values seen when a level's days are recorded or the run
    /// ends; they are kept when a new run starts.
    /// </summary>
    [Serializable]
    public class RunState
    {
        private readonly List<CardInstance> currentDeck = new List<CardInstance>();
        private readonly Dictionary<int, int> daysByLevelIndex = new Dictionary<int, int>();

        public IReadOnlyList<CardInstance> CurrentDeck => this.currentDeck;
        public int CurrentLevelIndex { get; private set; }
        public int CurrentMoney { get; private set; }
        public int TotalDaysUsed => this.daysByLevelIndex.Values.Sum();
        public int ComboCount { get; private set; }
        public int FruitHarvestedCount { get; private set; }
        public int BestLevel { get; private set; }
        public int BestRevenue { get; private set; }

        public void ResetRun(IEnumerable<FarmCardData> startingDeck)
        {
            this.currentDeck.Clear();
            this.daysByLevelIndex.Clear();
            this.CurrentLevelIndex = 0;
            this.CurrentMoney = 0;
            this.ComboCount = 0;
            this.FruitHarvestedCount = 0;

            if (startingDeck == null)
            {
                return;
            }

            foreach (FarmCardData cardData in startingDeck)
            {
                this.AddRewardCard(cardData);
            }
        }

        public void AddRewardCard(FarmCardData cardData)
        {
            if (cardData != null)
            {
                this.currentDeck.Add(new CardInstance(cardData, CardZone.Deck));
            }
        }

        public void AdvanceLevel()
        {
            this.CurrentLevelIndex++;
        }

        public void CommitRevenue(int amount)
        {
            this.CurrentMoney += Math.Max(0, amount);
        }

        public void CommitSoldComboStats(ComboType comboType)
        {
            if (comboType >= ComboType.Pair)
            {
                this.ComboCount++;
            }
        }

        public void CommitHarvestedFruit(int fruitCount)
        {
            this.FruitHarvestedCount += Math.Max(0, fruitCount);
        }

        public void RecordLevelDays(int levelIndex, int days)
        {
            this.daysByLevelIndex[levelIndex] = Math.Max(0, days);
            this.UpdateBestStats();
        }

        public void EndRun()
        {
            this.UpdateBestStats();
        }

        private void UpdateBestStats()
        {
            this.BestLevel = Math.Max(this.BestLevel, this.CurrentLevelIndex + 1);
            this.BestRevenue = Math.Max(this.BestRevenue, this.CurrentMoney);
        }
    }
}
