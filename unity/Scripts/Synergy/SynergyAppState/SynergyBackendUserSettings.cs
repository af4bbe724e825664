/*
 * Mirrors the user's saved backend settings as state fields that start empty, null or false. The
 * UI changes them only through the handler, whose setters each cover one field; the avatar
 * settings have no setter here.
 */
using BelvoTo.InternalBackend;
using BelvoTo.InternalBackend.Analytics;
using Synergy.StateManager;

namespace Synergy.SynergyAppState
{
    /// <summary>
    /// The user's settings the backend keeps between sessions (display name, avatar, browser
    /// settings, units, analytics choice); changed through its CallbackHandler, which saves them.
    /// </summary>
    public class SynergyBackendUserSettings : StateHolder<SynergyBackendUserSettings>
    {
        public interface ICallbackHandler
        {
            /// <summary>
            /// Records the last workspace the user selected; LatestWorkspaceId stays null until
            /// this is called.
            /// </summary>
            void InternalSetLatestWorkspaceId(string workspaceId);
            void UserSetDisplayName(string displayName);
            void SetOptOutAnalytics(bool optOut);
            void UserSetContentBrowserSettings(ContentBrowserSetting settings);
            void UserSetEquipmentBrowserSettings(ContentBrowserSetting settings);
            void UserSetUsingInches(bool usingInches);
        }

        public ICallbackHandler CallbackHandler;

        public StateField<string> UserDisplayName = new StateField<string>("", nameof(UserDisplayName));
        public StateField<string> LatestWorkspaceId = new StateField<string>(null);
        public StateField<AvatarSettings> AvatarSettings = new StateField<AvatarSettings>(null);
        /// <summary>
        /// The content and equipment browsers keep separate settings of the same type, each null
        /// until set.
        /// </summary>
        public StateField<ContentBrowserSetting> ContentBrowserSettings = new StateField<ContentBrowserSetting>(null);
        public StateField<ContentBrowserSetting> EquipmentBrowserSettings = new StateField<ContentBrowserSetting>(null);
        public StateField<bool> UsingInches = new StateField<bool>(false);
        /// <summary>
        /// Changed through SetOptOutAnalytics; true means the user opted out.
        /// </summary>
        public StateField<bool> OptedOutOfUnityAnalytics = new StateField<bool>(false);
    }
}
