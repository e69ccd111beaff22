namespace FarmDesk.Gameplay.Feature.Scoring
{
    /// <summary>
    /// The combo of a sold basket, weakest first. The order matters: callers compare with it
    /// (Pair or better raises momentum and counts as a combo).
    /// </summary>
    public enum ComboType
    {
        LooseHarvest = 0,
        Pair = 1,
        TwoPairs = 2,
        Trio = 3,
        FullBasket = 4,
        Orchard = 5
    }
}
