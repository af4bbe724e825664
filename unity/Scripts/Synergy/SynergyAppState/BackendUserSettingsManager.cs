/*
 * The login drives the whole flow. Awake waits for SynergyUserState and then watches its login
 * state. The organisation-check step starts LoadSettings, which fills all settings fields in one
 * CallbackAsOne batch and publishes them on the first run. SaveSettings is subscribed to every
 * field, so any later change, whether through the ICallbackHandler methods below or a direct Set,
 * sends the whole settings object back to the backend. The _applying flag keeps the values just
 * read from being written straight back.
 */
using BelvoTo.ContentSystem;
using BelvoTo.InternalBackend;
using BelvoTo.InternalBackend.Analytics;
using Synergy.StateManager;
using UnityEngine;

namespace Synergy.SynergyAppState
{
    /// <summary>
    /// Keeps the user's backend settings: once the sign-in has read the user's organisations it
    /// holds the login in GameSyncWait, reads the user's settings from the backend, publishes them
    /// (SynergyBackendUserSettings) and lets the login go on (InternalUserStateUnpacked). A change,
    /// through the callback handler or set on a field, is written back to the backend.
    /// </summary>
    public class BackendUserSettingsManager : MonoBehaviour, SynergyBackendUserSettings.ICallbackHandler
    {
        private readonly SynergyBackendUserSettings _settings = new SynergyBackendUserSettings();
        private SynergyUserState _userState;
        /// <summary>
        /// True only while LoadSettings applies loaded values; SaveSettings returns at once while
        /// it is set.
        /// </summary>
        private bool _applying;

        private void Awake()
        {
            _settings.CallbackHandler = this;
            // Runs the lambda now if the user state is already published, or once it is; if this
            // manager is destroyed meanwhile, the lambda is not called.
            SynergyStateManager.WaitForSingleton<SynergyUserState>(this, () =>
            {
                _userState = SynergyStateManager.GetSingleton<SynergyUserState>();
                SynergyStateManager.Subscribe(this, OnLoginStateChanged, _userState.UserLoginState);
            });
        }

        private void OnDestroy()
        {
            // Also drops the wait for the user state if it is still open.
            SynergyStateManager.ClearAllSubscriptions(this);
            _settings.UnPublish();
        }

        private void OnLoginStateChanged()
        {
            // Setting GameSyncWait below calls this method again at once, and this check returns
            // from that nested call.
            if (_userState.UserLoginState.Value != SynergyUserState.LoginState.CheckingIfUserHasSingleWorkspaceAndOrganization)
            {
                return;
            }
            _userState.UserLoginState.Set(SynergyUserState.LoginState.GameSyncWait);
            LoadSettings();
        }

        private static BackendConnection Backend => ContentSystemManager.SafeInstance?.StorageManager.GetBackend();

        private async void LoadSettings()
        {
            var (loaded, error) = await Backend.GetUserSettingsAsync();
            if (error != null)
            {
                // The user signs in with the settings' defaults; a change is written back as usual.
                Debug.LogError($"Could not read the user's settings: {error.StatusCode} {error.ErrorText}");
            }
            // A failed or empty read falls back to a fresh UserSettings, so the fields still get
            // values and the login is not left waiting.
            loaded ??= new UserSettings();

            _applying = true;
            SynergyStateManager.CallbackAsOne(() =>
            {
                // A null name is stored as an empty string.
                _settings.UserDisplayName.Set(loaded.UserDisplayName ?? "");
                _settings.LatestWorkspaceId.Set(loaded.LatestWorkspaceId);
                _settings.AvatarSettings.Set(loaded.AvatarSettings);
                _settings.ContentBrowserSettings.Set(loaded.ContentBrowserSettings);
                _settings.EquipmentBrowserSettings.Set(loaded.EquipmentBrowserSettings);
                _settings.UsingInches.Set(loaded.UsingInches);
                _settings.OptedOutOfUnityAnalytics.Set(loaded.OptedOutOfUnityAnalytics);
                // Only the first load publishes and subscribes; a later load only sets the fields,
                // so SaveSettings stays subscribed once. Subscribing here, once every field holds
                // a value, calls SaveSettings right away, and _applying makes that call return.
                if (!_settings.IsPublished)
                {
                    _settings.Publish();
                    SynergyStateManager.Subscribe(this, SaveSettings, _settings.UserDisplayName, _settings.LatestWorkspaceId, _settings.AvatarSettings,
                        _settings.ContentBrowserSettings, _settings.EquipmentBrowserSettings, _settings.UsingInches, _settings.OptedOutOfUnityAnalytics);
                }
            });
            // Cleared only after CallbackAsOne returns, because the SaveSettings calls queued by
            // the batch run as it ends and must still see _applying set.
            _applying = false;

            // Runs whether or not the read succeeded.
            _userState.CallbackHandler.InternalUserStateUnpacked();
        }

        private async void SaveSettings()
        {
            // This check runs before the first await, so it sees _applying as it is at the moment
            // of the change.
            if (_applying || Backend == null)
            {
                return;
            }
            var error = await Backend.SaveUserSettingsAsync(new UserSettings
            {
                UserDisplayName = _settings.UserDisplayName.Value,
                LatestWorkspaceId = _settings.LatestWorkspaceId.Value,
                AvatarSettings = _settings.AvatarSettings.Value,
                ContentBrowserSettings = _settings.ContentBrowserSettings.Value,
                EquipmentBrowserSettings = _settings.EquipmentBrowserSettings.Value,
                UsingInches = _settings.UsingInches.Value,
                OptedOutOfUnityAnalytics = _settings.OptedOutOfUnityAnalytics.Value,
            });
            if (error != null)
            {
                Debug.LogError($"Could not save the user's settings: {error.StatusCode} {error.ErrorText}");
            }
        }

        void SynergyBackendUserSettings.ICallbackHandler.InternalSetLatestWorkspaceId(string workspaceId)
        {
            _settings.LatestWorkspaceId.Set(workspaceId);
        }

        void SynergyBackendUserSettings.ICallbackHandler.UserSetDisplayName(string displayName)
        {
            _settings.UserDisplayName.Set(displayName);
        }

        void SynergyBackendUserSettings.ICallbackHandler.SetOptOutAnalytics(bool optOut)
        {
            _settings.OptedOutOfUnityAnalytics.Set(optOut);
        }

        // The browsers hand back the object they changed, so the change is told even for the same object.
        void SynergyBackendUserSettings.ICallbackHandler.UserSetContentBrowserSettings(ContentBrowserSetting settings)
        {
            _settings.ContentBrowserSettings.Set(settings, true);
        }

        void SynergyBackendUserSettings.ICallbackHandler.UserSetEquipmentBrowserSettings(ContentBrowserSetting settings)
        {
            _settings.EquipmentBrowserSettings.Set(settings, true);
        }

        void SynergyBackendUserSettings.ICallbackHandler.UserSetUsingInches(bool usingInches)
        {
            _settings.UsingInches.Set(usingInches);
        }
    }
}
