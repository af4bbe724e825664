using System.Collections.Generic;
using System.Threading.Tasks;
using BelvoTo.InternalBackend;
using BelvoTo.InternalBackend.Analytics;
using BelvoTo.Synergy.IdentityClient;
using BelvoTo.UnityUtil;
using Synergy.StateManager;

namespace Synergy.SynergyAppState
{
    /// <summary>
    /// The signed-in user: login progress and errors, the user flow (intro, main menu, workspace
    /// change), the connection and the selected workspace. Published by UserManager, which is the
    /// CallbackHandler the UI calls to act on it.
    /// Enum members written under two names in the scripts (older and newer spellings of the same
    /// state) are one value here.
    /// </summary>
    public class SynergyUserState : StateHolder<SynergyUserState>
    {
        public interface ICallbackHandler
        {
            void UserSetUserLoginName(string username);
            void UserSetPasswordGiven(bool passwordEntered);
            void EntraIdLogin(EntraIdLoginInfo loginInfo);
            void IdentityServerLogin(UsernamePasswordLoginInfo loginInfo);
            void UserLogout();
            void UserReLogin();
            Task UserDelete();
            void UserSelectWorkSpace(WorkspaceAccess workSpaceAccess);
            void UserBackFromWorkSpaceSelect();
            void UserSetFlowState(FlowState flowState);
            void UserSetIntroSubState(IntroSubState subState);
            void UserSetCreateArSubState(CreateArSpaceSubState subState);
            void RequestStayLogin(bool enabled);
            void UserContinueFromControlExplanation();
            void UserContinueFromAvatarSelection();
            void UserEndIntro();
            void UserRequestVersionCheckRetry(bool forced);
            void UserForgotPassword(string email);
            void UserChangeWorkSpace();
            void InternalUserStateUnpacked();
            void PhotonParametersUnpacked();
        }

        /// <summary>
        /// The sign-in progress, in the order a sign-in goes through it: scripts compare with
        /// &lt; and &gt;= (e.g. "below LoggedIn", "at least ApplyingAppSettings").
        /// </summary>
        public enum LoginState
        {
            Init,
            LoggedOut,
            NotLoggedIn,
            Error,
            LoginError,
            CloudLoginError,
            RegistrationError,
            InvalidLogin,
            InvalidAccount,
            LoginFailed,
            LoginFailedOffline,
            SessionExpired,
            DemoEnded,
            ClientVersionCheckFailed,
            OperationCancelled,
            FailedButContinue,
            CheckingVersion,
            CheckingServerVersion,
            StartDiscovery,
            SetupBackend,
            HasValidVersion,
            CheckingLogin,
            AttemptingRefreshTokenLogin,
            LoggingInWithRefreshToken,
            PromptForUsernameAndPassword,
            AwaitingCredentials,
            WaitingForUserResponse,
            SendingForgotPassword,
            ShowForgotPasswordSuccess,
            ShowForgotPasswordError,
            ResetPasswordInProgress,
            AwaitingSupportForm,
            MigrateAccountOptionsPoll,
            BOOKADEMO,
            EntraIdLoginWait,
            PingLogin,
            LoggingIn,
            LoginInProgress,
            SsoLoginInProgress,
            ReLoginInProgress,
            RenewInProgress,
            AUTHENTICATED_WITH_IDENTITY,
            LoggedIn,
            LoggedInWithUserName,
            CheckingIfUserHasSingleWorkspaceAndOrganization,
            GameSyncWait,
            WorkspaceSelection,
            DisconnectedWait,
            WorkspaceSwitch,
            WORKSPACE_SELECTED,
            LoadingApplicationSettings,
            ApplicationSettingsFailed,
            ApplyingAppSettings,
            LoadedTargetWorkspace,
            Ready,
            GuestMode,
            GET_FILE_LIST_SUCCESFULLY,
            GotResource,
            WorkspaceJoined,
            PhotonSyncWait,
            RoomReady,
            OfflineLogin,
            OfflineLoggedIn,
            LoggingOut,
            LOGGED_IN = LoggedIn,
            LoggedInAndConfirmedWorkspace = Ready,
            // The avatar configurator lists the workspace's avatar visuals from here on: the workspace is picked and its settings read.
            PartialLoggedIn = Ready,
            OnOrganizationSelect = DisconnectedWait,
            LoggedInOffline = OfflineLoggedIn,
            // The meeting lists refresh in this state: the user is in their workspace.
            DemoMode = WorkspaceJoined,
            // The workspace's settings are applied and the user is in it: the launchers go on from here.
            HasAppSettings = WorkspaceJoined,
            // The launchers set this before they sign the user in with the credentials they were given: the login takes them here.
            UserLoginInProgress = PromptForUsernameAndPassword,
            // The workspace the auto-test picked is loaded and the user is in it.
            WorkspaceInfoLoaded = WorkspaceJoined,
        }

