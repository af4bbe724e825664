using BelvoTo.Utilities;

namespace BelvoTo.InternalBackend
{
    /// <summary>
    /// What the app uses where there is no backend to ask: offline, the user name shown and the
    /// content environment the app's content comes from; and the local player's avatar settings
    /// as they are being worn.
    /// </summary>
    public class CurrentPlayerSettings : MonoSingleton<CurrentPlayerSettings>
    {
        public const string OfflineModeUserLoginName = "Offline user";
        public const string OfflineModeBackupEnv = "production";

        public AvatarSettings AvatarSettings { get; set; } = new AvatarSettings();
    }
}
