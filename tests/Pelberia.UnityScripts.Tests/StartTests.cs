using System.Linq;
using Pelberia.UnityHost;
using Synergy.StateManager;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Pelberia.UnityScripts.Tests
{
    /// <summary>
    /// The app's start, through the start scene's objects as the host builds them and the engine
    /// stand-in's player loop.
    /// </summary>
    public class StartTests : System.IDisposable
    {
        /// <summary>
        /// The objects and scenes other tests left (managers made on first use, a space's scenes) go first, so the start
        /// scene's own are the ones found.
        /// </summary>
        public StartTests()
        {
            ClearLeftovers();
        }

        /// <summary>The objects, build scenes and published states an earlier test left go, before a test loads the start scene.</summary>
        internal static void ClearLeftovers()
        {
            DestroyRoots();
            foreach (var path in StartScene.BuildScenes)
            {
                if (SceneManager.GetSceneByPath(path).isLoaded) SceneManager.UnloadSceneAsync(SceneManager.GetSceneByPath(path));
            }
            PlayerLoop.Run(() => StartScene.BuildScenes.All(path => !SceneManager.GetSceneByPath(path).isLoaded), 2f);
            UnPublishStates();
        }

        /// <summary>The messages of the given types that the app logs while the action runs.</summary>
        internal static System.Collections.Generic.List<string> LoggedWhile(System.Action action, params LogType[] types)
        {
            var logged = new System.Collections.Generic.List<string>();
            Application.LogCallback keep = (message, _, type) => { if (types.Contains(type)) logged.Add(message); };
            Application.logMessageReceived += keep;
            try
            {
                action();
            }
            finally
            {
                Application.logMessageReceived -= keep;
            }
            return logged;
        }

        /// <summary>
        /// Every state the scripts published goes, as the app starts with none: a script of the next start scene that
        /// awaits a state in its Awake, before the scene's managers publish theirs, would get an earlier scene's (the
        /// PIN prompt sent its PIN through a destroyed PIN manager and asked a destroyed fetcher for its preview).
        /// </summary>
        internal static void UnPublishStates()
        {
            var getSingleton = typeof(SynergyStateManager).GetMethod(nameof(SynergyStateManager.GetSingleton), new[] { typeof(bool) });
            foreach (var type in typeof(SynergyStateManager).Assembly.GetTypes().Where(t => !t.IsAbstract && typeof(StateHolderBase).IsAssignableFrom(t)))
            {
                while (getSingleton.MakeGenericMethod(type).Invoke(null, new object[] { false }) is StateHolderBase state)
                {
                    state.UnPublish();
                }
            }
        }

        [Fact]
        public void TheStartLoadsTheScenesUpToTheContentSceneAndOpensTheReception()
        {
            ScenePlayer.LoadStartScene();

            Assert.True(PlayerLoop.Run(() => SceneManager.GetSceneByPath(StartScene.ReceptionScene).isLoaded, 10f));

            Assert.False(SceneManager.GetSceneByBuildIndex(0).isLoaded);
            Assert.True(SceneManager.GetSceneByBuildIndex(1).isLoaded);
            Assert.Equal(2, SceneManager.GetActiveScene().buildIndex);
            Assert.True(SceneManager.GetSceneByPath(StartScene.BasicLightScene).isLoaded);
            Assert.NotNull(Object.FindObjectsOfType<Pelberia.Common.Setup.CommonSceneManager>().SingleOrDefault());
        }

        [Fact]
        public void TheStartReachesTheLoginPanelAndTheUserSignsInAndPicksAWorkspace()
        {
            var backend = XrBackend.Start();
            ScenePlayer.LoadStartScene();
            Synergy.SynergyAppState.SynergyUserState UserState() =>
                Synergy.StateManager.SynergyStateManager.GetSingleton<Synergy.SynergyAppState.SynergyUserState>(expectedToExist: false);

            Assert.True(PlayerLoop.Run(() => ScenePlayer.Find("UI2D/LoginPanel/Fields/Continue") != null &&
                UserState()?.UserLoginState.Value == Synergy.SynergyAppState.SynergyUserState.LoginState.PromptForUsernameAndPassword, 20f));

            var listing = ScenePlayer.ListActiveUi();
            Assert.Contains("UI2D/LoginPanel/Fields/Email: input field", listing);
            Assert.Contains("UI2D/LoginPanel/Fields/Continue: button \"Continue\"", listing);
            Assert.Contains("UI2D/LoginPanel/BookADemo: button \"Book a demo\"", listing);

            ScenePlayer.Execute("type UI2D/LoginPanel/Fields/Email trainer@xr.example");
            ScenePlayer.Execute("press UI2D/LoginPanel/Fields/Continue");
            Assert.True(PlayerLoop.Run(() => ScenePlayer.Find("UI2D/LoginPanel/LogIn") != null, 10f));
            ScenePlayer.Execute("type UI2D/LoginPanel/Fields/Password Trainer-2025");
            ScenePlayer.Execute("press UI2D/LoginPanel/LogIn");

            Assert.True(PlayerLoop.Run(() => UserState().UserOrganizationInfo.Value != null, 10f));
            Assert.Equal("trainer@xr.example", UserState().UserLoginName.Value);

            // The user's settings come from the backend, and past the intro's controls the workspaces are listed (the guest one left out).
            Assert.True(PlayerLoop.Run(() => UserState().UserIntroSubState.Value == Synergy.SynergyAppState.SynergyUserState.IntroSubState.ControlExplanation, 10f));
            Assert.Equal("Mika", Synergy.StateManager.SynergyStateManager.GetSingleton<Synergy.SynergyAppState.SynergyBackendUserSettings>().UserDisplayName.Value);
            ScenePlayer.Execute("press UI2D/ControlExplanation/Continue");
            const string workspaces = "UI2D/WorkspaceSelection/List/Organization(Clone)/Workspaces/";
            Assert.True(PlayerLoop.Run(() => ScenePlayer.Find(workspaces + "Workspace(Clone)") != null, 5f));
            listing = ScenePlayer.ListActiveUi();
            Assert.Contains("UI2D/WorkspaceSelection/List/Organization(Clone)/Title: text \"Harbor Works\"", listing);
            Assert.Contains(workspaces + "Workspace(Clone): button \"Assembly training\"\n" + workspaces + "Workspace(Clone): button \"Maintenance\"", listing.Replace("\r", ""));
            Assert.DoesNotContain("Visitors", listing);

            ScenePlayer.Execute("press " + workspaces + "Workspace(Clone)");
            Assert.True(PlayerLoop.Run(() => UserState().UserLoginState.Value == Synergy.SynergyAppState.SynergyUserState.LoginState.WorkspaceJoined, 10f));
            Assert.Equal("ws-assembly", UserState().SelectedWorkSpace.Value.WorkspaceId);
            Assert.True(PlayerLoop.Run(() => (string)backend.Store.Find("xrusersettings", "u-xr-trainer")["LatestWorkspaceId"] == "ws-assembly", 5f));

            // The session browser of the joined workspace: from its main menu the new space list shows the
            // workspace's spaces, and one started from its launch menu is loaded.
            const string browser = "UI2D/SessionBrowser/";
            Assert.True(PlayerLoop.Run(() => ScenePlayer.ListActiveUi().Contains(browser + "SideBar/MainMenuButton(Clone): button \"LMS CODE\""), 10f));
            // The user menu's name and avatar button opens the avatar configurator on its face page; its hair page
            // replaces it, and the name saved there is the user's display name.
            ScenePlayer.Execute("press " + browser + "UserName");
            ScenePlayer.Execute("press " + browser + "UserMenu/Root/NameAvatar");
            Assert.True(PlayerLoop.Run(() => ScenePlayer.Find("UI2D/AvatarConfigurator/Background/Face") != null, 2f));
            ScenePlayer.Execute("press UI2D/AvatarConfigurator/Background/Side/Hair");
            Assert.True(PlayerLoop.Run(() => ScenePlayer.Find("UI2D/AvatarConfigurator/Background/Hair") != null && ScenePlayer.Find("UI2D/AvatarConfigurator/Background/Face") == null, 2f));
            ScenePlayer.Execute("type UI2D/AvatarConfigurator/Background/DisplayName Mika H");
            Assert.Equal("Pressed UI2D/AvatarConfigurator/Background/Save", ScenePlayer.Execute("press UI2D/AvatarConfigurator/Background/Save"));
            Assert.True(PlayerLoop.Run(() => !ScenePlayer.ListActiveUi().Contains("UI2D/AvatarConfigurator/"), 2f));
            Assert.Equal("Mika H", Synergy.StateManager.SynergyStateManager.GetSingleton<Synergy.SynergyAppState.SynergyBackendUserSettings>().UserDisplayName.Value);
            ScenePlayer.Execute("press " + browser + "Back");
            // Leaving the training page fetches the meetings, and the planned one may be offered in a popup first.
            if (PlayerLoop.Run(() => ScenePlayer.Find("PopupManager/PopupCanvas/RequestPopup/Buttons/Button") != null, 2f))
            {
                ScenePlayer.Execute("press PopupManager/PopupCanvas/RequestPopup/Buttons/Button");
                Assert.True(PlayerLoop.Run(() => ScenePlayer.Execute("press " + browser + "Back").StartsWith("Pressed"), 3f));
            }
            Assert.True(PlayerLoop.Run(() => ScenePlayer.ListActiveUi().Contains(browser + "Frame/MainMenuButton(Clone): button \"NEW VIRTUAL\""), 5f));
            Assert.Equal("Pressed " + browser + "Frame/MainMenuButton(Clone)", ScenePlayer.Execute("press " + browser + "Frame/MainMenuButton(Clone)"));
            Assert.True(PlayerLoop.Run(() => ScenePlayer.Find(browser + "Frame/NewSpaceEntry(Clone)") != null, 5f), XrBackend.Diagnosis());
            Assert.Contains(browser + "Frame/NewSpaceEntry(Clone): button \"Pump hall\"\n" + browser + "Frame/NewSpaceEntry(Clone): button \"Training bay\"",
                ScenePlayer.ListActiveUi().Replace("\r", ""));
            ScenePlayer.Execute("press " + browser + "Frame/NewSpaceEntry(Clone)");
            Assert.True(PlayerLoop.Run(() => ScenePlayer.ListActiveUi().Contains(browser + "Launch/Start: button \"Start\"\n"), 5f));
            ScenePlayer.Execute("press " + browser + "Launch/Start");
            Assert.True(PlayerLoop.Run(() => Synergy.StateManager.SynergyStateManager.GetSingleton<Synergy.SynergyAppState.ContentSpaceManagerState>().LoadState.Value ==
                Synergy.SynergyAppState.ContentSpaceManagerState.SpaceLoadState.Ready, 10f));
            Assert.NotNull(Object.FindObjectOfType<Pelberia.Common.Multiplayer.Avatars.SynergyAvatarManager>().LocalAvatar.GetComponent<Pelberia.Common.Multiplayer.Avatars.SynergyAvatar>());

            // In the space the in-session menu shows: its participant list holds the user, its attention ping and web
            // browser appear before them, and leaving (cancelled once in its popup) closes the space and the menu.
            Synergy.SynergyAppState.ContentSpaceManagerState.SpaceLoadState LoadState() =>
                Synergy.StateManager.SynergyStateManager.GetSingleton<Synergy.SynergyAppState.ContentSpaceManagerState>().LoadState.Value;
            Assert.True(PlayerLoop.Run(() => ScenePlayer.Find("UI2D/WristMenu/Main/Participants") != null, 5f));
            ScenePlayer.Execute("press UI2D/WristMenu/Main/Participants");
            Assert.Contains("ParticipantList(Clone)/List/ParticipantEntry(Clone): button \"Mika (you)\"", ScenePlayer.ListActiveUi());
            ScenePlayer.Execute("press UI2D/WristMenu/Main/Ping");
            Assert.True(PlayerLoop.Run(() => ScenePlayer.Find("AttentionPing(Clone)") != null, 2f));
            ScenePlayer.Execute("press UI2D/WristMenu/Main/Browser");
            Assert.True(PlayerLoop.Run(() => ScenePlayer.ListActiveUi().Contains("/WebBrowser(Clone)/View: web view \"http://localhost:5080/xr/portal\" scrolled 0 px"), 5f));
            // The hand drags the browser's viewer; locked from the content list (the lock comes back through the room), it stays.
            var viewer = Object.FindObjectsOfType<BelvoTo.ContentSystem.Viewers.ViewerRoot>().Single(v => v.name == "ViewerRoot Web browser").transform;
            var viewerPath = $"Managers/ContentSpaceManager/{viewer.parent.name}/{viewer.name}";
            var start = viewer.position;
            Assert.StartsWith("Dragging", ScenePlayer.Execute($"drag {viewerPath} 0.5 0 0"));
            Assert.True(PlayerLoop.Run(() => viewer.position == start + new Vector3(0.5f, 0f, 0f), 3f));
            ScenePlayer.Execute("press UI2D/WristMenu/Main/Environment");
            const string entry = "ContentList(Clone)/List/Organization(Clone)/Workspaces/ContentEntry(Clone)/Normal/";
            ScenePlayer.Execute("press " + entry + "Lock");
            Assert.True(PlayerLoop.Run(() => ScenePlayer.Find(entry + "Unlock") != null, 2f));
            // The environment's audio falloff is switched from the content list.
            var environment = BelvoTo.Utilities.MonoSingleton<global::Common.Audio.Scripts.EnvironmentSettingsManager>.Instance;
            bool falloff = environment.SpatialFalloffEnabled;
            ScenePlayer.Execute("press ContentList(Clone)/List/Organization(Clone)/Workspaces/FalloffEntry(Clone)/Normal/Toggle");
            Assert.Equal(!falloff, environment.SpatialFalloffEnabled);
            ScenePlayer.Execute($"drag {viewerPath} 0 0.5 0");
            PlayerLoop.Run(() => false, 0.5f);
            Assert.Equal(start + new Vector3(0.5f, 0f, 0f), viewer.position);
            const string popupButtons = "PopupManager/PopupCanvas/RequestPopup/Buttons/";
            ScenePlayer.Execute("press UI2D/WristMenu/Main/Leave");
            Assert.Contains(popupButtons + "Button: button \"Cancel\"", ScenePlayer.ListActiveUi());
            ScenePlayer.Execute("press " + popupButtons + "Button");
            PlayerLoop.Run(() => false, 0.5f);
            Assert.Equal(Synergy.SynergyAppState.ContentSpaceManagerState.SpaceLoadState.Ready, LoadState());
            ScenePlayer.Execute("press UI2D/WristMenu/Main/Leave");
            Assert.Equal("Pressed " + popupButtons + "Button (1)", ScenePlayer.Execute("press " + popupButtons + "Button (1)"));
            Assert.True(PlayerLoop.Run(() => LoadState() == Synergy.SynergyAppState.ContentSpaceManagerState.SpaceLoadState.Idle, 5f));
            Assert.Null(ScenePlayer.Find("UI2D/WristMenu/Main"));
        }

        /// <summary>The start scene's objects go, so the other tests' scenes hold only their own.</summary>
        public void Dispose() => DestroyRoots();

        private static void DestroyRoots()
        {
            foreach (var root in Object.FindObjectsOfType<Transform>(true).Where(t => t.parent == null))
            {
                Object.Destroy(root.gameObject);
            }
            PlayerLoop.RunFrame();
        }
    }
}
