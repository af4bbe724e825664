using BelvoTo.InternalBackend.Analytics;

namespace BelvoTo.InternalBackend
{
    /// <summary>
    /// The signed-in user's settings as the backend keeps them between sessions (read after the
    /// sign-in, written back when one changes).
    /// </summary>
    public class UserSettings
    {
        public string UserDisplayName;
        public string LatestWorkspaceId;
        public AvatarSettings AvatarSettings;
        public ContentBrowserSetting ContentBrowserSettings;
        public ContentBrowserSetting EquipmentBrowserSettings;
        public bool UsingInches;
        public bool OptedOutOfUnityAnalytics;
    }
}
