/*
 * Keeps the player profile in memory, persists it through UserProfileDataService, and mirrors the
 * username into an observable for listeners. OnInit loads the profile, fills in a missing user id
 * and first-use time, saves, raises the init event, and only then sets IsInited. The setters check
 * their input, change one field, then save the whole profile and raise the changed event through
 * SaveAndRaiseChanged. DeleteAll and OnRelease both reset the in-memory profile, but only
 * DeleteAll regenerates the id and first-use time, and it does so without saving.
 */
using System;
using JalleVik.Core.Common;
using UnityEngine;

namespace JalleVik.CoreSystems.UserProfile
{
    public class UserProfileDataController
    {
        /// <summary>
        /// Usernames are trimmed and then cut to this many characters.
        /// </summary>
        private const int MAX_USERNAME_LENGTH = 8;

        private UserProfileData userProfileData = new();
        private UserProfileDataService userProfileDataService;
        /// <summary>
        /// Updated by OnInit, SetUserProfileData and SetUsername only, so after DeleteAll or
        /// OnRelease it still holds the previous name.
        /// </summary>
        private ObservableVariable<string> usernameObservable = new();

        // events
        private OnUserProfileDataInitializeEvent onUserProfileDataInitedEvent;
        private OnUserProfileDataReleaseEvent onUserProfileDataReleaseEvent;
        private OnUserProfileDataChangedEvent onUserProfileDataChangedEvent;

        public UserProfileData UserProfileData => userProfileData;
        public bool IsInited { get; private set; }
        public ObservableVariable<string> UsernameObservable => usernameObservable;

        public UserProfileDataController()
        {
            this.userProfileDataService = new UserProfileDataService();
        }

        public UserProfileDataController(UserProfileDataService service)
        {
            this.userProfileDataService = service;
        }

        public void OnInit()
        {
            // When nothing is stored, the service returns a new profile, so a first run starts as
            // "Player" with an empty id.
            this.userProfileData = this.userProfileDataService.LoadUserProfileData();
            usernameObservable.Value = userProfileData.Username;

            // Filled in before the save, so a generated id and first-use time are stored on the
            // first run and reused on later runs.
            EnsureUserId();
            EnsureFirstUsedAt();
            SaveAll();

            // Raised before IsInited is set, so handlers still see it as false.
            EventBus<OnUserProfileDataInitializeEvent>.Raise(onUserProfileDataInitedEvent);

            Debug.Log($"[UserProfileDataController] Loaded | SUCCESS");

            IsInited = true;
        }

        public UserProfileData GetUserProfileData()
        {
            return this.userProfileData;
        }

        public void SaveAll()
        {
            this.userProfileDataService.SaveUserProfileData(this.userProfileData);
        }

        /// <summary>
        /// A null profile is ignored. Otherwise the profile is replaced, missing id and time are
        /// filled, and the profile is saved and announced.
        /// </summary>
        public void SetUserProfileData(UserProfileData data)
        {
            if (data == null)
            {
                return;
            }

            this.userProfileData = data;
            usernameObservable.Value = userProfileData.Username;
            EnsureUserId();
            EnsureFirstUsedAt();
            SaveAndRaiseChanged();
        }

        public string GetUsername()
        {
            return userProfileData.Username;
        }

        public string GetUserId()
        {
            return userProfileData.UserId;
        }

        public long GetFirstUsedAtUnix()
        {
            return userProfileData.FirstUsedAtUnix;
        }

        /// <summary>
        /// Gives an empty string for a timestamp of zero or less.
        /// </summary>
        public string GetFirstUsedDate()
        {
            return FormatDate(userProfileData.FirstUsedAtUnix);
        }

        public bool GetIsVip()
        {
            return userProfileData.IsVip;
        }

        /// <summary>
        /// Null or empty input is ignored, but whitespace-only input passes this check and trims to
        /// an empty name. For example, "  Alexander  " trims to 9 characters and is cut to
        /// "Alexande".
        /// </summary>
        public void SetUsername(string username)
        {
            if (string.IsNullOrEmpty(username))
            {
                return;
            }

            username = ClampUsername(username);
            userProfileData.Username = username;
            usernameObservable.Value = username;
            SaveAndRaiseChanged();
        }

        /// <summary>
        /// Null or empty input is ignored; no other format check is made.
        /// </summary>
        public void SetUserId(string userId)
        {
            if (string.IsNullOrEmpty(userId))
            {
                return;
            }

            userProfileData.UserId = userId;
            SaveAndRaiseChanged();
        }

        public void SetIsVip(bool isVip)
        {
            userProfileData.IsVip = isVip;
            SaveAndRaiseChanged();
        }

        /// <summary>
        /// Storage is wiped, and the fresh profile gets a new id and the current time in memory
        /// only. Nothing is saved until the next save, but the changed event is still raised.
        /// </summary>
        public void DeleteAll()
        {
            this.userProfileDataService.DeleteAll();
            this.userProfileData = new UserProfileData();
            EnsureUserId();
            EnsureFirstUsedAt();
            EventBus<OnUserProfileDataChangedEvent>.Raise(onUserProfileDataChangedEvent);
        }

        private void EnsureUserId()
        {
            if (!string.IsNullOrEmpty(userProfileData.UserId))
            {
                return;
            }

            // The "N" format gives 32 hex digits with no hyphens.
            userProfileData.UserId = Guid.NewGuid().ToString("N");
        }

        /// <summary>
        /// Set only when the value is zero or negative, as UTC Unix seconds.
        /// </summary>
        private void EnsureFirstUsedAt()
        {
            if (userProfileData.FirstUsedAtUnix > 0)
            {
                return;
            }

            userProfileData.FirstUsedAtUnix = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
        }

        /// <summary>
        /// Length is counted in UTF-16 chars after trimming.
        /// </summary>
        private static string ClampUsername(string username)
        {
            username = username.Trim();

            if (username.Length <= MAX_USERNAME_LENGTH)
            {
                return username;
            }

            return username.Substring(0, MAX_USERNAME_LENGTH);
        }

        private static string FormatDate(long unixSeconds)
        {
            if (unixSeconds <= 0)
            {
                return string.Empty;
            }

            // Converted to the device's local time zone, so the same timestamp can show a
            // different day on another device.
            var date = DateTimeOffset.FromUnixTimeSeconds(unixSeconds).ToLocalTime();
            return date.ToString("dd/MM/yyyy");
        }

        /// <summary>
        /// Saves first, so event handlers run after the new values are stored.
        /// </summary>
        private void SaveAndRaiseChanged()
        {
            SaveAll();
            EventBus<OnUserProfileDataChangedEvent>.Raise(onUserProfileDataChangedEvent);
        }

        public void OnRelease()
        {
            // Raised while the profile is still loaded; the username observable is not reset
            // afterwards.
            EventBus<OnUserProfileDataReleaseEvent>.Raise(onUserProfileDataReleaseEvent);

            this.userProfileDataService.OnRelease();
            this.userProfileData = new UserProfileData();
            IsInited = false;
        }
    }
}
