/*
 * Wraps the list of level statuses in one object, so the whole set is saved and loaded as a single
 * record.
 */
using System.Collections.Generic;

namespace JalleVik.CoreSystems.GameLevels
{
    [System.Serializable]
    public class UserLevelStatusInventoryDTO
    {
        public List<UserLevelStatusDTO> UserLevelStatuses = new List<UserLevelStatusDTO>();
    }
}
