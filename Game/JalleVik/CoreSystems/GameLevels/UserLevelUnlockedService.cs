/*
 * Reads and writes every level status as one UserLevelStatusInventoryDTO record through a local
 * data service. Single-level operations load the whole list, change it, and write the whole list
 * back.
 */
using System.Collections.Generic;
using UnityEngine;
using JalleVik.CoreSystems.Database.Services;

namespace JalleVik.CoreSystems.GameLevels
{
    public class UserLevelUnlockedService
    {
        private ILocalDataService dataService;

        /// <summary>
        /// The storage handle, opened again on first use after OnRelease, so a released controller
        /// can be initialised again.
        /// </summary>
        private ILocalDataService DataService => dataService ??= LocalDataServiceFactory.CreateDefault();

        public UserLevelUnlockedService()
        {
            // Opens the storage eagerly. The DataService property opens it again only after
            // OnRelease has cleared it.
            dataService = LocalDataServiceFactory.CreateDefault();
        }
        public void DeleteAll()
        {
            DataService.DeleteDataAll<UserLevelStatusInventoryDTO>();
        }
        /// <summary>
        /// Removes the first entry with a matching id, and writes only when such an entry was
        /// found.
        /// </summary>
        public void DeleteUserLevel(string levelId)
        {
            List<UserLevelStatusDTO> statuses = LoadUserLevelUnlockeds();
            var userLevelUnlocked = statuses.Find(userLevel => userLevel.LevelId == levelId);
            if (userLevelUnlocked != null)
            {
                statuses.Remove(userLevelUnlocked);
                SaveUserLevelUnlockeds(new UserLevelStatusInventoryDTO { UserLevelStatuses = statuses });
            }
        }
        public UserLevelStatusDTO LoadUserLevel(string levelId)
        {
            // Returns null when no saved entry has this id.
            return LoadUserLevelUnlockeds()?.Find(userLevel => userLevel.LevelId == levelId);
        }
        public UserLevelStatusInventoryDTO LoadUserLevelInventory()
        {
            // When nothing is stored, an empty inventory is returned, so callers get an empty list
            // rather than null.
            return DataService.LoadData<UserLevelStatusInventoryDTO>() ?? new UserLevelStatusInventoryDTO();
        }
        public List<UserLevelStatusDTO> LoadUserLevelUnlockeds()
        {
            return LoadUserLevelInventory().UserLevelStatuses;
        }
        public void SaveUserLevelUnlockeds(List<UserLevelStatusDTO> userLevelUnlockeds)
        {
            SaveUserLevelUnlockeds(new UserLevelStatusInventoryDTO { UserLevelStatuses = userLevelUnlockeds });
        }
        public void SaveUserLevelUnlockeds(UserLevelStatusInventoryDTO userLevelUnlockeds)
        {
            DataService.SaveData(userLevelUnlockeds, true);
        }
        /// <summary>
        /// Replaces the first entry with the same id and appends the new one, so the updated level
        /// moves to the end. Saving B into [A,B,C] gives [A,C,B].
        /// </summary>
        public void SaveUserLevel(UserLevelStatusDTO userLevelUnlocked)
        {
            List<UserLevelStatusDTO> statuses = LoadUserLevelUnlockeds();
            var existingStatus = statuses.Find(level => level.LevelId == userLevelUnlocked.LevelId);
            if (existingStatus != null)
            {
                statuses.Remove(existingStatus);
            }
            statuses.Add(userLevelUnlocked);
            SaveUserLevelUnlockeds(new UserLevelStatusInventoryDTO { UserLevelStatuses = statuses });
        }

        /// <summary>
        /// Drops the storage handle; the next call opens a new one.
        /// </summary>
        public void OnRelease()
        {
            dataService = null;
        }
    }
}
