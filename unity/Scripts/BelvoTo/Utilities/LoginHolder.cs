/*
 * Each value sits under its own player-prefs key. The string setters go through SetOrDelete, which
 * deletes the key for a null or empty value and saves at once. A cleared value therefore reads
 * back as the getter's default ("", Unknown or null), the same as one never set. The login type is
 * kept as its enum number and the expiry as a round-trip "o" string.
 */
using System;
using System.Globalization;
using Synergy.SynergyAppState;
using UnityEngine;

namespace BelvoTo.Utilities
{
    /// <summary>
    /// What the app keeps of the last sign-in between runs, in the player prefs: the user name, how they signed
    /// in, the scope asked for, and the refresh token with its expiry (null or empty when there is none).
    /// </summary>
    public static class LoginHolder
    {
        /// <summary>
        /// Values from earlier runs are found only under these exact strings; renaming a key makes
        /// the app read the default instead.
        /// </summary>
        private const string UsernameKey = "Login_Username";
        private const string LoginTypeKey = "Login_Type";
        private const string ScopeKey = "Login_Scope";
        private const string RefreshTokenKey = "Login_RefreshToken";
        private const string RefreshTokenExpirationKey = "Login_RefreshTokenExpiration";

        public static string GetUsername() => PlayerPrefs.GetString(UsernameKey, "");

        public static void SetUsername(string username) => SetOrDelete(UsernameKey, username);

        public static SynergyUserState.UserLoginType GetLoginType()
        {
            // A stored number that matches no enum member comes back cast as it is, not as
            // Unknown.
            return (SynergyUserState.UserLoginType)PlayerPrefs.GetInt(LoginTypeKey, (int)SynergyUserState.UserLoginType.Unknown);
        }

        public static void SetLoginType(SynergyUserState.UserLoginType loginType)
        {
            PlayerPrefs.SetInt(LoginTypeKey, (int)loginType);
            PlayerPrefs.Save();
        }

        public static string GetScope() => PlayerPrefs.GetString(ScopeKey, "");

        public static void SetScope(string scope) => SetOrDelete(ScopeKey, scope);

        public static string GetRefreshToken() => PlayerPrefs.GetString(RefreshTokenKey, "");

        public static void SetRefreshToken(string refreshToken) => SetOrDelete(RefreshTokenKey, refreshToken);

        public static DateTime? GetRefreshTokenExpirationDate()
        {
            string stored = PlayerPrefs.GetString(RefreshTokenExpirationKey, "");
            // RoundtripKind keeps the Kind that the "o" string records, so a UTC time saved with a
            // trailing Z reads back as UTC; a missing or unparsable string gives null.
            return DateTime.TryParse(stored, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind, out DateTime date) ? date : null;
        }

        public static void SetRefreshTokenExpirationDate(DateTime? expiration)
        {
            SetOrDelete(RefreshTokenExpirationKey, expiration?.ToString("o", CultureInfo.InvariantCulture));
        }

        private static void SetOrDelete(string key, string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                PlayerPrefs.DeleteKey(key);
            }
            else
            {
                PlayerPrefs.SetString(key, value);
            }
            PlayerPrefs.Save();
        }
    }
}
