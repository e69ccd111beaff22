/*
 * Keeps one level's saved status DTO and an observable unlocked flag in step, so that code reading
 * the flag and code saving the DTO agree.
 */
using JalleVik.Core.Common;
using System;
using UnityEngine;

namespace JalleVik.CoreSystems.GameLevels
{
    [Serializable]
    public class UserLevelStatusData
    {
        public ObservableVariable<UserLevelStatusDTO> UserLevelStatusDTO = new ObservableVariable<UserLevelStatusDTO>();
        public ObservableVariable<bool> IsUnlocked = new ObservableVariable<bool>(false);

        public void SetUserLevelStatusDTO(UserLevelStatusDTO dto)
        {
            UserLevelStatusDTO.Value = dto;
            // A null DTO leaves the flag false.
            IsUnlocked.Value = dto != null && dto.IsUnlocked;
        }
        public void SetIsUnlocked(bool isUnlocked)
        {
            IsUnlocked.Value = isUnlocked;
            // The flag is also written into the DTO so the change is saved with it. Without a DTO,
            // only the flag changes.
            if (UserLevelStatusDTO.Value != null)
            {
                UserLevelStatusDTO.Value.IsUnlocked = isUnlocked;
            }
        }
    }
}
