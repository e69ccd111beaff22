namespace FarmDesk.Gameplay.Feature.Run
{
    /// <summary>
    /// The phase of a run: a level being played, a reward being chosen after a level, or the run
    /// ended by winning the last level or by going bankrupt.
    /// </summary>
    public enum RunFlowState
    {
        PlayingLevel = 0,
        ChoosingReward = 1,
        RunWon = 2,
        Bankrupt = 3
    }
}
