namespace JalleVik.Module.UISystem.GameplayCards
{
    /// <summary>
    /// Which card collection a zone shows. Unity stores it by number, so add new members at the end.
    /// </summary>
    public enum UIFarmCardZoneType
    {
        Hand,
        Board
    }

    /// <summary>
    /// How a zone places its cards: at given positions (Free) or spread on an arc (Fan).
    /// </summary>
    public enum UIFarmCardZoneLayoutMode
    {
        Free,
        Fan
    }
}
