/*
 * Contract for setting the GameState directly or through pause, resume, timeout, game-over and
 * victory calls.
 */
namespace JalleVik.Core.Gameplay.Module.Gameplay
{
    public interface IGameStateManager
    {
        void SetGameState(GameState newState);
        void PauseGame();
        void ResumeGame();
        void TimeoutGame();
        void EndGameOver();
        void EndGameVictory();
    }
}