        public enum FlowState
        {
            Undefined,
            None,
            Idle,
            LoadingApp,
            Intro,
            OVRUserIntroduction,
            Active,
            NOINTERACTION,
            SetupProfile,
            EditProfile,
            NameAvatarSelect,
            // The user menu's "name and avatar" opens the avatar configurator.
            AvatarConfigurator = NameAvatarSelect,
            AvatarCustomization,
            ChangingWorkSpace,
            WorkspaceChange,
            NewArSpace,
            ScanningQr,
            DownloadMenu,
            LoadingTrainingFromLms,
            BreakNetworkConnection,
            Offline,
            // The user menu's Go offline opens the offline download menu in this state.
            OfflineDownloadSpaces = DownloadMenu,
        }

        public enum IntroSubState
        {
            None,
            FREINTRO,
            WelcomeAnimation,
            Landing,
            ControlExplanation,
            WorkspaceExplanation,
            AvatarSelection,
            // The intro's avatar selection is the avatar configurator, which opens for it.
            AvatarConfigurator = AvatarSelection,
            AvatarCustomization,
        }

        public enum CreateArSpaceSubState
        {
            None,
            ScanningFloor,
            PlacingSpace,
        }

        /// <summary>
        /// The connection to the multiplayer service, from none to in a session: scripts compare
        /// with &lt; and &gt;= (e.g. "at least Authorized").
        /// </summary>
        public enum NetworkState
        {
            Unknown,
            NoNetwork,
            Offline,
            Failed,
            ERROR,
            AuthFailed,
            FailedLogIn,
            Disconnected,
            Disconnecting,
            NotLoggedIn,
            NOT_QUEUED,
            Connecting,
            Activating,
            Authorized,
            ConnectedToMasterServer,
            WorkspaceConnected,
            OutOfSynch,
            LoggedInAndSynched,
            // Connected as the session browser is, outside a session (the offline download menu needs it).
            Normal = LoggedInAndSynched,
            READY,
            COMPLETED,
            JoiningOrCreatingServerRoom,
            LeavingServerRoomJoining,
            SceneUnloading,
            SceneLoading,
            Connected_OfflineRoom,
            HOST_STARTED,
            JoinedRoom,
            ConnectedToRoom,
            IN_ROOM,
            Connected,
            // In a session's room: the match maker reports Connected there.
            InSession = Connected,
            CONNECTED = Connected,
            DISCONNECTED = Disconnected,
        }

        public enum PhotonConnectionState
        {
            Disconnected,
            Connecting,
            Connected,
            CONNECTED = Connected,
            DISCONNECTED = Disconnected,
            disconnected = Disconnected,
        }

        public enum LoginError
        {
            None,
            LoginFailed,
            GenericError,
            UnknownError,
            TechnicalIssues,
            RequestCancelled,
            BadEmailAddress,
            WrongPasswordOrEmailError,
            TooManyAttemptsError,
            UnauthenticatedError,
            InvalidClient,
            RefreshTokenError,
            RefreshTokenExpired,
            VersionCheckFailed,
            ClientVersionTooOld,
            Version_OldVersion,
            Version_PreloadData,
            FailedToGetOrganizationInformation,
            FailedToGetApplicationSettings,
            NoWorkspaceAccess,
            KickedFromWorkspace,
            Login_BackendDisabled,
            Network_NoInternet,
            Network_NotConnected,
            TlsError,
            Identity_WrongPass,
            Identity_NoAccount,
            Identity_TemporarilyLocked,
            Identity_DifferentAppForUser,
            Identity_NoExtensionAccountData,
            Identity_NoInternetToSteam,
            Identity_UsingEncryptedPasswordField,
            NoError = None,
        }

