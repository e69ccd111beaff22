namespace FarmDesk.Gameplay.Feature.Card
{
    /// <summary>
    /// Where a card instance sits: the run's deck list, the level's draw pile, the hand, or the
    /// board (a pot, or an ingredient inside a pot).
    /// </summary>
    public enum CardZone
    {
        Deck = 0,
        DrawPile = 1,
        Hand = 2,
        Board = 3
    }
}
