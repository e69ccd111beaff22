namespace FarmDesk.Gameplay.Feature.Stacking
{
    /// <summary>
    /// What a stack attempt did: nothing (Invalid, 0), an ingredient put into a pot, or a pot
    /// completed and harvested.
    /// </summary>
    public enum StackResultType
    {
        Invalid = 0,
        AddedIngredient = 1,
        HarvestedFruit = 2
    }
}
