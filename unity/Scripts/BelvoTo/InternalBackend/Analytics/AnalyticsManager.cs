namespace BelvoTo.InternalBackend.Analytics
{
    /// <summary>
    /// Whether analytics events can go to the cloud: not in offline mode, and only once the
    /// version check has told the app where the backend is.
    /// </summary>
    public static class AnalyticsManager
    {
        public static bool Offline { get; set; }
        public static bool DidCheckVersion { get; set; }
    }
}
