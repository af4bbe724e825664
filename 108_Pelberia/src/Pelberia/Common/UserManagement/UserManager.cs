/*
 * Drives a user's path from app start through login, an optional first-run intro and workspace
 * selection, keeping it all in one shared SynergyUserState that UI and multiplayer code read and
 * call back into. Init must run first. It creates and publishes that state, builds the
 * Authentication helper that performs the logins, and subscribes handlers to changes of the login,
 * flow and intro sub-state values. AutoStart then picks the offline, intro or active flow and
 * starts authentication. As login states advance, OnLoginStateChanged and the UI callbacks step
 * the intro forward and call GoToWorkspaceSelection, which either hands a chosen workspace to
 * Authentication or parks the login in DisconnectedWait. PrefsStringVar keeps whether the intro
 * has finished across runs.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.Serialization;
using Synergy.SynergyAppState;
using Synergy.StateManager;
using BelvoTo.InternalBackend;
using BelvoTo.InternalBackend.Analytics;
using BelvoTo.Multiplayer;
using BelvoTo.Synergy.IdentityClient;
using TorvoLia.UnityUtil;

namespace Pelberia.Common.UserManagement
{
    /// <summary>
    /// Wraps one PlayerPrefs string key with a lazy in-memory copy, so the stored value is read at
    /// most once per instance and writes that would not change it are skipped.
    /// </summary>
    public class PrefsStringVar
    {
        private string _key = null;
        private string _value = null;
        /// <summary>
        /// Records whether _value has been loaded; until the first Get, _value holds nothing
        /// meaningful.
        /// </summary>
        private bool _init = false;

        public PrefsStringVar(string prefKey)
        {
            _key = prefKey;
            _value = null;
            _init = false;
        }

        /// <summary>
        /// The first call reads the key, using an empty string when the key is missing, and later
        /// calls serve the cached copy, so changes other code makes to the same key are not seen by
        /// this instance.
        /// </summary>
        public string Get()
        {
            if (!_init)
            {
                _value = PlayerPrefs.GetString(_key, ""); // get, or if nonexistent, default
                _init = true;
            }

            return _value;
        }

        /// <summary>
        /// The comparison goes through Get, so the stored value is loaded before it is compared;
        /// for example, setting "a" twice writes to PlayerPrefs only once.
        /// </summary>
        public void Set(string newValue)
        {
            if (newValue != Get()) // never do something if you set it to the same thing again.
            {
                _value = newValue;
                // A null or empty value deletes the key instead of storing an empty string; after
                // Set(null) the cached value is null, so Get returns null rather than the empty
                // default until a new instance reloads it.
                if (string.IsNullOrEmpty(newValue))
                {
                    PlayerPrefs.DeleteKey(_key);
                }
                else
                {
                    PlayerPrefs.SetString(_key, _value); // discardable state, not much value in test'ing it.
                }
            }
        }
    }


    /// <summary>
    /// Unity component that implements the state's callback interface; UI and multiplayer requests
    /// routed through SynergyUserState.CallbackHandler land in the explicit interface methods
    /// below, most of which check the current login or flow state before acting.
    /// </summary>
    public class UserManager : MonoBehaviour, SynergyUserState.ICallbackHandler
    {
        /// <summary>
        /// The attribute lets Unity load data serialized under the former field name into this
        /// field; both AuthenticationData fields are only passed on to Authentication in Init.
        /// </summary>
        [FormerlySerializedAs("_authenticationData")]
        [SerializeField]
        private AuthenticationData _identityProviderAuthenticationData;
        [SerializeField]
        private AuthenticationData _entraIdAuthenticationData;
        /// <summary>
        /// Created in Init and nulled in OnDestroy; nearly every method dereferences it, so none of
        /// them may run before Init.
        /// </summary>
        private SynergyUserState _userState = null;
        /// <summary>
        /// Stays null until the settings singleton appears, which may be after Init; every use
        /// checks for null, and while it is null no remembered workspace can be matched or cleared.
        /// </summary>
        private SynergyBackendUserSettings _userSettings = null;
        private Authentication _authentication = null;
        /// <summary>
        /// Persisted marker for a finished intro; only the exact YesValue counts as finished in
        /// AutoStart, so any other stored content, or none, sends the user through the intro.
        /// </summary>
        PrefsStringVar _hasRunIntro = new PrefsStringVar("SynergyHasRunIntro_xcyzdasdf247"); // because the old key has incorrect content.

        private const string YesValue = "YËS";

        /// <summary>
        /// Source of network connection state; its ConnectionStateChanged event is mirrored into
        /// the user state and detached again in OnDestroy.
        /// </summary>
        private IMatchMaker _matchMaker;

        public void Init(BackendConnection backend, IMatchMaker matchMaker)
        {
            _matchMaker = matchMaker;

            _userState = new SynergyUserState();
            _userState.CallbackHandler = this; // For communication from the UI / Multiplayer framework
            // The current connection state is copied before the change event is subscribed, so the
            // state holds a value even if no change event ever fires.
            _userState.ConnectionState.Set(_matchMaker.State); // for publishing, start submitting updates !
            _matchMaker.ConnectionStateChanged += OnConnectionStateChanged;


            // Publishing happens before Authentication is built and before the subscriptions are
            // made.
            _userState.Publish();

            _authentication = new Authentication(_userState, backend, _identityProviderAuthenticationData, _entraIdAuthenticationData);

            // Each subscription is tied to this component so OnDestroy can remove them all at
            // once; the last one re-checks the refresh token whenever the connection state
            // changes.
            SynergyStateManager.Subscribe(this, UpdateHashUserName, _userState.UserName);
            SynergyStateManager.Subscribe(this, OnLoginStateChanged, _userState.UserLoginState);
            SynergyStateManager.Subscribe(this, OnUserFlowStateChanged, _userState.UserFlowState);
            SynergyStateManager.Subscribe(this, OnUserIntroSubStateChanged, _userState.UserIntroSubState);
            SynergyStateManager.Subscribe(this, CheckRefreshTokenExpiration, _userState.ConnectionState);

            // wait for SynergyBackendUserSettings and set it up when it becomes available
            SynergyStateManager.WaitForSingleton<SynergyBackendUserSettings>(this, () =>
            {
                // From here on, remembered workspace ids can be read in GoToWorkspaceSelection and
                // UserBackFromWorkSpaceSelect.
                _userSettings = SynergyStateManager.GetSingleton<SynergyBackendUserSettings>();
            });
        }

        /// <summary>
        /// Unity calls this when the application gains or loses focus; only regaining focus
        /// re-checks the token.
        /// </summary>
        private void OnApplicationFocus(bool hasFocus)
        {
            if (hasFocus)
            {
                CheckRefreshTokenExpiration();
            }
        }

        private void CheckRefreshTokenExpiration()
        {
            // Returns early unless the connection is Connected, so a re-login is never requested
            // while offline or still connecting.
            if (_userState.ConnectionState.Value != SynergyUserState.NetworkState.Connected) return;

            if (_authentication.IsReLoginRequired())
            {
                // Goes through the callback handler rather than calling Authentication directly,
                // so the request takes the same UserReLogin path that the UI uses.
                _userState.CallbackHandler?.UserReLogin();
            }
        }

        /// <summary>
        /// True only when every link of the chain is present and the selected workspace id equals
        /// the fixed shared id; a null anywhere along the way yields false.
        /// </summary>
        public bool IsOnSharedCommonWorkspace()
        {
            if (_userState?.SelectedWorkSpace?.Value?.WorkspaceId == "belvoto-shared")
            {
                return true;
            }

            return false;
        }

        public Authentication Authentication { get { return _authentication; } }

        /// <summary>
        /// Runs on each UserName change and stores a hash of the name in HashUserName.
        /// </summary>
        private void UpdateHashUserName()
        {
            _userState.HashUserName.Set(HashGenerator.GetHashString(_userState.UserName), false);
        }

        /*
         * ==============
         * Initialise state
         */
        public void AutoStart()
        {
            // Must run after Init; either auto mode is treated as if the intro had already run.
            bool autoLaunchMode = _userState.AutolaunchState.Value != SynergyUserState.EAutolaunchState.Inactive;
            bool autoTestMode = _userState.AutoTestMode.Value;

            // Offline mode sets flow and login to their offline values, marks analytics offline
            // and hands off to the offline auto-launch check; it returns before RunAutoStart, so
            // no online authentication starts.
            if (_userState.OfflineMode.Value)
            {
                _userState.UserFlowState.Set(SynergyUserState.FlowState.Offline, true);
                _userState.UserLoginState.Set(SynergyUserState.LoginState.OfflineLogin, true);
                AnalyticsManager.Offline = true;

                BelvoTo.Utilities.MonoSingleton<BelvoTo.Synergy.Shared.DeepLink.SpecialStateEntryPoint>.Instance.CheckOfflineAutoLaunch();
                return;
            }

            // Example: on a first run with no auto modes the stored value is empty, so the else
            // branch drops any saved login and starts the intro at WelcomeAnimation; once
            // DoEndIntro has stored YesValue, the next run goes straight to Active.
            if (_hasRunIntro.Get() == YesValue || autoLaunchMode || autoTestMode)
            {
                _userState.UserFlowState.Set(SynergyUserState.FlowState.Active, true);
            }
            else
            {
                _authentication.ClearSavedLogin();
                SynergyStateManager.CallbackAsOne(() =>
                {
                    _userState.UserFlowState.Set(SynergyUserState.FlowState.Intro, false); // have to set this before changing the login state to hide the UI state correctly when going into main menu
                    _userState.UserIntroSubState.Set(SynergyUserState.IntroSubState.WelcomeAnimation, false);
                });
            }

            // Both online branches reach this call, and the flow state is always set before
            // authentication starts.
            _authentication.RunAutoStart();
        }

        /// <summary>
        /// Reacts to each login state change: records it for analytics, then inside the intro moves
        /// the sub-state along, and outside the intro opens workspace selection once the login
        /// reaches WorkspaceSelection.
        /// </summary>
        private void OnLoginStateChanged()
        {
            new CustomAnalyticsEvent("LoginStateChanged", new Dictionary<string, object> { { "State", _userState.UserLoginState.ToString() } });

            if (_userState.UserFlowState.Value == SynergyUserState.FlowState.Intro)
            {
                switch (_userState.UserLoginState.Value)
                {
                    // Ready leaves the intro sub-state unchanged.
                    case SynergyUserState.LoginState.Ready:
                        break;

                    case SynergyUserState.LoginState.WorkspaceSelection:
                        // Reaching workspace selection during the intro shows the control
                        // explanation first; the user's continue callback then runs
                        // GoToWorkspaceSelection.
                        _userState.UserIntroSubState.Set(SynergyUserState.IntroSubState.ControlExplanation);
                        break;

                    case SynergyUserState.LoginState.WorkspaceJoined:
                        // Only a join that follows the workspace explanation advances to avatar
                        // selection; a join seen in any other sub-state is ignored here.
                        if (_userState.UserIntroSubState.Value == SynergyUserState.IntroSubState.WorkspaceExplanation)
                        {
                            _userState.UserIntroSubState.Set(SynergyUserState.IntroSubState.AvatarSelection);
                        }
                        break;
                }
            }
            else if (_userState.UserLoginState.Value == SynergyUserState.LoginState.WorkspaceSelection)
            {
                GoToWorkspaceSelection();
            }
        }

        /// <summary>
        /// Forwards through CallbackHandler, which Init sets to this object, so while it stays that
        /// way a flow change ends in the UserSetFlowState analytics event below; the intro
        /// sub-state handler works the same way.
        /// </summary>
        private void OnUserFlowStateChanged()
        {
            _userState.CallbackHandler?.UserSetFlowState(_userState.UserFlowState);
        }

        private void OnUserIntroSubStateChanged()
        {
            _userState.CallbackHandler?.UserSetIntroSubState(_userState.UserIntroSubState);
        }

        /*
         * =============
         * Logout / cleanup
         */
        private void OnDestroy()
        {
            // Null when Init never ran, hence the check before detaching the event.
            if (_matchMaker != null)
            {
                _matchMaker.ConnectionStateChanged -= OnConnectionStateChanged;
            }

            SynergyStateManager.ClearAllSubscriptions(this);
            _userState?.UnPublish();
            _userState = null;
        }

        /// <summary>
        /// Mirrors each match maker change into the user state, where the ConnectionState
        /// subscription from Init then runs CheckRefreshTokenExpiration.
        /// </summary>
        private void OnConnectionStateChanged(SynergyUserState.NetworkState state, SynergyUserState.NetworkState oldState)
        {
            _userState.ConnectionState.Set(state);
        }

        #region Callbacks from UI

        /// <summary>
        /// Stores the sub-state without any login or flow check.
        /// </summary>
        public void UserSetCreateArSubState(SynergyUserState.CreateArSpaceSubState subState)
        {
            _userState.UserCreateArSpaceSubState.Set(subState);
        }

        void SynergyUserState.ICallbackHandler.UserSetUserLoginName(string username)
        {
            // The name can change only in Ready, the username and password prompt, or one of the
            // three error states; in any other state the request is logged and dropped.
            if (_userState.UserLoginState.Value == SynergyUserState.LoginState.Ready || _userState.UserLoginState.Value == SynergyUserState.LoginState.PromptForUsernameAndPassword ||
                _userState.UserLoginState.Value == SynergyUserState.LoginState.LoginError ||
                _userState.UserLoginState.Value == SynergyUserState.LoginState.RegistrationError ||
                _userState.UserLoginState.Value == SynergyUserState.LoginState.CloudLoginError)
            {
                _userState.UserLoginName.Set(username, false);
            }
            else
            {
                Debug.LogWarning($"Attempt to change user login name while in state {_userState.UserLoginState.ToString()}");
            }
        }

        /// <summary>
        /// Allowed states match those for the login name; only whether a password was entered is
        /// stored here, not the password itself.
        /// </summary>
        void SynergyUserState.ICallbackHandler.UserSetPasswordGiven(bool passwordEntered)
        {
            if (_userState.UserLoginState.Value == SynergyUserState.LoginState.Ready || _userState.UserLoginState.Value == SynergyUserState.LoginState.PromptForUsernameAndPassword ||
                _userState.UserLoginState.Value == SynergyUserState.LoginState.LoginError ||
                _userState.UserLoginState.Value == SynergyUserState.LoginState.RegistrationError ||
                _userState.UserLoginState.Value == SynergyUserState.LoginState.CloudLoginError)
            {
                _userState.UserPasswordEntered.Set(passwordEntered, false);
            }
            else
            {
                Debug.LogWarning($"Attempt to make changes to password while in state {_userState.UserLoginState.ToString()}");
            }
        }

        /// <summary>
        /// As an async void method, callers cannot await the login. A missing username or code sets
        /// a LoginFailed error with a fixed text and returns without changing the login state.
        /// </summary>
        async void SynergyUserState.ICallbackHandler.EntraIdLogin(SynergyUserState.EntraIdLoginInfo loginInfo)
        {
            if(string.IsNullOrEmpty(loginInfo.Username) || string.IsNullOrEmpty(loginInfo.Code))
            {
                SynergyStateManager.CallbackAsOne(() =>
                {
                    _userState.LatestLoginError.Set(SynergyUserState.LoginError.LoginFailed, false);
                    _userState.LatestErrorText.Set("SSO login failed", false);
                });
                return;
            }

            // Accepts the same states as the password login plus EntraIdLoginWait; the login name
            // is stored before the login is awaited.
            if (_userState.UserLoginState.Value == SynergyUserState.LoginState.Ready || _userState.UserLoginState.Value == SynergyUserState.LoginState.PromptForUsernameAndPassword
                || _userState.UserLoginState.Value == SynergyUserState.LoginState.LoginError
                || _userState.UserLoginState.Value == SynergyUserState.LoginState.RegistrationError
                || _userState.UserLoginState.Value == SynergyUserState.LoginState.CloudLoginError
                || _userState.UserLoginState.Value == SynergyUserState.LoginState.EntraIdLoginWait
                )
            {
                _userState.UserLoginName.Set(loginInfo.Username, false);
                await _authentication.EntraIdLogin(loginInfo);
            }
            else
            {
                Debug.LogWarning($"Attempt to login while in state {_userState.UserLoginState.Value.ToString()}");
            }
        }

        async void SynergyUserState.ICallbackHandler.IdentityServerLogin(SynergyUserState.UsernamePasswordLoginInfo loginInfo)
        {
            // When both username and password are empty, an error with a fixed text is set and no
            // login is attempted.
            if (string.IsNullOrEmpty(loginInfo.Username) && string.IsNullOrEmpty(loginInfo.Password))
            {
                SynergyStateManager.CallbackAsOne(() =>
                {
                    _userState.LatestLoginError.Set(SynergyUserState.LoginError.LoginFailed, false);
                    _userState.LatestErrorText.Set("Empty username and password", false);
                });
                return;
            }
            
            // Allowed states match UserSetUserLoginName; the name is stored before Authentication
            // performs the login.
            if (_userState.UserLoginState.Value == SynergyUserState.LoginState.Ready || _userState.UserLoginState.Value == SynergyUserState.LoginState.PromptForUsernameAndPassword ||
                _userState.UserLoginState.Value == SynergyUserState.LoginState.LoginError ||
                _userState.UserLoginState.Value == SynergyUserState.LoginState.RegistrationError ||
                _userState.UserLoginState.Value == SynergyUserState.LoginState.CloudLoginError)
            {
                _userState.UserLoginName.Set(loginInfo.Username, false);
                await _authentication.IdentityServerLogin(loginInfo);
            }
            else
            {
                Debug.LogWarning($"Attempt to login while in state {_userState.UserLoginState.Value.ToString()}");
            }
        }

        void SynergyUserState.ICallbackHandler.UserLogout()
        {
            _authentication.Logout();
        }

        void SynergyUserState.ICallbackHandler.UserReLogin()
        {
            _authentication.ReLogin();
        }

        /// <summary>
        /// Unlike the other handlers this returns a Task, so callers can await account deletion.
        /// </summary>
        async Task SynergyUserState.ICallbackHandler.UserDelete()
        {
            await _authentication.DeleteCurrentLoggedInUser();
        }

        void SynergyUserState.ICallbackHandler.UserSelectWorkSpace(WorkspaceAccess workSpaceAccess)
        {
            //note: now loginstate should be only here to prevent the work flow not follow exprected.
            if (_userState.UserLoginState.Value < SynergyUserState.LoginState.WorkspaceSelection)
            {
                // The comparison uses LoginState's numeric order, so every state declared before
                // WorkspaceSelection is rejected.
                Debug.LogError($"Can not select workspace in state {_userState.UserLoginState.Value.ToString()}");
                return;
            }

            _authentication.DoSelectWorkSpace(workSpaceAccess);
        }

        /// <summary>
        /// Acts only in DisconnectedWait: it looks up the remembered workspace id in the current
        /// organization list and, when it is found, clears errors and selects that workspace again;
        /// otherwise nothing happens.
        /// </summary>
        void SynergyUserState.ICallbackHandler.UserBackFromWorkSpaceSelect()
        {
            if (_userState.UserLoginState.Value == SynergyUserState.LoginState.DisconnectedWait)
            {
                // A missing settings singleton or remembered id passes null down to the lookup.
                WorkspaceAccess latestWorkspace = GetWorkspaceAccess(_userSettings?.LatestWorkspaceId?.Value);
                if (latestWorkspace != null)
                {
                    SynergyStateManager.CallbackAsOne(() =>
                    {
                        _authentication.ClearErrorState();
                        _authentication.DoSelectWorkSpace(latestWorkspace);
                    });
                }
            }
        }

        /// <summary>
        /// Only records an analytics event; it changes no state.
        /// </summary>
        void SynergyUserState.ICallbackHandler.UserSetFlowState(SynergyUserState.FlowState flowState)
        {
            new CustomAnalyticsEvent("UserFlowChanged", new Dictionary<string, object> { { "State", flowState.ToString() } });
        }

        void SynergyUserState.ICallbackHandler.UserSetIntroSubState(SynergyUserState.IntroSubState subState)
        {
            new CustomAnalyticsEvent("UserIntroSubStateChanged", new Dictionary<string, object> { { "State", subState.ToString() } });
        }

        /// <summary>
        /// Auto login can only be toggled in Ready or the username and password prompt; in other
        /// states the request is logged and ignored.
        /// </summary>
        void SynergyUserState.ICallbackHandler.RequestStayLogin(bool enabled)
        {
            if (_userState.UserLoginState == SynergyUserState.LoginState.Ready || _userState.UserLoginState == SynergyUserState.LoginState.PromptForUsernameAndPassword)
            {
                _userState.UserWillAutoLogin.Set(enabled, false);
            }
            else
            {
                Debug.LogWarning($"Will not change auto login when in state {_userState.UserLoginState.Value.ToString()}");
                return;
            }
        }

        /// <summary>
        /// Acts only in the intro while the control explanation is showing, so a repeated or late
        /// continue is ignored.
        /// </summary>
        void SynergyUserState.ICallbackHandler.UserContinueFromControlExplanation()
        {
            if (_userState.UserFlowState.Value == SynergyUserState.FlowState.Intro)
            {
                if (_userState.UserIntroSubState.Value != SynergyUserState.IntroSubState.ControlExplanation)
                {
                    return;
                }

                GoToWorkspaceSelection();
            }
        }

        /// <summary>
        /// Acts only in the intro's avatar selection step; the remembered workspace id is cleared
        /// before selection runs again.
        /// </summary>
        void SynergyUserState.ICallbackHandler.UserContinueFromAvatarSelection()
        {
            if (_userState.UserFlowState.Value == SynergyUserState.FlowState.Intro)
            {
                if (_userState.UserIntroSubState.Value != SynergyUserState.IntroSubState.AvatarSelection)
                {
                    return;
                }

                // reset special entry points such as es.de
                _userSettings?.CallbackHandler.InternalSetLatestWorkspaceId(null);
                GoToWorkspaceSelection();
            }
        }

        /// <summary>
        /// Thin entry point; DoEndIntro itself checks whether ending is allowed.
        /// </summary>
        void SynergyUserState.ICallbackHandler.UserEndIntro()
        {
            DoEndIntro();
        }

        /*
         * =========
         * Advance from Intro on certain circumstances
         */
        private void DoEndIntro()
        {
            // The intro can end only after a workspace is joined; in any other state the call does
            // nothing.
            if (_userState.UserFlowState.Value == SynergyUserState.FlowState.Intro &&
                _userState.UserLoginState.Value == SynergyUserState.LoginState.WorkspaceJoined)
            {
                SessionBrowser.GoToTemplateFirst = false; // on return to the manager go to the project screen first

                // can only happen at that stage to work with the state manager correctly.
                SynergyStateManager.CallbackAsOne(() =>
                {
                    // Storing YesValue makes later AutoStart calls skip the intro; the flag, flow
                    // and sub-state changes are passed together in one CallbackAsOne call.
                    _hasRunIntro.Set(YesValue);
                    _userState.UserFlowState.Set(SynergyUserState.FlowState.Active);
                    _userState.UserIntroSubState.Set(SynergyUserState.IntroSubState.None);
                });
            }
        }

        /// <summary>
        /// In CheckingServerVersion the check simply runs again; from any other state a forced
        /// retry first resets the login state to Init, while an unforced one is logged and dropped.
        /// </summary>
        void SynergyUserState.ICallbackHandler.UserRequestVersionCheckRetry(bool forced)
        {
            if (_userState.UserLoginState.Value != SynergyUserState.LoginState.CheckingServerVersion)
            {
                if (forced)
                {
                    _userState.UserLoginState.Set(SynergyUserState.LoginState.Init);
                }
                else
                {
                    Debug.LogWarning($"Requested version check retry from state {_userState.UserLoginState.Value.ToString()}");
                    return;
                }
            }

            _authentication.RunAutoStart(); // if in wrong state, will just retry, and not cause problems, so long as it doesn't tell the server it is a new client.
        }

        /// <summary>
        /// Passes the email on without any state check.
        /// </summary>
        void SynergyUserState.ICallbackHandler.UserForgotPassword(string email)
        {
            _authentication.SendForgotPassword(email);
        }

        #endregion

        /// <summary>
        /// Marking the flow ChangingWorkSpace blocks auto selection in GoToWorkspaceSelection, and
        /// passing true keeps the remembered workspace id; that method then returns the flow to
        /// Active and leaves the login in DisconnectedWait for a manual pick.
        /// </summary>
        void SynergyUserState.ICallbackHandler.UserChangeWorkSpace()
        {
            _userState.UserFlowState.Set(SynergyUserState.FlowState.ChangingWorkSpace);
            GoToWorkspaceSelection(true);
        }

        /// <summary>
        /// Advances from GameSyncWait to WorkspaceSelection once the user state data is unpacked;
        /// in any other state the signal is ignored, so a late or repeated call does not move the
        /// login state.
        /// </summary>
        void SynergyUserState.ICallbackHandler.InternalUserStateUnpacked()
        {
            if (_userState.UserLoginState.Value != SynergyUserState.LoginState.GameSyncWait)
            {
                return;
            }

            _userState.UserLoginState.Set(SynergyUserState.LoginState.WorkspaceSelection);
        }

        /// <summary>
        /// Same pattern for the multiplayer parameters: PhotonSyncWait moves to WorkspaceJoined,
        /// which during the intro lets OnLoginStateChanged advance to avatar selection.
        /// </summary>
        void SynergyUserState.ICallbackHandler.PhotonParametersUnpacked()
        {
            if (_userState.UserLoginState.Value != SynergyUserState.LoginState.PhotonSyncWait)
            {
                return;
            }

            _userState.UserLoginState.Set(SynergyUserState.LoginState.WorkspaceJoined);
        }

        /*
         * ======
         *  and on to the next subsystem, which will load everything and connect with Photon
         */

        // selects a workspace from the current organization (must exist in the list of available and fail otherwise).
        private void GoToWorkspaceSelection(bool keepCurrentSelection=false)
        {
            // Uses LoginState's numeric order like UserSelectWorkSpace; without organization info
            // or an organization list it also returns silently.
            if (_userState.UserLoginState.Value < SynergyUserState.LoginState.WorkspaceSelection)
            {
                Debug.Log($"Cannot go to workspace selection from login state {_userState.UserLoginState.Value.ToString()}");
                return;
            }

            UserInfo userInfo = _userState.UserOrganizationInfo.Value;
            if(userInfo == null)
            {
                return;
            }

            OrganizationAccess[] availableOrganizations = userInfo?.UserAccessResponse?.organizationAccess;
            if (availableOrganizations == null)
            {
                return;
            }

            // selectedWorkSpace holds the remembered workspace when it is found;
            // workspaceToAutoselect ends as the last non-null workspace visited and is used only
            // when an automatic pick applies.
            WorkspaceAccess selectedWorkSpace = null;
            WorkspaceAccess workspaceToAutoselect = null;
            int workSpaceCount = 0;

            // loop through organizations; if there is only a single one, always select and go to that.
            foreach (var orgScope in availableOrganizations)
            {
                if (orgScope == null)
                {
                    continue;
                }

                foreach (var workSpaceScope in orgScope.Workspaces)
                {
                    if (workSpaceScope == null)
                    {
                        continue;
                    }

                    workSpaceCount++;
                    workspaceToAutoselect = workSpaceScope;

                    // The remembered id is ignored during the intro, so the intro never rejoins a
                    // previous workspace on its own.
                    if (_userState.UserFlowState.Value != SynergyUserState.FlowState.Intro &&
                        _userSettings != null &&
                        workSpaceScope.WorkspaceId == _userSettings.LatestWorkspaceId.Value)
                    {
                        selectedWorkSpace = workSpaceScope;
                    }
                }
            }

            // With no workspaces at all, nothing changes and the login state stays where it was.
            if (workSpaceCount < 1)
            {
                return;
            }

            if (selectedWorkSpace == null)
            {
                // Example: flow Active, a remembered id that matches none of three workspaces, and
                // no auto mode leaves the selection null, so the user picks manually; with exactly
                // one workspace across all organizations, or in autolaunch or auto-test mode, the
                // last workspace found is chosen.
                if (workSpaceCount == 1 ||
                    _userState.AutolaunchState.Value != SynergyUserState.EAutolaunchState.Inactive ||
                    _userState.AutoTestMode.Value)
                {
                    selectedWorkSpace = workspaceToAutoselect;
                }
            }

            SynergyStateManager.CallbackAsOne(() =>
            {
                // The sub-state is set to WorkspaceExplanation on every path, also outside the
                // intro.
                _userState.UserIntroSubState.Set(SynergyUserState.IntroSubState.WorkspaceExplanation); 

                // will select automatically a workspace to connect to when complete. 
                if (selectedWorkSpace != null &&
                    _userState.LatestLoginError.Value == SynergyUserState.LoginError.None &&
                    _userState.UserFlowState.Value != SynergyUserState.FlowState.ChangingWorkSpace) // do not auto select workspace when changing it.
                {
                    // Joins automatically only when no login error is pending and the user is not
                    // deliberately changing workspaces.
                    _authentication.DoSelectWorkSpace(selectedWorkSpace);
                }
                else // make all error states limited to join phase and remove these again.
                {
                    // Otherwise errors are cleared, the remembered id is dropped unless
                    // keepCurrentSelection is set, ChangingWorkSpace returns to Active, and the
                    // login waits in DisconnectedWait for a manual choice.
                    _authentication.ClearErrorState();

                    if (_userSettings != null && !keepCurrentSelection) // do not forget interrupted session as we want a continuation of that whenever we come back here.
                    {
                        _userSettings.CallbackHandler.InternalSetLatestWorkspaceId(null);
                    }
                    //reset the flow state to the active
                    if (_userState.UserFlowState.Value == SynergyUserState.FlowState.ChangingWorkSpace)
                    {
                        _userState.UserFlowState.Set(SynergyUserState.FlowState.Active);
                    }

                    // below case where it is not connected to a workspace, it will go to workspace selection
                    _userState.UserLoginState.Set(SynergyUserState.LoginState.DisconnectedWait);
                }
            });
        }

        /// <summary>
        /// Linear search over all organizations for the first workspace whose id equals
        /// workspaceId; it returns null when the organization list is missing or nothing matches.
        /// </summary>
        private WorkspaceAccess GetWorkspaceAccess(string workspaceId)
        {
            if (_userState.UserOrganizationInfo?.Value?.UserAccessResponse?.organizationAccess == null)
            {
                return null;
            }

            foreach (var organizationAccess in _userState.UserOrganizationInfo.Value.UserAccessResponse.organizationAccess)
            {
                // As in the selection loop, null organizations or workspaces are skipped here.
                if (organizationAccess == null)
                {
                    continue;
                }

                foreach (var workspaceAccess in organizationAccess.Workspaces)
                {
                    if (workspaceAccess != null && workspaceAccess.WorkspaceId == workspaceId)
                    {
                        return workspaceAccess;
                    }
                }
            }

            return null;
        }
    }
}
