namespace FarmDesk.Gameplay.Feature.Card
{
    /// <summary>
    /// The kind of a card. Card data stores it as a number, so the order must not change; None
    /// (0) means no type.
    /// </summary>
    public enum FarmCardType
    {
        None = 0,
        Fruit = 1,
        Pot = 2,
        Soil = 3,
        Seed = 4,
        Water = 5,
        Fertilizer = 6
    }
}
