/*
 * Takes a deep link from a QR code or a command-line argument and turns it into a content space
 * session. On Awake, DeepLinkManager publishes a DeepLinkStateHolder and fetches the session and
 * user state singletons; the holder then calls back into GetQRCodeResult or GetCmdParamResult. The
 * QR flow reads workspaceid and spaceid from the link query and waits for login. It then leaves
 * any current room, switches workspace if needed, checks viewer permission, waits for the Photon
 * connection and stores the space id in the holder. StartSessionWithQRResult later reads that id,
 * fetches the newest file info through the StorageManager passed to Init, and starts the session,
 * so Init must run before it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Synergy.Modules.PopupSystem;
using Synergy.StateManager;
using Synergy.SynergyAppState;
using UnityEngine;
using UnityEngine.Networking;
using BelvoTo.ContentSystem;
using BelvoTo.ContentSystem.PermissionSystem;
using BelvoTo.InternalBackend;
using BelvoTo.Utilities;
using TorvoLia.UnityUtil.Debugging;

namespace BelvoTo.Synergy.Shared.DeepLink
{
    public class DeepLinkManager : MonoBehaviour, DeepLinkStateHolder.ICallbackHandler
    {
        private DeepLinkStateHolder     _deepLinkState;
        private SynergySessionState     _sessionState;
        private SynergyUserState        _userState;
        private StorageManager          _storageManager;
        
        /// <summary>
        /// Both keys must be present exactly as written, because ContainsRelevantQueryParameters
        /// uses the default case-sensitive dictionary built by ExtractQueryParameters; a link using
        /// "WorkspaceId" fails the check.
        /// </summary>
        private static readonly string[] MANDATORY_QUERY_PARAMETERS =
            new string[]{"workspaceid","spaceid"};
        
        private static readonly double POLLING_TIMEOUT_IN_SECONDS = 10;
        private static readonly int POLLING_RATE_IN_MS = 100;
        
        /// <summary>
        /// Holds the running QR flow so that a second scan during it awaits the same task rather
        /// than starting another; DoGetDeepLinkResult clears it in its finally block.
        /// </summary>
        private Task _getDeepLinkResultTask;
        
        public void Init(StorageManager storageManager)
        {
            _storageManager = storageManager;
        }

        #region MonoBehaviourMethods
        
        /// <summary>
        /// Unity cannot await Awake, so nothing relies on this having finished; callers poll for
        /// the state holders through WaitForStateHolders instead.
        /// </summary>
        private async void Awake()
        {
            await InitializeStateHolders();
        }
        
        private async Task InitializeStateHolders()
        {
            // The holder is published before the singletons are awaited, so its callbacks can
            // arrive while _sessionState and _userState are still null; both callback paths
            // therefore call WaitForStateHolders first.
            _deepLinkState = new DeepLinkStateHolder { CallbackHandler = this };
            _deepLinkState.Publish();
            _sessionState = await SynergyStateManager.GetSingletonAsync<SynergySessionState>(this);
            _userState = await SynergyStateManager.GetSingletonAsync<SynergyUserState>(this);
        }

        private void OnDestroy()
        {
            SynergyStateManager.ClearAllSubscriptions<DeepLinkManager>(this);
        }

        #endregion
        
        #region StateHolderCallbackHandlers
        
        public async Task GetQRCodeResult(string link)
        {
            // The pattern matches only a non-null task that has not finished; a null or completed
            // task starts a new flow.
            if (_getDeepLinkResultTask is { IsCompleted: false })
            {
                Debug.Log("[DEEPLINK] Deeplink flow is already running. Wait for it to complete.");
            }
            else
            {
                // If the flow finishes without yielding, its finally block runs before this
                // assignment and leaves a completed task here, which the IsCompleted check above
                // still treats as finished.
                _getDeepLinkResultTask = DoGetDeepLinkResult(link);
            }
            
            // A duplicate caller awaits the first flow's task, so it returns when that flow ends,
            // and its own link is never parsed.
            await _getDeepLinkResultTask;
        }

        public async Task GetCmdParamResult(string link)
        {
            await WaitForStateHolders();
            GetQueryParametersFromCMDArgs(link, out Dictionary<string, string> queryParameters);
        }

        #endregion
        
        #region MethodCalls
        
        private async Task DoGetDeepLinkResult(string link)
        {
            try
            {
                // One settings object serves both failure popups below; only Message changes
                // between them.
                PopupSettings s = new PopupSettings();
                s.ActiveTime = 5;
                s.OverridePosition = CanvasPosition.CenterRel;
                
                DebugFileLogger.Log("[DEEPLINK] Starting DeepLinkFlow...");
                await WaitForStateHolders();
                // Missing parameters end the flow with only a log entry and no popup.
                if (!GetQueryParametersFromQRLink(link, out Dictionary<string,string> queryParameters))
                {
                    return;
                }
                
                // Login must pass AUTHENTICATED_WITH_IDENTITY before the user state is inspected,
                // and WaitForCorrectUserState leaves any current room before a workspace is
                // chosen.
                await WaitForCorrectAppState();
                await WaitForCorrectUserState();
                
                if (!await SelectCorrectWorkspace(queryParameters["workspaceid"]))
                {
                    s.Message = "You do not have access to the workspace the QR code links to";
                    PopupManager.Instance.CallFadePopup(s);
                    return;
                }
                
                // Permission is checked only after the workspace switch above has completed.
                if (!UserHasCorrectPermissions())
                {
                    Debug.Log("[DEEPLINK] User does not have necessary permissions. Aborting...");
                    s.Message = "You do not have the required permission level to enter the space the QR code links to";
                    PopupManager.Instance.CallFadePopup(s);
                    return;
                }
                
                await WaitUntilConnected();
                // This is the flow's only output. It is set only when every check has passed, and
                // StartSessionWithQRResult reads it.
                _deepLinkState.DeepLinkSpaceIdResult.Set(queryParameters["spaceid"]);
            }
            finally
            {
                // Clearing here also covers the early returns and any exception, so the next
                // GetQRCodeResult can start a fresh flow.
                _getDeepLinkResultTask = null;
            }
        }

        private async Task WaitForStateHolders()
        {
            // The session state also needs its CallbackHandler, because later steps call
            // LeaveCurrentSpace and StartExistingContentSpaceSession through it.
            await TaskUtil.WaitForCondition(
                () => _sessionState is { CallbackHandler: { } } &&
                      _userState is { },
                0);
            
            DebugFileLogger.Log("[DEEPLINK] Relevant StateHolders ready.");
        }

        private bool GetQueryParametersFromQRLink(string link, out Dictionary<string,string> queryParameters)
        {
            queryParameters = ExtractQueryParameters(link);
            if (!ContainsRelevantQueryParameters(queryParameters))
            {
                DebugFileLogger.Log("[DEEPLINK] Activated deep link does not contain mandatory query parameters. Aborting...");
                return false;
            }

            DebugFileLogger.Log("[DEEPLINK] Found relevant query parameters.");
            return true;
        }
        
        /// <summary>
        /// Same parsing and check as GetQueryParametersFromQRLink, without the success log entry.
        /// </summary>
        private bool GetQueryParametersFromCMDArgs(string link, out Dictionary<string,string> queryParameters)
        {
            queryParameters = ExtractQueryParameters(link);
            if (!ContainsRelevantQueryParameters(queryParameters))
            {
                DebugFileLogger.Log("[DEEPLINK] Activated deep link does not contain mandatory query parameters. Aborting...");
                return false;
            }

            return true;
        }
        
        public Dictionary<string, string> ExtractQueryParameters(string link)
        {
            Uri uri;
            try
            {
                uri = new Uri(link);
            }
            catch (Exception)
            {
                DebugFileLogger.Log("[DEEPLINK] Could not create URI with provided link");
                return new Dictionary<string, string>();
            }
            
            // A link without a query gives an empty string here, which splits into one empty pair,
            // so nothing is added.
            string queryString = uri.Query.TrimStart('?');
            
            Dictionary<string, string> queryParams = new Dictionary<string, string>();
            string[] queryPairs = queryString.Split('&');
            foreach (string queryPair in queryPairs)
            {
                string[] keyValue = queryPair.Split('=');
                if (keyValue.Length == 2)
                {
                    string key = UnityWebRequest.UnEscapeURL(keyValue[0]);
                    string value = UnityWebRequest.UnEscapeURL(keyValue[1]);
                    queryParams.Add(key, value);
                }
            }
            
            return queryParams;
        }

        public bool ContainsRelevantQueryParameters(Dictionary<string, string> queryParameters)
        {
            return MANDATORY_QUERY_PARAMETERS.All(queryParameters.ContainsKey);
        }

        private async Task WaitForCorrectAppState()
        {
            // The strict greater-than relies on the declared order of LoginState values, so any
            // later state satisfies it.
            await TaskUtil.WaitForCondition(()=>_userState.UserLoginState.Value > SynergyUserState.LoginState.AUTHENTICATED_WITH_IDENTITY, 0);
        }
        
        private async Task WaitForCorrectUserState()
        {
            // There are three cases. Inside a room, the user leaves and the code waits for READY.
            // Merely logged in, it waits for READY plus a loaded file list. Otherwise it waits
            // until a workspace has been selected or a later state is reached.
            if (_userState.ConnectionState is { Value: SynergyUserState.NetworkState.IN_ROOM })
            {
                _sessionState.CallbackHandler.LeaveCurrentSpace();
                await TaskUtil.WaitForCondition(()=>_userState.ConnectionState.Value == SynergyUserState.NetworkState.READY, 0);
            }
            else if (_userState.UserLoginState.Value == SynergyUserState.LoginState.LOGGED_IN)
            {
                await TaskUtil.WaitForCondition(
                    () => _userState.ConnectionState.Value == SynergyUserState.NetworkState.READY &&
                          _userState.UserLoginState.Value == SynergyUserState.LoginState.GET_FILE_LIST_SUCCESFULLY,
                    90);
            }
            else
            {
                await TaskUtil.WaitForCondition(()=>_userState.UserLoginState.Value >= SynergyUserState.LoginState.WORKSPACE_SELECTED, 0);
            }
        }

        private async Task WaitUntilConnected()
        {
            await TaskUtil.WaitForCondition(()=>_userState.PhotonState.Value == SynergyUserState.PhotonConnectionState.CONNECTED,0);
        }

        private async Task<bool> SelectCorrectWorkspace(string workspaceId)
        {
            // CheckIfAlreadyInCorrectWorkspace first waits until some workspace is selected, so
            // the comparison never sees a null selection.
            if (await CheckIfAlreadyInCorrectWorkspace(workspaceId))
            {
                return true;
            }
            
            var (foundWorkspace, workspaceAccess) = FindCorrectWorkspace(workspaceId);
            if (!foundWorkspace || workspaceAccess is null)
            {
                DebugFileLogger.Log("[DEEPLINK] Unable to find correct workspace.");
                return false;
            }
            
            // After requesting the switch, the wait needs the new id, a READY connection and a
            // loaded file list, so the permission check runs against a settled state.
            _userState.CallbackHandler.UserSelectWorkSpace(workspaceAccess);
            await TaskUtil.WaitForCondition(
                () => _userState.SelectedWorkSpace.Value.WorkspaceId == workspaceId &&
                     _userState.ConnectionState.Value == SynergyUserState.NetworkState.READY &&
                     _userState.UserLoginState.Value == SynergyUserState.LoginState.GET_FILE_LIST_SUCCESFULLY,
                0);
            
            DebugFileLogger.Log("[DEEPLINK] Successfully selected desired Workspace.");
            return true;
        }
        
        private async Task<bool> CheckIfAlreadyInCorrectWorkspace(string workspaceId)
        {
            await TaskUtil.WaitForCondition(
                () => _userState.SelectedWorkSpace is { Value: { } },
                0);
            return _userState.SelectedWorkSpace.Value.WorkspaceId == workspaceId;
        }
        
        private (bool foundWorkspace,WorkspaceAccess workspaceAccess) FindCorrectWorkspace(string workspaceId)
        {
            // Organizations are searched in order and the first matching workspace is returned; a
            // duplicate id in a later organization is never reached.
            foreach (var organizationAccess in _userState.UserOrganizationInfo.Value.UserAccessResponse.organizationAccess)
            {
                foreach (var workspaceAccess in organizationAccess.Workspaces)
                {
                    if (workspaceAccess.WorkspaceId == workspaceId)
                    {
                        return (true, workspaceAccess);
                    }
                }
            }

            return (false, null);
        }

        private bool UserHasCorrectPermissions()
        {
            return PermissionManager.ViewerOrHigher();
        }

        private async Task<(BackendFileInfo fileInfo, SynergyHttpError err)> GetFileInfoFromSpaceId(string spaceId)
        {
            return await _storageManager.GetNewestFileInfoAsync(spaceId);
        }
        
        public async Task<bool> StartSessionWithQRResult()
        {
            // The space id exists only after a QR flow has passed every check in
            // DoGetDeepLinkResult.
            if (_deepLinkState.DeepLinkSpaceIdResult?.Value is null)
            {
                DebugFileLogger.Log("[DEEPLINK] No deep link result acquired. Get a result instance before attempting to start a session.");
                return false;
            }
            
            var (fileInfo, err) = await GetFileInfoFromSpaceId(_deepLinkState.DeepLinkSpaceIdResult?.Value);
            // A storage error returns false without a log entry or popup.
            if (err is not null)
            {
                return false;
            }

            await JoinDeepLinkSpace(fileInfo);
            return true;
        }

        private async Task JoinDeepLinkSpace(BackendFileInfo fileInfo)
        {
            DebugFileLogger.Log("[DEEPLINK] Found Backend File Info.");
            
            // The greater-or-equal comparison relies on the declared order of NetworkState, so any
            // state from READY onward passes.
            await TaskUtil.WaitForCondition(
                () => _userState.ConnectionState.Value >= SynergyUserState.NetworkState.READY &&
                     _userState.UserLoginState.Value == SynergyUserState.LoginState.GET_FILE_LIST_SUCCESFULLY,
                0);
            
            DebugFileLogger.Log("[DEEPLINK] Joining space...");
            _sessionState.CallbackHandler.StartExistingContentSpaceSession(fileInfo, "DEEPLINK Session - " + fileInfo.MetaData.Title);

            // The task completes once the host has started and the loading box is active, not when
            // the user is fully inside the space.
            await TaskUtil.WaitForCondition(
                () => _userState.ConnectionState.Value >= SynergyUserState.NetworkState.HOST_STARTED &&
                      _userState.UserLoadingBoxState.Value == SynergyUserState.LoadingBoxState.ACTIVE,
                0);
            
            DebugFileLogger.Log("[DEEPLINK] Started space join flow. Deep Link flow completed successfully.");
        }
        
        #endregion

    }
}
