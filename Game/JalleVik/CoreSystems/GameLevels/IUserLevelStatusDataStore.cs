/*
 * Persistence contract for per-level player status records: load the full list, save one or
 * several, and delete one by level id or every record.
 */
using System.Collections.Generic;

namespace JalleVik.CoreSystems.GameLevels
{
    public interface IUserLevelStatusDataStore
    {
        List<UserLevelStatusDTO> LoadUserLevelStatuses();
        void SaveUserLevelStatus(UserLevelStatusDTO userLevelStatus);
        void SaveUserLevelStatuses(List<UserLevelStatusDTO> userLevelStatuses);
        void DeleteUserLevelStatus(string levelId);
        void DeleteUserLevelStatuses();
    }
}
