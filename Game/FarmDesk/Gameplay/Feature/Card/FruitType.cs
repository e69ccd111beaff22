namespace FarmDesk.Gameplay.Feature.Card
{
    /// <summary>
    /// The fruit a seed grows and a harvest gives. Card data stores it as a number, so the order
    /// must not change; None (0) means no fruit.
    /// </summary>
    public enum FruitType
    {
        None = 0,
        Strawberry = 1,
        Blueberry = 2,
        Lemon = 3,
        Tomato = 4,
        Watermelon = 5
    }
}
