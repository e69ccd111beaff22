/*
 * Serializable player profile: display name, id, first-use time in Unix seconds and VIP flag.
 */
using System;
using UnityEngine;

namespace JalleVik.CoreSystems.UserProfile
{
    [Serializable]
    public class UserProfileData
    {
        public string Username = "Player";
        public string UserId = string.Empty;
        public long FirstUsedAtUnix;
        public bool IsVip;
    }
}
