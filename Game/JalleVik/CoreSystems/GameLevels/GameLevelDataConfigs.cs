/*
 * Plugs level assets into the generic config base, keying each GameLevelSO by its DTO's LevelId
 * and exposing that DTO as its data.
 */
using JalleVik.CoreSystems.Database;
using JalleVik.CoreSystems.Database.Services.ResourceSOService;

namespace JalleVik.CoreSystems.GameLevels
{
    public class GameLevelDataConfigs : BaseDataConfigs<GameLevelSO, GameLevelDTO>
    {
        public GameLevelDataConfigs(ISODataLoader<GameLevelSO> loader) : base(
            loader,
            so => so.GameLevelDTO.LevelId,
            so => so.GameLevelDTO)
        {
        }
    }
}
