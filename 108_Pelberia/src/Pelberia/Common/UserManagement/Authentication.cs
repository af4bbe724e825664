/*
 * Runs the client's sign-in lifecycle: a version check, a choice between two authentication
 * providers based on the persisted login type, a refresh-token or interactive login, fetching the
 * user's organizations, then selecting a workspace and loading its application settings. Every
 * step reports progress by advancing _userState.UserLoginState, which the rest of the app reacts
 * to, and errors through LatestLoginError and LatestErrorText. LoginHolder is the persisted store
 * for the username, refresh token, expiry and login type. The expected order is RunAutoStart or an
 * explicit login call, then HandleLoginResult, then GetOrganizationInformationAsync, and later
 * DoSelectWorkSpace, which ends in Ready or ApplicationSettingsFailed.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;
using BelvoTo.InternalBackend;
using BelvoTo.Synergy.Shared;
using BelvoTo.Synergy.Shared.DeepLink;
using BelvoTo.Synergy.IdentityClient;
using BelvoTo.Utilities;
using Synergy.SynergyAppState;
using Synergy.StateManager;
using BelvoTo.InternalBackend.Analytics;

namespace Pelberia.Common.UserManagement
{
    /// <summary>
    /// Owns both providers and decides per call which one is active, so switching the stored login
    /// type changes behaviour without rebuilding this object.
    /// </summary>
    public class Authentication : IDisposable
    {
        /// <summary>
        /// Both providers get this instance and the shared user state;
        /// IdentityServerAuthenticationProvider is also used directly for forgot-password
        /// regardless of login type.
        /// </summary>
        public readonly IdentityServerAuthenticationProvider IdentityServerAuthenticationProvider;
        public readonly EntraIdAuthenticationProvider EntraIdAuthenticationProvider;
        private Task<SynergyUserState.LoginError> _activeRefreshTask;
        private TaskCompletionSource<bool> _activeLoginPromptTask;
        private readonly SynergyUserState _userState;
        private readonly VersionChecker _versionChecker;
        private BackendConnection _synergyBackend;
        /// <summary>
        /// Replaced by RunAutoStart and GetOrganizationInformationAsync, each disposing it at the
        /// end of its using block; RunNormalLoginFlow reads the token of the source RunAutoStart
        /// created.
        /// </summary>
        private CancellationTokenSource _cancellationTokenSource;
        private bool _disposedValue;
        /// <summary>
        /// Null until the settings singleton exists, which is why DoSelectWorkSpace reaches it
        /// through a null-conditional call.
        /// </summary>
        private SynergyBackendUserSettings _userSettings;

        public Authentication(SynergyUserState userState, BackendConnection synergyBackend, AuthenticationData identityClientAuthenticationData, AuthenticationData entraIdAuthenticationData)
        {
            _userState = userState;
            // Seeded before the subscription below, so this initial value does not reach
            // OnLoginNameChanged.
            _userState.UserLoginName.Set(LoginHolder.GetUsername(), false);

            _synergyBackend = synergyBackend;
            IdentityServerAuthenticationProvider = new IdentityServerAuthenticationProvider(this, userState, identityClientAuthenticationData);
            EntraIdAuthenticationProvider = new EntraIdAuthenticationProvider(this, userState, entraIdAuthenticationData);

            // From here on, any change of UserLoginName is written back to LoginHolder.
            SynergyStateManager.Subscribe(this, OnLoginNameChanged, _userState.UserLoginName);
            _versionChecker = new VersionChecker(userState);

            // Runs when the singleton becomes available, possibly after construction has returned.
            SynergyStateManager.WaitForSingleton<SynergyBackendUserSettings>(this, () => 
            { 
                _userSettings = SynergyStateManager.GetSingleton<SynergyBackendUserSettings>(); 
            });
        }

        /// <summary>
        /// Guarded by _disposedValue, so repeated calls do nothing; the finalizer and Dispose()
        /// take the same path because disposing is not consulted.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (!_disposedValue)
            {
                SynergyStateManager.ClearAllSubscriptions(this);
                _synergyBackend = null;
                _disposedValue = true;
            }
        }

        ~Authentication()
        {
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true);
            // After an explicit dispose the finalizer has nothing left to do, so it is suppressed.
            GC.SuppressFinalize(this);
        }

        private void OnLoginNameChanged()
        {
            LoginHolder.SetUsername(_userState.UserLoginName.Value);
        }

        /// <summary>
        /// Drops only the refresh token and its expiry; username and login type stay, so the next
        /// RunNormalLoginFlow attempts a refresh with no token.
        /// </summary>
        public void ClearSavedLogin()
        {
            LoginHolder.SetRefreshToken(null);
            LoginHolder.SetRefreshTokenExpirationDate(null);
        }

        /// <summary>
        /// The whole autostart runs inside one cancellation source, so a refresh login started here
        /// can be cancelled through _cancellationTokenSource until this method finishes.
        /// </summary>
        public async Task RunAutoStart()
        {
            using (_cancellationTokenSource = new CancellationTokenSource())
            {
                // The error reset and the CheckingVersion state are applied together in one
                // CallbackAsOne call.
                SynergyStateManager.CallbackAsOne(() =>
                {
                    ClearErrorState();
                    _userState.UserLoginState.Set(SynergyUserState.LoginState.CheckingVersion);
                });
                
                // On success the state becomes CheckingLogin; on failure it becomes
                // ClientVersionCheckFailed for status 426 or SetupBackend for any other error, and
                // only the first stops the flow below.
                await _versionChecker.VersionCheck(OnVersionCheckSuccess, OnVersionCheckError);
                
                // If the client version is too old, we can't continue
                if (_userState.UserLoginState == SynergyUserState.LoginState.ClientVersionCheckFailed)
                    return;

                // The login flow needs the app scenes loaded, so it waits until the flow state
                // leaves LoadingApp; Task.Yield makes the continuation run asynchronously instead
                // of inline.
                if (_userState.UserFlowState == SynergyUserState.FlowState.LoadingApp)
                {
                    var scenesLoadedTask = TaskUtil.WaitForCondition(() =>
                        _userState.UserFlowState != SynergyUserState.FlowState.LoadingApp);
                    await scenesLoadedTask;
                    await Task.Yield();
                }
                
                // Three different autostart flows

                // 1) Autotest mode, used at build servers to test the build
                if (_userState.AutoTestMode.Value)
                {
                    MonoSingleton<SpecialStateEntryPoint>.Instance.RunAutoTestMode();
                    return;
                }

                // 2) Autolaunch mode, used to launch external products with a specific organization and workspace
                else if (_userState.AutolaunchState.Value != SynergyUserState.EAutolaunchState.Normal)
                {
                    // No return here: when autolaunch leaves AutolaunchState at AutomaticLogin,
                    // the normal login below also runs, and the value is read again after
                    // RunAutolaunch.
                    MonoSingleton<SpecialStateEntryPoint>.Instance.RunAutolaunch();
                }
                
                // 3) Normal login flow, also used when autolaunch asks for an automatic login
                if (_userState.AutolaunchState.Value == SynergyUserState.EAutolaunchState.Normal ||
                    _userState.AutolaunchState.Value == SynergyUserState.EAutolaunchState.AutomaticLogin)
                {
                    await RunNormalLoginFlow();
                }
            }
        }

        /// <summary>
        /// Chooses between a forced re-login and a refresh-token login for the provider named by
        /// the stored login type.
        /// </summary>
        private async Task RunNormalLoginFlow()
        {
            var authenticationProvider = GetCurrentAuthenticationProvider();
            
            // If there is no auth provider, go to login
            if (authenticationProvider == null)
            {
                // Example: with no stored login type the provider is null, LoginFailed with
                // canPerformReLogin defaulting to true goes to ReLogin, which logs out for
                // non-Entra ID and ends at PromptForUsernameAndPassword.
                await HandleLoginResult(SynergyUserState.LoginError.LoginFailed);
            }
            else
            {
                if (IsReLoginRequired()) {
                    ReLogin();
                } else {
                    // Read before the attempt, so a failed refresh only triggers ReLogin when a
                    // token existed beforehand; with none the user goes straight to the prompt.
                    var hasRefreshToken = !string.IsNullOrEmpty(LoginHolder.GetRefreshToken());
                    var tryLoginResult = await authenticationProvider.TryLoginWithRefreshToken(_cancellationTokenSource.Token);
                    
                    // Only handle the result if no other state switch happened during the refresh login
                    if (_userState.UserLoginState == SynergyUserState.LoginState.LoggingInWithRefreshToken)
                    {
                        var canPerformReLogin = hasRefreshToken;
                        await HandleLoginResult(tryLoginResult, canPerformReLogin);
                    }
                }
            }
        }

        /// <summary>
        /// False when no provider matches the stored login type.
        /// </summary>
        public bool IsReLoginRequired() {
            return GetCurrentAuthenticationProvider()?.IsReLoginRequired() ?? false;
        }

        /// <summary>
        /// Any login type other than IdentityServer or EntraID yields null, which callers treat as
        /// no active login.
        /// </summary>
        private BaseAuthenticationProvider GetCurrentAuthenticationProvider()
        {
            switch (LoginHolder.GetLoginType())
            {
                case SynergyUserState.UserLoginType.IdentityServer:
                    return IdentityServerAuthenticationProvider;
                case SynergyUserState.UserLoginType.EntraID:
                    return EntraIdAuthenticationProvider;
                default:
                    return null;
            } 
        }

        /// <summary>
        /// Unlike SetError, this writes both fields outside a CallbackAsOne block, so callers that
        /// need them grouped wrap it themselves.
        /// </summary>
        public void ClearErrorState()
        {
            _userState.LatestLoginError.Set(SynergyUserState.LoginError.None, false);
            _userState.LatestErrorText.Set("", false);
        }

        public void SetError(SynergyUserState.LoginError errorCode, string errorText)
        {
            SynergyStateManager.CallbackAsOne(() =>
            {
                _userState.LatestLoginError.Set(errorCode, false);
                _userState.LatestErrorText.Set(errorText, false);
            });
        }

        /// <summary>
        /// The login state is set before SetError in every branch; BadRequest maps to
        /// BadEmailAddress and every other non-OK status to TechnicalIssues with the same text.
        /// </summary>
        public async Task SendForgotPassword(string email)
        {
            _userState.UserLoginState.Set(SynergyUserState.LoginState.SendingForgotPassword, false);

            switch (await IdentityServerAuthenticationProvider.SendForgotPassword(email))
            {
                case HttpStatusCode.OK:
                    _userState.UserLoginState.Set(SynergyUserState.LoginState.ShowForgotPasswordSuccess, false);
                    break;
                case HttpStatusCode.BadRequest:
                    _userState.UserLoginState.Set(SynergyUserState.LoginState.ShowForgotPasswordError, false);
                    SetError(SynergyUserState.LoginError.BadEmailAddress, "Not a valid email");
                    break;
                case HttpStatusCode.InternalServerError:
                    _userState.UserLoginState.Set(SynergyUserState.LoginState.ShowForgotPasswordError, false);
                    SetError(SynergyUserState.LoginError.TechnicalIssues, "Server not responding");
                    break;
                default:
                    _userState.UserLoginState.Set(SynergyUserState.LoginState.ShowForgotPasswordError, false);
                    SetError(SynergyUserState.LoginError.TechnicalIssues, "Server not responding");
                    break;
            }
        }

        /// <summary>
        /// None continues to organization lookup, LoginFailed with re-login allowed goes to
        /// ReLogin, and every other error shows the credentials prompt; for example a refresh
        /// returning LoginFailed with no stored token passes canPerformReLogin false and ends at
        /// the prompt.
        /// </summary>
        private async Task HandleLoginResult(SynergyUserState.LoginError result, bool canPerformReLogin = true)
        {
            Debug.Log("Handling login result " + result.ToString());

            // Login sequences were successful
            if (result == SynergyUserState.LoginError.None)
            {
                await GetOrganizationInformationAsync();
            }

            // If the login failed and a re-login is allowed, try it
            else if (result == SynergyUserState.LoginError.LoginFailed && canPerformReLogin)
            {
                ReLogin();
            }

            // No username and password or refresh token was available
            // OR
            // the attempt failed and we can't try to login any more
            else
            {
                _userState.UserLoginState.Set(SynergyUserState.LoginState.PromptForUsernameAndPassword, false);
            }
        }

        /// <summary>
        /// The boolean goes back to VersionChecker: false for status 426 (Upgrade Required), which
        /// blocks the client, true for any other error, which lets the flow continue in
        /// SetupBackend.
        /// </summary>
        private bool OnVersionCheckError(SynergyHttpError versionCheckError)
        {
            if ((int)versionCheckError.ErrorStatus== 426)
            {
                SynergyStateManager.CallbackAsOne(() =>
                {
                    SetError(SynergyUserState.LoginError.ClientVersionTooOld, versionCheckError.ErrorText);
                    _userState.UserLoginState.Set(SynergyUserState.LoginState.ClientVersionCheckFailed, false);
                });
                return false;
            }

            SynergyStateManager.CallbackAsOne(() =>
            {
                SetError(SynergyUserState.LoginError.VersionCheckFailed, versionCheckError.ErrorText);
                _userState.UserLoginState.Set(SynergyUserState.LoginState.SetupBackend, false);
            });

            return true;
        }

        private void OnVersionCheckSuccess(VersionResponse vr)
        {
            _userState.UserLoginState.Set(SynergyUserState.LoginState.CheckingLogin, false);
        }
        
        /// <summary>
        /// The analytics event is raised only on success; the result then goes through
        /// HandleLoginResult with re-login allowed.
        /// </summary>
        public async Task EntraIdLogin(SynergyUserState.EntraIdLoginInfo loginInfo)
        {
            ClearErrorState();
            var result = await EntraIdAuthenticationProvider.TryLogin(loginInfo);

            if (result == SynergyUserState.LoginError.None)
            {
                new CustomAnalyticsEvent("SsoLoginSuccess", new Dictionary<string, object>());
            }

            await HandleLoginResult(result);
        }

        public async Task IdentityServerLogin(SynergyUserState.UsernamePasswordLoginInfo loginInfo)
        {
            ClearErrorState();
            var tryLoginResult = await IdentityServerAuthenticationProvider.TryLogin(loginInfo);
            
            await HandleLoginResult(tryLoginResult);
        }

        /// <summary>
        /// The provider logs out first, then persisted token data, app settings and organization
        /// info are cleared; the username and latest error are kept, so an error set just before
        /// stays visible at the prompt.
        /// </summary>
        public void Logout()
        {
            GetCurrentAuthenticationProvider()?.Logout();

            SynergyStateManager.CallbackAsOne(() =>
            {
                LoginHolder.SetRefreshToken(null);
                LoginHolder.SetRefreshTokenExpirationDate(null);
                _userState.AppSettings.Set(null, false);
                _userState.UserOrganizationInfo.Set(null, false);
                _userState.UserLoginState.Set(SynergyUserState.LoginState.PromptForUsernameAndPassword, false);
            });

            // Later analytics events no longer carry the login id added in
            // GetOrganizationInformationAsync.
            BaseAnalyticsEvent.RemovePersistentEntry("SynergyLoginId");
        }

        /// <summary>
        /// Only Entra ID re-prompts; it keeps the stored refresh token but clears its expiry, and
        /// waits for the user rather than showing the credentials prompt.
        /// </summary>
        public void ReLogin() {
            if (LoginHolder.GetLoginType() != SynergyUserState.UserLoginType.EntraID) {
                Debug.Log("ReLogin only supported for Entra ID. Logging out.");
                Logout();
                return;
            }

            SynergyStateManager.CallbackAsOne(() =>
            {
                LoginHolder.SetRefreshTokenExpirationDate(null);
                _userState.AppSettings.Set(null, false);
                _userState.UserOrganizationInfo.Set(null, false);
                _userState.UserLoginState.Set(SynergyUserState.LoginState.WaitingForUserResponse, false);
            });
        }

        /// <summary>
        /// Gets the access token from the current authentication provider, or null if there is none
        /// </summary>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        public async Task<string> GetAccessTokenAsync(CancellationToken cancellationToken)
        {
            // Returns null when there is no active provider rather than throwing.
            var activeAuthProvider = GetCurrentAuthenticationProvider();
            if (activeAuthProvider == null)
                return null;

            return await activeAuthProvider.GetAccessTokenAsync(cancellationToken);
        }

        /// <summary>
        /// Turns a successful login into the organization list and advances to the single-workspace
        /// check; any failure here ends in Logout.
        /// </summary>
        private async Task GetOrganizationInformationAsync()
        {
            ClearErrorState();

            using (_cancellationTokenSource = new CancellationTokenSource())
            {
                (UserInfo userInfo, SynergyHttpError httpError) = await _synergyBackend.GetUserInformationAsync(_cancellationTokenSource.Token);

                if (httpError != null)
                {
                    // SetError and Logout share one callback, so the error text and the prompt
                    // state appear together.
                    Debug.LogError($"{httpError.StatusCode} {httpError.ErrorText}");
                    SynergyStateManager.CallbackAsOne(() =>
                    {
                        SetError(SynergyUserState.LoginError.FailedToGetOrganizationInformation,
                            httpError.ErrorText);
                        Logout();
                    });
                    return;
                }

                // Filtering comes before the emptiness check, so a user whose only access is as a
                // guest counts as having no organizations and is logged out.
                FilterOutGuestUserWorkspaces(userInfo);
                
                if (userInfo == null ||  userInfo.UserAccessResponse.organizationAccess.Length == 0)
                {
                    SynergyStateManager.CallbackAsOne(() =>
                    {
                        SetError(SynergyUserState.LoginError.FailedToGetOrganizationInformation,
                            "Empty Organization list");
                    });
                    Logout();
                    return;
                }

                // Falls back to the name already in the user state when the backend returns none.
                var username = userInfo.Username ?? _userState.UserLoginName.Value;

                if (!string.IsNullOrEmpty(username))
                {
                    // Every later analytics event then carries this id until Logout removes it.
                    BaseAnalyticsEvent.AddPersistentEntry("SynergyLoginId", username);
                }

                // The next state, CheckingIfUserHasSingleWorkspaceAndOrganization, is set only
                // after the organization info is in place.
                SynergyStateManager.CallbackAsOne(() =>
                {
                    _userState.UserLoginName.Set(username, false);
                    _userState.UserOrganizationInfo.Set(userInfo, false);
                    _userState.UserLoginState.Set(
                        SynergyUserState.LoginState.CheckingIfUserHasSingleWorkspaceAndOrganization, false);
                });
            }
        }

        /// <summary>
        /// Mutates userInfo in place; expects UserAccessResponse and each Workspaces array to be
        /// non-null.
        /// </summary>
        private void FilterOutGuestUserWorkspaces(UserInfo userInfo)
        {
            if (userInfo == null)
            {
                return;
            }

            foreach (var organizationAccess in userInfo.UserAccessResponse.organizationAccess)
            {
                // Example: an organization with a Guest and a Member workspace keeps only the
                // Member one; an organization with only Guest workspaces is removed by the next
                // step.
                organizationAccess.Workspaces = organizationAccess.Workspaces
                    .Where(workspace => workspace.Role != SynergyRole.Guest)
                    .ToArray();
            }
            
            userInfo.UserAccessResponse.organizationAccess = userInfo.UserAccessResponse.organizationAccess
                .Where(organizationAccess => organizationAccess.Workspaces.Length > 0)
                .ToArray();
        }

        /// <summary>
        /// A null workspace clears the selection; a non-null one is applied only after login and
        /// triggers loading of the application settings.
        /// </summary>
        internal void DoSelectWorkSpace(WorkspaceAccess workSpace)
        {
            if (workSpace != null)
            {
                BaseAnalyticsEvent.AddPersistentEntry("Workspace_OrganizationId", workSpace.OrganizationId);
                BaseAnalyticsEvent.AddPersistentEntry("Workspace_WorkspaceId", 
                    workSpace.WorkspaceId);
                BaseAnalyticsEvent.AddPersistentEntry("Workspace_Role", workSpace.Role.ToString());
            }
            else
            {
                // With no workspace, analytics, backend workspace and selection are cleared but
                // the login state is left unchanged.
                BaseAnalyticsEvent.RemovePersistentEntries("Workspace_OrganizationId","Workspace_WorkspaceId", "Workspace_Role");
            }
            
            // Runs for both null and non-null workspaces, including the case that returns early
            // below.
            _synergyBackend.ClearInfoCache();

            if (workSpace == null)
            {
                _synergyBackend.SetWorkspace(null);
                _userState.SelectedWorkSpace.Set(null, false);
                return;
            }

            // Only allow workspace change if identityResponse was valid
            if (_userState.UserLoginState.Value < SynergyUserState.LoginState.LoggedIn)
            {
                return;
            }

            var activeWorkspaceId = workSpace.WorkspaceId;
            _synergyBackend.SetWorkspace(activeWorkspaceId);
            new InternalAnalyticsEvent("SetWorkspace", activeWorkspaceId);

            SynergyStateManager.CallbackAsOne(() =>
            {
                _userState.SelectedWorkSpace.Set(workSpace, false);
                _userState.UserLoginState.Set(SynergyUserState.LoginState.LoadingApplicationSettings, false);
                ClearErrorState();
            });

            // The third callback is ignored; on success the state reaches Ready, on error
            // ApplicationSettingsFailed with the error's user message.
            _synergyBackend.GetApplicationSettings(settings =>
            {
                SynergyStateManager.CallbackAsOne(() =>
                {
                    // The latest workspace id is remembered only if the settings singleton has
                    // arrived.
                    _userSettings?.CallbackHandler.InternalSetLatestWorkspaceId(activeWorkspaceId);
                    _userState.AppSettings.Set(settings, false);
                    _userState.UserLoginState.Set(SynergyUserState.LoginState.Ready);
                });
                
            }, error =>
            {
                Debug.Log("Failed to get app settings");
                SynergyStateManager.CallbackAsOne(() =>
                {
                    SetError(SynergyUserState.LoginError.FailedToGetApplicationSettings, error.UserMessage);
                    _userState.UserLoginState.Set(SynergyUserState.LoginState.ApplicationSettingsFailed);
                });
            }, _ => { });
        }

        /// <summary>
        /// Returns silently when no provider is active or the provider does not allow deletion.
        /// </summary>
        public async Task DeleteCurrentLoggedInUser()
        {
            var authenticationProvider = GetCurrentAuthenticationProvider();
            
            if (authenticationProvider == null || !authenticationProvider.CanDeleteCurrentLoggedInUser())
                return;

            await authenticationProvider.DeleteCurrentLoggedInUser();
        }

        /// <summary>
        /// Body of an error response, read from the error and error_description fields.
        /// </summary>
        public class BadRequestResponse
        {
            [JsonProperty("error")]
            public string Error { get; set; }

            [JsonProperty("error_description")]
            public string ErrorDescription { get; set; }
        }

        /// <summary>
        /// Token response; the JSON names map onto these properties.
        /// </summary>
        public class LoginResponse
        {
            [JsonProperty("access_token")]
            public string AccessToken { get; set; }

            [JsonProperty("token_type")]
            public string TokenType { get; set; }

            [JsonProperty("expires_in")]
            public int ExpiresIn { get; set; }

            [JsonProperty("refresh_token")]
            public string RefreshToken { get; set; }

            [JsonProperty("as:client_id")]
            public string ClientId { get; set; }

            [JsonProperty("userName")]
            public string UserName { get; set; }

            [JsonProperty("as:region")]
            public string Region { get; set; }

            /// <summary>
            /// Derived with no setter, so it is never taken from JSON; tokens are treated as
            /// expiring 30 seconds early, for example expires_in 3600 gives Issued plus 3570
            /// seconds.
            /// </summary>
            [JsonProperty(".expires")]
            public DateTime Expires => Issued.AddSeconds(ExpiresIn - 30);

            [JsonProperty("bearer")]
            public string Bearer { get; set; }

            /// <summary>
            /// Defaults to local DateTime.Now when the response has no .issued field, which shifts
            /// Expires accordingly.
            /// </summary>
            [JsonProperty(".issued")]
            public DateTime Issued { get; set; } = DateTime.Now;
        }
    }
}