        /// <summary>
        /// Whether the app was started to launch into an organisation and workspace by itself;
        /// Normal (Inactive) is a plain start.
        /// </summary>
        public enum EAutolaunchState
        {
            Normal,
            AutomaticLogin,
            AutoLaunchingWaitingForConnection,
            AutoLaunchingUsingLogin,
            AutoLaunchingAnonymously,
            Inactive = Normal,
            None = Normal,
            Idle = Normal,
        }

        public enum LoadingBoxState
        {
            Normal,
            Opened,
            LoadingFile,
            Enabled = Opened,
            ACTIVE = Opened,
            Loadingbox = Opened,
        }

        public enum UserLoginType
        {
            Unknown,
            IdentityServer,
            Sso,
            Pelberia = IdentityServer,
            Email = IdentityServer,
            EntraID = Sso,
        }

        /// <summary>
        /// Whether the email typed at sign-in belongs to an account, and whether it is confirmed.
        /// </summary>
        public enum UserState
        {
            Unconfirmed,
            Registered,
            NotFound,
        }

        public class UsernamePasswordLoginInfo
        {
            public string Username;
            public string Password;
            public bool StayLoggedIn;
            public bool IsEditLocked;
        }

        public class EntraIdLoginInfo
        {
            public string Username;
            public string Code;
            public string Verifier;
            public bool StayLoggedIn;
        }

        public ICallbackHandler CallbackHandler;

        public StateField<LoginState> UserLoginState = new StateField<LoginState>(LoginState.Init, nameof(UserLoginState));
        public StateField<FlowState> UserFlowState = new StateField<FlowState>(FlowState.Undefined, nameof(UserFlowState));
        public StateField<IntroSubState> UserIntroSubState = new StateField<IntroSubState>(IntroSubState.None, nameof(UserIntroSubState));
        public StateField<CreateArSpaceSubState> UserCreateArSpaceSubState = new StateField<CreateArSpaceSubState>(CreateArSpaceSubState.None);
        public StateField<LoadingBoxState> UserLoadingBoxState = new StateField<LoadingBoxState>(LoadingBoxState.Normal);
        public StateField<NetworkState> ConnectionState = new StateField<NetworkState>(NetworkState.Unknown, nameof(ConnectionState));
        public StateField<PhotonConnectionState> PhotonState = new StateField<PhotonConnectionState>(PhotonConnectionState.Disconnected);

        public StateField<LoginError> LatestLoginError = new StateField<LoginError>(LoginError.None, nameof(LatestLoginError));
        public StateField<string> LatestErrorText = new StateField<string>("");

        /// <summary>
        /// The email typed at sign-in (and the one remembered from the last sign-in).
        /// </summary>
        public StateField<string> UserLoginName = new StateField<string>("");
        /// <summary>
        /// The name the user is shown under once signed in; no value before.
        /// </summary>
        public StateField<string> UserName = new StateField<string>();
        public StateField<string> HashUserName = new StateField<string>();
        public StateField<bool> UserPasswordEntered = new StateField<bool>(false);
        public StateField<bool> UserWillAutoLogin = new StateField<bool>(false);

        public StateField<EAutolaunchState> AutolaunchState = new StateField<EAutolaunchState>(EAutolaunchState.Normal);
        public StateField<bool> AutoTestMode = new StateField<bool>(false);
        public StateField<bool> OfflineMode = new StateField<bool>(false);
        public StateField<bool> InTrainingMode = new StateField<bool>(false);
        public StateField<bool> BasicLightsActive = new StateField<bool>(false);

        public StateField<VersionResponse> VersionResponse = new StateField<VersionResponse>();
        public StateField<List<HostCheckItem>> BadHostChecks = new StateField<List<HostCheckItem>>(new List<HostCheckItem>());
        public StateField<bool> CantConnectToHosts = new StateField<bool>(false);

        public StateField<UserInfo> UserOrganizationInfo = new StateField<UserInfo>(null);
        public StateField<WorkspaceAccess> SelectedWorkSpace = new StateField<WorkspaceAccess>(null);
        public StateField<ApplicationSettings> AppSettings = new StateField<ApplicationSettings>(null);
    }
}
