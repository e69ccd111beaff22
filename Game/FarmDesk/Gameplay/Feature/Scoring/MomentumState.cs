using System;

namespace FarmDesk.Gameplay.Feature.Scoring
{
    /// <summary>
    /// Momentum built by selling combos in a row. Rule: the level runs from 0 to MaxLevel (3) and
    /// is 0 when a level starts; each sale of a Pair or better raises it by one (it stays at 3),
    /// and a LooseHarvest sale resets it to 0. The multiplier is 1 + 0.2 per level (1.0, 1.2, 1.4,
    /// 1.6). A sale's combo is resolved before its payout, so that sale already uses the new
    /// multiplier.
    /// </summary>
    public class MomentumState
    {
        public const int MaxLevel = 3;
        private const float MultiplierPerLevel = 0.2f;

        public int Level { get; private set; }
        public float Multiplier => 1f + MultiplierPerLevel * this.Level;

        public void StartLevel()
        {
            this.Level = 0;
        }

        public void ResolveCombo(ComboType comboType)
        {
            this.Level = comboType >= ComboType.Pair ? Math.Min(MaxLevel, this.Level + 1) : 0;
        }
    }
}
