/*
 * Handles entry into the app from a deep link URL, command-line arguments or a persisted offline
 * mode. Awake hooks Unity's deepLinkActivated event and, when online, checks the launch URL, or
 * the editor QR URL inside the editor. Online links are handed to CMDLineParamManager's deep-link
 * flow. Offline links are decoded here and matched against locally listed content spaces. Offline
 * mode lives in PlayerPrefs as a 0/1 switch plus a JSON workspace record, and static helpers write
 * it into SynergyUserState. _getDeepLinkResultTask is shared by the online and offline paths, so a
 * link arriving while one is processed awaits the running flow instead of starting another.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Common.CVI;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using Pelberia.Common.Multiplayer;
using Synergy.Modules.PopupSystem;
using Synergy.StateManager;
using Synergy.SynergyAppState;
using UnityEngine;
using BelvoTo.ContentSystem;
using BelvoTo.InternalBackend;
using BelvoTo.InternalBackend.Analytics;
using BelvoTo.UnityUtil;
using BelvoTo.Utilities;
using static CMDLineParamManager;

namespace BelvoTo.Synergy.Shared.DeepLink
{
    /// <summary>
    /// Awake reads CMDLineParamManager with GetComponent, so that component must sit on the same
    /// GameObject.
    /// </summary>
    public class SpecialStateEntryPoint : MonoSingleton<SpecialStateEntryPoint>
    {
        /// <summary>
        /// Written to PlayerPrefs as JSON by EnterOfflineMode. Read back by
        /// GetOfflineModeWorkspaceAccess to rebuild the workspace used while offline.
        /// </summary>
        [System.Serializable]
        class OfflineModeInfo
        {
            public string OrganizationId;
            public string WorkspaceId;
            public string WorkspaceDisplayName;
        }

        private CMDLineParamManager _cmdLineManager;
        private const string AutolaunchPrefix = "sxr://";
        private const string AutoTestPrefix = "runtest";
        /// <summary>
        /// Written by CheckForDeepLink, CheckForCommandLineParams and OnDeepLinkActivated. Read by
        /// RunAutolaunch and DoPerformOfflineModeAutolaunch, so whichever check ran last decides
        /// which URL is used.
        /// </summary>
        private string _autolaunchUrl;
        private string _autoTestLaunchUrl;
        private const string OfflineModePref = "sxr_offline_mode_switch";
        private const string OfflineModeInfoPref = "sxr_offline_mode_info";

        [Header("Autolaunch Debugger - Fill out only one")]
        [SerializeField] private bool _runAutolaunchEditorTest;
        [SerializeField] private string _editorAutolaunchUrl;
        [SerializeField] private string _editorQrCodeUrl;

        public event System.Action<LaunchArguments> OnReadyToLaunchIntoSpace;
        /// <summary>
        /// Set by PrepExitOfflineMode and consumed by OnUserLoginStateChanged. Without it, an
        /// ordinary LoginFailedOffline would not wipe the offline cache.
        /// </summary>
        private bool _attemptEscapeOfflineMode;

        private string _pendingDeepLink;

        private SynergyUserState _userState;

        private SynergySessionState _sessionState;

        // Used to ensure we only execute deep link flow once, and also have a reference to the task executing it so we can check if it's still running
        private Task _getDeepLinkResultTask;

        /// <summary>
        /// ActivateDeepLinkFlow is started without being awaited, so Awake goes straight on to
        /// fetching the user and session states. The offline waits inside it depend on _userState,
        /// which is assigned further down here.
        /// </summary>
        private async void Awake()
        {
            _cmdLineManager = GetComponent<CMDLineParamManager>();
            _cmdLineManager.SetPrefix(AutolaunchPrefix, AutoTestPrefix);
            Application.deepLinkActivated += OnDeepLinkActivated;

            if (!IsOfflineMode())
                ActivateDeepLinkFlow();

            // Highly unlikely we have a pending deep link here, but leaving this here just in case.
            if (!string.IsNullOrEmpty(_pendingDeepLink))
            {
                OnDeepLinkActivated(_pendingDeepLink);
                _pendingDeepLink = null;
            }

            _userState = await SynergyStateManager.GetSingletonAsync<SynergyUserState>(this);
            // Subscribed with this as owner, so OnDestroy's ClearAllSubscriptions(this) removes
            // it.
            _userState.UserLoginState.Subscribe(this, OnUserLoginStateChanged);

            _sessionState = await SynergyStateManager.GetSingletonAsync<SynergySessionState>(this);
        }

        private async Task ActivateDeepLinkFlow()
        {
            // In the editor the flow continues only when _editorQrCodeUrl is set. In a build it
            // continues only when Application.absoluteURL is non-empty, and CheckForDeepLink then
            // also stores that URL in _autolaunchUrl.
            if (Application.isEditor ? string.IsNullOrEmpty(_editorQrCodeUrl) : CheckForDeepLink() == false)
                return;

            if (IsOfflineMode())
            {
                // wait for conditions to LogIn
                await WaitForOfflineModeConditions();
            }

            if (Application.isEditor)
            {
                OnDeepLinkActivated(_editorQrCodeUrl);
                return;
            }
            // Used to activate an existing session
            OnDeepLinkActivated(Application.absoluteURL);
        }

        /// <summary>
        /// Has the side effect of overwriting _autolaunchUrl with the launch URL whenever one
        /// exists.
        /// </summary>
        private bool CheckForDeepLink()
        {
            if (!string.IsNullOrEmpty(Application.absoluteURL))
            {
                _autolaunchUrl = Application.absoluteURL;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Scans every argument, including the executable path at index 0, and logs each one up to
        /// the first match. The first argument starting with the autolaunch prefix, ignoring case,
        /// becomes _autolaunchUrl.
        /// </summary>
        public bool CheckForCommandLineParams()
        {
            string[] args = System.Environment.GetCommandLineArgs();
            for (int i = 0; i < args.Length; i++)
            {
                // Log the command
                Debug.Log("[Training Launcher] Param - " + args[i]);
                // Check if it's the command for starting SynergyXR
                if (args[i].StartsWith(AutolaunchPrefix, System.StringComparison.OrdinalIgnoreCase))
                {
                    _autolaunchUrl = args[i];
                    return true;
                }
            }
            return false;
        }


        /// <summary>
        /// Same scan as CheckForCommandLineParams, but for the auto-test prefix, storing the match
        /// in _autoTestLaunchUrl.
        /// </summary>
        public bool CheckForAutoTestParams()
        {
            string[] args = System.Environment.GetCommandLineArgs();
            for (int i = 0; i < args.Length; i++)
            {
                // Log the command
                Debug.Log("[Training Launcher] Param - " + args[i]);
                // Check if it's the command for running an auto test
                if (args[i].StartsWith(AutoTestPrefix, System.StringComparison.OrdinalIgnoreCase))
                {
                    _autoTestLaunchUrl = args[i];
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// The pref defaults to 0 (online), and any non-zero value counts as offline.
        /// </summary>
        public bool IsOfflineMode()
        {
            return System.Convert.ToBoolean(PlayerPrefs.GetInt(OfflineModePref, 0));
        }

        // When you call this, if an AutolaunchURL was found for this scene
        //  the system will leave the current space and join the new one
        public void RunAutolaunch()
        {
            _cmdLineManager.LaunchCommandLineFlow(_autolaunchUrl, AutolaunchPrefix);
        }

        public void RunAutoTestMode()
        {
            _cmdLineManager.LaunchCommandLineFlow(_autoTestLaunchUrl, AutoTestPrefix);
        }

        /// <summary>
        /// Builds a fixed low-privilege WorkspaceAccess: no role, no builder rights, no auto-join
        /// space, not in training. Only the ids and display name come from the stored record. When
        /// nothing is stored, the JSON "{}" is parsed instead.
        /// </summary>
        public static WorkspaceAccess GetOfflineModeWorkspaceAccess()
        {
            var storedInfo = JsonHelper.FromJson<OfflineModeInfo>(PlayerPrefs.GetString(OfflineModeInfoPref, "{}"));

            return new WorkspaceAccess
            {
                OrganizationId = storedInfo.OrganizationId,
                WorkspaceId = storedInfo.WorkspaceId,
                WorkspaceDisplayName = storedInfo.WorkspaceDisplayName,
                Role = SynergyRole.None,
                AutoJoinSpace = "",
                IsBuilder = false,
                StartInTraining = false
            };
        }

        /// <summary>
        /// Puts the user state into the logged-in-offline landing flow under the stored workspace.
        /// The login name is then copied into persistent analytics entries, so later events carry
        /// the offline identity.
        /// </summary>
        public static void SetupOfflineMode(SynergyUserState userState)
        {
            var offlineModeWS = GetOfflineModeWorkspaceAccess();

            userState.OfflineMode.Set(true);
            userState.UserLoginState.Set(SynergyUserState.LoginState.LoggedInOffline);
            userState.UserLoginName.Set(CurrentPlayerSettings.OfflineModeUserLoginName, false);
            userState.SelectedWorkSpace.Set(offlineModeWS);

            userState.UserIntroSubState.Set(SynergyUserState.IntroSubState.Landing);
            userState.UserFlowState.Set(SynergyUserState.FlowState.Idle);

            // Offline there is no version check to fill VersionResponse, so only quickARAdressable
            // is filled, from CurrentPlayerSettings.
            var backupInfo = new VersionResponse {quickARAdressable = CurrentPlayerSettings.OfflineModeBackupEnv};
            userState.VersionResponse.Set(backupInfo, false);

            BaseAnalyticsEvent.AddPersistentEntry("SynergyLoginId", userState.UserLoginName.Value);
            BaseAnalyticsEvent.AddPersistentEntry("Workspace_OrganizationId", offlineModeWS.OrganizationId);
            BaseAnalyticsEvent.AddPersistentEntry("Workspace_WorkspaceId", offlineModeWS.WorkspaceId);
            BaseAnalyticsEvent.AddPersistentEntry("Workspace_Role", offlineModeWS.Role.ToString());
        }

        /// <summary>
        /// Undoes SetupOfflineMode's state. It clears the selected workspace and resets the intro
        /// and flow states to their enum defaults, so the user picks a workspace again.
        /// </summary>
        public static void SetupOnlineMode(SynergyUserState userState)
        {
            userState.OfflineMode.Set(false);
            ContentSpaceManager.Instance.StorageManager.SetOnlineMode();
            userState.SelectedWorkSpace.Set(null);
            userState.UserIntroSubState.Set(default(SynergyUserState.IntroSubState));
            userState.UserFlowState.Set(default(SynergyUserState.FlowState));
        }

        /// <summary>
        /// Requires SelectedWorkSpace to hold a value. The prefs are saved before logout so the
        /// switch and workspace survive a restart, and SetupOfflineMode then reads the workspace
        /// back from those prefs.
        /// </summary>
        public void EnterOfflineMode()
        {
            var storedInfo = new OfflineModeInfo
            {
                OrganizationId = _userState.SelectedWorkSpace.Value.OrganizationId,
                WorkspaceId = _userState.SelectedWorkSpace.Value.WorkspaceId,
                WorkspaceDisplayName = _userState.SelectedWorkSpace.Value.WorkspaceDisplayName
            };

            var json = JsonHelper.ToJson(storedInfo, false, TypeNameHandling.Auto, NullValueHandling.Include);

            PlayerPrefs.SetString(OfflineModeInfoPref, json);
            PlayerPrefs.SetInt(OfflineModePref, 1);
            PlayerPrefs.Save();

            _userState.UserFlowState.Set(SynergyUserState.FlowState.WorkspaceChange, false);
            _userState.CallbackHandler.UserLogout();

            SetupOfflineMode(_userState);
        }

        /// <summary>
        /// Only begins the exit. It logs out and retries the version check with the network flow
        /// broken; the expected LoginFailedOffline state is handled in OnUserLoginStateChanged.
        /// </summary>
        public void PrepExitOfflineMode()
        {
            _attemptEscapeOfflineMode = true;
            _userState.UserLoginName.Set("", false);
            _userState.UserFlowState.Set(SynergyUserState.FlowState.BreakNetworkConnection, false);
            _userState.CallbackHandler.UserLogout();
            _userState.CallbackHandler.UserRequestVersionCheckRetry(true);

            // Wait till a connection is failed
            // then the Login state will be Failed and we catch the state change here.
        }

        /// <summary>
        /// Acts once per PrepExitOfflineMode call, because the flag is cleared after
        /// DoExitOfflineMode runs.
        /// </summary>
        private void OnUserLoginStateChanged()
        {
            if (_attemptEscapeOfflineMode && _userState.UserLoginState.Value == SynergyUserState.LoginState.LoginFailedOffline)
            {
                DoExitOfflineMode();
                _attemptEscapeOfflineMode = false;
            }
        }

        /// <summary>
        /// Deletes cached offline content and sets the pref to online. Unlike SetupOnlineMode, it
        /// leaves the user state as it is.
        /// </summary>
        private void DoExitOfflineMode()
        {
            // Clear offline mode content
            ContentSpaceManager.Instance.StorageManager.DeleteOfflineCache();

            PlayerPrefs.SetInt(OfflineModePref, 0);
            PlayerPrefs.Save();
        }

        /// <summary>
        /// After the offline conditions hold, it autolaunches when a command-line argument or
        /// launch URL exists. Otherwise it joins the only cached space when exactly one exists, and
        /// does nothing for zero or several.
        /// </summary>
        public async Task CheckOfflineAutoLaunch()
        {
            await WaitForOfflineModeConditions();

            ContentSpaceManager.Instance.ListAllContentSpaces(offlineSpaces =>
            {
                if (CheckForCommandLineParams() || CheckForDeepLink())
                {
                    PerformOfflineModeAutolaunch(offlineSpaces);
                }
                // Fallback to joining first space
                else if (offlineSpaces.Count == 1)
                {
                    var space = offlineSpaces.First();
                    _sessionState.CallbackHandler.StartExistingContentSpaceSession(space);
                }
            });
        }

        /// <summary>
        /// Reuses a flow that is still running instead of starting a second one. Errors are logged,
        /// not rethrown, and the shared task field is cleared when done.
        /// </summary>
        private async Task PerformOfflineModeAutolaunch(List<BackendFileInfo> offlineSpaces)
        {
            try
            {
                if (_getDeepLinkResultTask != null && !_getDeepLinkResultTask.IsCompleted)
                {
                    Debug.Log("[DEEPLINK] Deeplink flow is already running. Wait for it to complete.");
                }
                else
                {
                    // DoPerformOfflineModeAutolaunch can activate differently depending on context (from QrCode, URL, etc). So we save its Task so it can be waited on by OnDeepLinkActivated if necessary.
                    _getDeepLinkResultTask = DoPerformOfflineModeAutolaunch(offlineSpaces);
                }
                await _getDeepLinkResultTask;
                Debug.Log("[Deeplink] Deeplink completed successfully");
            }
            catch (System.Exception ex)
            {
                Debug.LogError("[Deeplink] Error processing link with Exception: " + ex.Message);
            }
            finally
            {
                _getDeepLinkResultTask = null;
            }
        }

        /// <summary>
        /// Copies _autolaunchUrl before the two checks below, because they may overwrite it.
        /// </summary>
        private async Task DoPerformOfflineModeAutolaunch(List<BackendFileInfo> offlineSpaces)
        {
            var requestedUrl = _autolaunchUrl;
            var useCmdLine = CheckForCommandLineParams();
            var useDeepLink = CheckForDeepLink();
            // Keeps a URL stored by OnDeepLinkActivated when no launch URL exists. For example,
            // with link "L" and no command-line match, useDeepLink becomes true and "L" is
            // decoded. If the command-line match equals the copied URL, it stays on the
            // command-line path.
            if (!useDeepLink && !string.IsNullOrEmpty(requestedUrl) && (!useCmdLine || requestedUrl != _autolaunchUrl))
            {
                _autolaunchUrl = requestedUrl;
                useCmdLine = false;
                useDeepLink = true;
            }

            LaunchArguments launchArgs = null;
            if (useCmdLine)
                launchArgs = _cmdLineManager.DecodeCommandLineArgs(_autolaunchUrl);

            // When both checks succeed, the deep-link decoding runs second and overwrites the
            // command-line result.
            if (useDeepLink)
                launchArgs = await _cmdLineManager.DecodeDeepLinkArgs(_autolaunchUrl);

            // Both a space id and a workspace id are needed to match offline content; otherwise
            // the link is ignored without a popup.
            if (launchArgs == null || string.IsNullOrEmpty(launchArgs.SpaceId) || string.IsNullOrEmpty(launchArgs.WorkspaceId))
                return;

            var offlineWorkspace = GetOfflineModeWorkspaceAccess();
            // Offline only the single stored workspace is reachable, so any other workspace id is
            // rejected with an error popup.
            if (offlineWorkspace.WorkspaceId != launchArgs.WorkspaceId)
            {
                // Show an error popup and wait until the Ok button is tapped.
                var requestWorkSpacePopup = new RequestPopupSettings
                {
                    Header = "Error",
                    Message = "You do not have access to this space.",
                    MessageType = PopupManager.MessageType.ErrorAlert,
                    Buttons = new List<PopupButton>
                    {
                        new PopupButton("Ok"),
                    }
                };
                await PopupManager.Instance.CallRequestPopupAsync(requestWorkSpacePopup);
                return;
            }

            // Joins the first cached space whose id equals the requested one. With no match, the
            // same error popup as for a foreign workspace is shown.
            foreach (var space in offlineSpaces)
            {
                if (space.id == launchArgs.SpaceId)
                {
                    await JoinOfflineSpace(space);
                    return;
                }
            }

            // Same message as for a foreign workspace when the space isn't in the local cache
            var requestSpacePopup = new RequestPopupSettings
            {
                Header = "Error",
                Message = "You do not have access to this space.",
                MessageType = PopupManager.MessageType.ErrorAlert,
                Buttons = new List<PopupButton>
                    {
                        new PopupButton("Ok"),
                    }
            };
            await PopupManager.Instance.CallRequestPopupAsync(requestSpacePopup);
        }

        /// <summary>
        /// If already in a room, it leaves and waits until the connection drops back to the master
        /// server, then pauses 2 s. It pauses another 2 s after starting the session.
        /// </summary>
        private async Task JoinOfflineSpace(BackendFileInfo offlineSpace)
        {
            if (_userState.ConnectionState?.Value == SynergyUserState.NetworkState.ConnectedToRoom)
            {
                Debug.Log("[Training Launcher] Leaving current session");
                _sessionState.CallbackHandler.LeaveCurrentSpace();
                // wait until session leaved
                await TaskUtil.WaitForCondition(() =>
                    _userState.ConnectionState.Value == SynergyUserState.NetworkState.ConnectedToMasterServer);
                await Task.Delay(2000);
            }

            _sessionState.CallbackHandler.StartExistingContentSpaceSession(offlineSpace);
            await Task.Delay(2000);
        }

        /// <summary>
        /// Waits for the platform and user states to exist and for _userState to be assigned. It
        /// then waits for offline login, an idle flow, a connection to the master server or beyond,
        /// and a connected Photon state.
        /// </summary>
        private async Task WaitForOfflineModeConditions()
        {
            // Wait till UserState ready (it's Singleton async getter so assume exist)
            await SynergyStateManager.GetSingletonAsync<PlatformState>(this);
            await SynergyStateManager.GetSingletonAsync<SynergyUserState>(this);

            //Sometimes were hitting this before our usersate is created
            await TaskUtil.WaitForCondition(() => _userState != null);

            await TaskUtil.WaitForCondition(() => _userState.UserLoginState.Value == SynergyUserState.LoginState.LoggedInOffline);
            await TaskUtil.WaitForCondition(() => _userState.UserFlowState.Value == SynergyUserState.FlowState.Idle);
            // The >= comparison depends on the NetworkState enum order, so ConnectedToRoom also
            // satisfies it.
            await TaskUtil.WaitForCondition(() => _userState.ConnectionState.Value >= SynergyUserState.NetworkState.ConnectedToMasterServer);
            await TaskUtil.WaitForCondition(() => _userState.PhotonState.Value == SynergyUserState.PhotonConnectionState.Connected);

            // Checked again because the login state can change during the earlier waits. The flow
            // only continues if the app is still logged in offline.
            await TaskUtil.WaitForCondition(() => _userState.UserLoginState.Value == SynergyUserState.LoginState.LoggedInOffline);
        }
        
        /// <summary>
        /// Unhooks the static Unity event and every state subscription held under this object.
        /// </summary>
        public override void OnDestroy()
        {
            base.OnDestroy();
            Application.deepLinkActivated -= OnDeepLinkActivated;
            SynergyStateManager.ClearAllSubscriptions(this);
        }

        /// <summary>
        /// Offline, the link is stored as _autolaunchUrl and resolved against the cached spaces
        /// once the conditions hold. Online, it goes straight to the deep-link flow.
        /// </summary>
        private async void OnDeepLinkActivated(string link)
        {
            if (IsOfflineMode())
            {
                _autolaunchUrl = link; // full url to a space
                await WaitForOfflineModeConditions();
                ContentSpaceManager.Instance.ListAllContentSpaces(offlineModeSpaces =>
                {
                    PerformOfflineModeAutolaunch(offlineModeSpaces);
                });
                return;
            }
            LaunchDeepLinkFlow(link);
        }


        /// <summary>
        /// Same single-flight pattern as PerformOfflineModeAutolaunch: a link arriving while a flow
        /// runs awaits that flow instead of starting another. Failures are logged and swallowed.
        /// </summary>
        private async Task LaunchDeepLinkFlow(string link)
        {
            Debug.Log("[Deeplink] OnDeepLinkActivated called");
            try
            {
                if (_getDeepLinkResultTask != null && !_getDeepLinkResultTask.IsCompleted)
                {
                    Debug.Log("[DEEPLINK] Deeplink flow is already running. Wait for it to complete.");
                }
                else
                {
                    // DoLaunchDeepLinkFlow can activate differently depending on context (from QrCode, URL, etc). So we save its Task so it can be waited on by OnDeepLinkActivated if necessary.
                    _getDeepLinkResultTask = DoLaunchDeepLinkFlow(link);
                }
                await _getDeepLinkResultTask;
                Debug.Log("[Deeplink] Deeplink completed successfully");
            }
            catch (System.Exception ex)
            {
                Debug.LogError("[Deeplink] Error processing link with Exception: " + ex.Message);
            }
            finally
            {
                _getDeepLinkResultTask = null;
            }
        }

        /// <summary>
        /// Passes the link to CMDLineParamManager and clears the shared task field whether the flow
        /// succeeds or throws.
        /// </summary>
        private async Task DoLaunchDeepLinkFlow(string link)
        {
            try
            {
                await _cmdLineManager.LaunchDeepLinkFlow(link);
            }
            finally
            {
                _getDeepLinkResultTask = null;
            }
        }
    }
}
