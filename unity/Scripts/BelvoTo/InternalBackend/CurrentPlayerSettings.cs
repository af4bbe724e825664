namespace BelvoTo.InternalBackend
{
    /// <summary>
    /// What the app uses where there is no backend to ask: offline, the user name shown and the
    /// content environment the app's content comes from.
    /// </summary>
    public static class CurrentPlayerSettings
    {
        public const string OfflineModeUserLoginName = "Offline user";
        public const string OfflineModeBackupEnv = "production";
    }
}
