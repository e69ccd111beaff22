/*
 * Serializable record of one level id and whether the user has unlocked it.
 */
using System;

namespace JalleVik.CoreSystems.GameLevels
{
    [Serializable]
    public class UserLevelStatusDTO
    {
        public string LevelId;
        public bool IsUnlocked;
    }
}
