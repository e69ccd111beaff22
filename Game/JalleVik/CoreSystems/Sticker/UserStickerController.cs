/*
 * Keeps the player's ownership and equip state for each sticker ID and persists it through an
 * IUserStickerDataStore. OnInit loads the saved records, then adds a default record for each
 * catalog sticker that has none, saves the merged set and raises the initialize event. The sticker
 * catalog must be loaded first for those defaults and the catalog links to appear. SetOwned and
 * EquipSticker change state, write it to the store and raise bus events. EquipSticker leaves
 * exactly one sticker equipped.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace JalleVik.CoreSystems.Sticker
{
    /// <summary>
    /// Raised after SetOwned has changed and saved a sticker; IsOwned carries the new value.
    /// </summary>
    public struct OnUserStickerOwnedChangedEvent : IEvent
    {
        public string StickerId;
        public bool IsOwned;

        public OnUserStickerOwnedChangedEvent(string stickerId, bool isOwned)
        {
            StickerId = stickerId;
            IsOwned = isOwned;
        }
    }

    /// <summary>
    /// Raised after EquipSticker switches the equipped sticker; not raised when the request is
    /// refused.
    /// </summary>
    public struct OnUserStickerEquippedChangedEvent : IEvent
    {
        public string StickerId;

        public OnUserStickerEquippedChangedEvent(string stickerId)
        {
            StickerId = stickerId;
        }
    }

    public class UserStickerController
    {
        private readonly Dictionary<string, UserStickerData> userStickerDatas = new();
        /// <summary>
        /// Comes from the constructor, or from the gateway in OnInit.
        /// </summary>
        private IUserStickerDataStore userStickerDataStore;

        public Dictionary<string, UserStickerData> UserStickerDatas => userStickerDatas;

        public bool IsInited { get; private set; }

        public UserStickerController()
        {
        }

        public UserStickerController(IUserStickerDataStore dataStore)
        {
            userStickerDataStore = dataStore;
        }

        /// <summary>
        /// With no store from either source, it returns without loading and leaves IsInited false.
        /// A repeated call adds no duplicates, because saved and catalog records are skipped when
        /// their ID is already present.
        /// </summary>
        public void OnInit()
        {
            if (userStickerDataStore == null)
            {
                userStickerDataStore = UserStickerDataStoreGateway.GetDataStore();
            }

            if (userStickerDataStore == null)
            {
                return;
            }

            LoadUserStickerDictionary(userStickerDataStore.LoadUserStickers());
            LoadStickerInitial();
            SaveAll();
            EventBus<OnUserStickerInitializeEvent>.Raise(new OnUserStickerInitializeEvent());
            IsInited = true;
        }

        /// <summary>
        /// Records with null or empty IDs are dropped; for a repeated ID, the first record in the
        /// list wins.
        /// </summary>
        private void LoadUserStickerDictionary(List<UserStickerDTO> userStickers)
        {
            if (userStickers == null)
            {
                return;
            }

            foreach (UserStickerDTO userStickerDto in userStickers)
            {
                if (userStickerDto == null || string.IsNullOrEmpty(userStickerDto.StickerId))
                {
                    continue;
                }

                if (userStickerDatas.ContainsKey(userStickerDto.StickerId))
                {
                    continue;
                }

                AddUserSticker(userStickerDto);
            }
        }

        /// <summary>
        /// If the catalog holds a, b and c and the save has only b, then a and c get new records
        /// with both flags false, and b keeps its saved flags.
        /// </summary>
        private void LoadStickerInitial()
        {
            StickerDataController stickerDataController = LocatorService.GetInstance<StickerDataController>();
            if (stickerDataController?.StickersById == null)
            {
                return;
            }

            foreach (StickerData stickerData in stickerDataController.StickersById.Values)
            {
                StickerDTO stickerDto = stickerData.StickerDTO.Value;
                if (stickerDto == null || userStickerDatas.ContainsKey(stickerDto.Id))
                {
                    continue;
                }

                UserStickerDTO userStickerDto = new()
                {
                    StickerId = stickerDto.Id
                };
                AddUserSticker(userStickerDto);
            }
        }

        public UserStickerData GetUserStickerData(string stickerId)
        {
            return !userStickerDatas.TryGetValue(stickerId, out UserStickerData data) ? null : data;
        }

        public List<UserStickerDTO> GetUserStickerDTOs()
        {
            return userStickerDatas.Values.Select(data => data.UserStickerDTO.Value).ToList();
        }

        /// <summary>
        /// Sorts by the linked catalog ID, not the dictionary key; records without a catalog link
        /// sort first with an empty ID.
        /// </summary>
        public List<UserStickerData> GetAllUserStickerDataSorted()
        {
            List<UserStickerData> list = userStickerDatas.Values.ToList();
            list.Sort((a, b) =>
            {
                string idA = a.StickerData.Value?.StickerDTO.Value?.Id ?? string.Empty;
                string idB = b.StickerData.Value?.StickerDTO.Value?.Id ?? string.Empty;
                return string.CompareOrdinal(idA, idB);
            });

            return list;
        }

        public bool IsOwned(string stickerId)
        {
            return userStickerDatas.TryGetValue(stickerId, out UserStickerData data) && data.IsOwned.Value;
        }

        public bool IsEquipped(string stickerId)
        {
            return userStickerDatas.TryGetValue(stickerId, out UserStickerData data) && data.IsEquipped.Value;
        }

        /// <summary>
        /// Returns null when no sticker is equipped.
        /// </summary>
        public UserStickerData GetEquippedSticker()
        {
            return userStickerDatas.Values.FirstOrDefault(data => data.IsEquipped.Value);
        }

        /// <summary>
        /// The linked catalog entry is null if the catalog lacks the ID or is not loaded. The DTO
        /// is assigned before SetIsOwned and SetIsEquipped because they write through to it. An
        /// existing record for the ID is replaced, and nothing is saved.
        /// </summary>
        public void AddUserSticker(UserStickerDTO userSticker)
        {
            if (userSticker == null || string.IsNullOrEmpty(userSticker.StickerId))
            {
                return;
            }

            StickerDataController stickerDataController = LocatorService.GetInstance<StickerDataController>();
            StickerData stickerData = stickerDataController?.GetStickerById(userSticker.StickerId);

            UserStickerData userStickerData = new UserStickerData();
            userStickerData.UserStickerDTO.Value = userSticker;
            userStickerData.StickerData.Value = stickerData;
            userStickerData.SetIsOwned(userSticker.IsOwned);
            userStickerData.SetIsEquipped(userSticker.IsEquipped);
            userStickerDatas[userSticker.StickerId] = userStickerData;
        }

        /// <summary>
        /// Unknown IDs are ignored. Only this record is saved, not the whole set.
        /// </summary>
        public void SetOwned(string stickerId, bool isOwned)
        {
            if (!userStickerDatas.TryGetValue(stickerId, out UserStickerData data))
            {
                return;
            }

            data.SetIsOwned(isOwned);
            // An unowned sticker cannot stay equipped.
            if (!isOwned)
            {
                data.SetIsEquipped(false);
            }
            Save(data);
            EventBus<OnUserStickerOwnedChangedEvent>.Raise(new OnUserStickerOwnedChangedEvent(stickerId, isOwned));
        }

        /// <summary>
        /// Unknown or unowned stickers are refused. Every record's flag is rewritten: true for the
        /// chosen one, false for all others. With save set to false, nothing is persisted, but the
        /// event is still raised.
        /// </summary>
        public void EquipSticker(string stickerId, bool save = true)
        {
            if (!userStickerDatas.TryGetValue(stickerId, out UserStickerData data))
            {
                return;
            }

            if (!data.IsOwned.Value)
            {
                return;
            }

            foreach (UserStickerData userStickerData in userStickerDatas.Values)
            {
                userStickerData.SetIsEquipped(userStickerData == data);
            }

            if (save)
            {
                SaveAll();
            }
            EventBus<OnUserStickerEquippedChangedEvent>.Raise(new OnUserStickerEquippedChangedEvent(stickerId));
        }

        /// <summary>
        /// Removes the record from memory and from the store; unknown IDs do nothing.
        /// </summary>
        public void RemoveUserSticker(string stickerId)
        {
            if (!userStickerDatas.ContainsKey(stickerId))
            {
                return;
            }

            userStickerDatas.Remove(stickerId);
            userStickerDataStore.DeleteUserSticker(stickerId);
        }

        public void Save(UserStickerDTO userSticker)
        {
            userStickerDataStore.SaveUserSticker(userSticker);
        }

        public void Save(UserStickerData userStickerData)
        {
            userStickerDataStore.SaveUserSticker(userStickerData.UserStickerDTO.Value);
        }

        /// <summary>
        /// Writes every record's DTO in one call; these are the same objects the flag setters write
        /// through to.
        /// </summary>
        public void SaveAll()
        {
            userStickerDataStore.SaveUserStickers(GetUserStickerDTOs());
        }

        /// <summary>
        /// The store is kept, so a later OnInit reuses it. The release event is raised before the
        /// records are cleared.
        /// </summary>
        public void OnRelease()
        {
            EventBus<OnUserStickerReleaseEvent>.Raise(new OnUserStickerReleaseEvent());
            userStickerDatas.Clear();
            IsInited = false;
        }
    }
}
