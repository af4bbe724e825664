using System.Linq;
using BelvoTo.UnityUtil;
using BelvoTo.Utilities;
using Newtonsoft.Json.Linq;
using Pelberia.UnityHost;
using Synergy.StateManager;
using Synergy.SynergyAppState;
using UnityEngine;

namespace Pelberia.UnityScripts.Tests
{
    /// <summary>
    /// The jobs on the app's backend, from the start scene as the host builds it, by the scene's own
    /// controls, against the backend stand-in: the account, the saved spaces, the PIN and the meetings.
    /// </summary>
    public class BackendJobsTests : System.IDisposable
    {
        /// <summary>
        /// Path prefix of the session browser, under which most of the tested controls sit.
        /// </summary>
        private const string Browser = "UI2D/SessionBrowser/";
        private readonly XrBackend _backend = XrBackend.Start();
        /// <summary>
        /// Deep copies taken before the test runs, so Dispose can restore the records that deleting
        /// the user or changing settings alters.
        /// </summary>
        private readonly JObject _user;
        private readonly JObject _settings;

        public BackendJobsTests()
        {
            // DeepClone keeps the copy apart from whatever later happens to the stored record.
            _user = (JObject)_backend.Store.Find("users", "u-xr-trainer").DeepClone();
            _settings = (JObject)_backend.Store.Find("xrusersettings", "u-xr-trainer").DeepClone();
        }

        [Fact]
        public void AUserWhoStaysLoggedInKeepsTheTokenUntilTheUserMenuDeletesTheAccountAndTheAppsEventsAreKept()
        {
            SignIn(stayLoggedIn: true);
            // Staying logged in has to leave a refresh token, or the later check that deletion
            // clears it would prove nothing.
            Assert.False(string.IsNullOrEmpty(LoginHolder.GetRefreshToken()));

            Press(Browser + "UserName");
            Press(Browser + "UserMenu/Root/DeleteUser");
            Assert.True(PlayerLoop.Run(() => ScenePlayer.ListActiveUi().Contains("RequestPopup/Header: text \"Delete user?\""), 5f));
            // Deletion asks twice, first "Delete user?" and then "Confirm delete", and Button (1)
            // confirms each time.
            Press("PopupManager/PopupCanvas/RequestPopup/Buttons/Button (1)");
            Assert.True(PlayerLoop.Run(() => ScenePlayer.ListActiveUi().Contains("RequestPopup/Header: text \"Confirm delete\""), 5f));
            Press("PopupManager/PopupCanvas/RequestPopup/Buttons/Button (1)");

            // Once the account is gone, the app returns to the login prompt, the backend no longer
            // has the user, and the saved token is cleared.
            Assert.True(PlayerLoop.Run(() => UserState().UserLoginState.Value == SynergyUserState.LoginState.PromptForUsernameAndPassword, 10f));
            Assert.Null(_backend.Store.Find("users", "u-xr-trainer"));
            Assert.True(string.IsNullOrEmpty(LoginHolder.GetRefreshToken()));
            // The analytics events sent by the deleted user's app stay in the store.
            Assert.True(PlayerLoop.Run(() => _backend.Store.All("xranalytics").Any(e => (string)e["name"] == "LoginStateChanged"), 10f));
        }

        [Fact]
        public void TheUserMenuOffersNoProcedureBuilderInAWorkspaceWhereTheUserDoesNotBuild()
        {
            LogIn();
            const string workspaces = "UI2D/WorkspaceSelection/List/Organization(Clone)/Workspaces/";
            // The intro's control explanation may come before the workspace list, so either one
            // ends the wait.
            Assert.True(PlayerLoop.Run(() => UserState().UserIntroSubState.Value == SynergyUserState.IntroSubState.ControlExplanation ||
                ScenePlayer.Find(workspaces + "Workspace(Clone)") != null, 10f));
            if (UserState().UserIntroSubState.Value == SynergyUserState.IntroSubState.ControlExplanation)
            {
                Press("UI2D/ControlExplanation/Continue");
            }

            // Maintenance, where the trainer is a member and no builder.
            var builder = Object.FindObjectsOfType<Pelberia.Common.UserMenu.UserMenu>(true).Single().transform.Find("Root/ProcedureBuilder").gameObject;
            // The builder entry is shown in the workspace that was joined first, so its hiding
            // below comes from the workspace change.
            Assert.True(builder.activeSelf);
            // The [2] picks one of the sibling Workspace(Clone) entries, the one the wait below
            // expects to be ws-maintenance.
            Press(workspaces + "Workspace(Clone)[2]");
            // Both have to hold at once: the selection has switched, and the menu has hidden the
            // builder in response.
            Assert.True(PlayerLoop.Run(() => UserState().SelectedWorkSpace.Value?.WorkspaceId == "ws-maintenance" && !builder.activeSelf, 10f));
        }

        [Fact]
        public void TheIntroEndsWithTheAvatarConfiguratorsSaveAndAUserWhoStaysLoggedInIsSignedInAtTheNextStart()
        {
            SignIn(stayLoggedIn: true);
            Assert.NotEqual(SynergyUserState.FlowState.Intro, UserState().UserFlowState.Value);

            // The next start: the saved login signs the user in and joins the last workspace, without the intro.
            StartTests.ClearLeftovers();
            // ClearLeftovers and a fresh start scene stand for the next launch. The refresh token
            // from this sign-in is still saved, because Dispose has not run yet.
            ScenePlayer.LoadStartScene();
            // UserState() may be null while the new scene starts, hence the ?. operator and the
            // longer limit.
            Assert.True(PlayerLoop.Run(() => UserState()?.UserLoginState.Value == SynergyUserState.LoginState.WorkspaceJoined, 20f));
            Assert.NotEqual(SynergyUserState.FlowState.Intro, UserState().UserFlowState.Value);
        }

        [Fact]
        public void ForgotPasswordAsksTheIdentityServerForAResetOfTheTypedEmailAndItsOkGivesTheLoginBack()
        {
            StartTests.ClearLeftovers();
            ScenePlayer.LoadStartScene();
            Assert.True(PlayerLoop.Run(() => ScenePlayer.Find("UI2D/LoginPanel/Fields/Continue") != null &&
                UserState()?.UserLoginState.Value == SynergyUserState.LoginState.PromptForUsernameAndPassword, 20f));
            ScenePlayer.Execute("type UI2D/LoginPanel/Fields/Email trainer@xr.example");
            Press("UI2D/LoginPanel/Fields/Continue");
            // Continue first takes the typed email, and Forgot password then asks for a reset of
            // that address.
            Press("UI2D/LoginPanel/Fields/ForgotPassword");

            Assert.True(PlayerLoop.Run(() => ScenePlayer.ListActiveUi().Contains("RequestPopup/Header: text \"Check your email\""), 10f));
            // The reset is stored against the trainer's user id, so the email was resolved to the
            // account.
            Assert.Contains(_backend.Store.All("xrpasswordresets"), r => (string)r["Email"] == "trainer@xr.example" && (string)r["User"] == "u-xr-trainer");
            // The popup's only button, Button, is its OK, and pressing it brings back the login
            // panel for the password.
            Press("PopupManager/PopupCanvas/RequestPopup/Buttons/Button");
            ScenePlayer.Execute("type UI2D/LoginPanel/Fields/Password Trainer-2025");
            Press("UI2D/LoginPanel/LogIn");
            // >= accepts LoggedIn or any later login state, such as a joined workspace.
            Assert.True(PlayerLoop.Run(() => UserState().UserLoginState.Value >= SynergyUserState.LoginState.LoggedIn, 10f));
        }

        [Fact]
        public void ASingleSignOnResultAfterTheLoginPanelIsGoneIsNotTakenByIt()
        {
            StartTests.ClearLeftovers();
            ScenePlayer.LoadStartScene();
            Assert.True(PlayerLoop.Run(() => ScenePlayer.Find("UI2D/LoginPanel/Fields/Continue") != null &&
                UserState()?.UserLoginState.Value == SynergyUserState.LoginState.PromptForUsernameAndPassword, 20f));
            // This email leads to single sign-on, which opens a web view instead of a password
            // field.
            ScenePlayer.Execute("type UI2D/LoginPanel/Fields/Email inspector@xr.example");
            Press("UI2D/LoginPanel/Fields/Continue");
            Assert.True(PlayerLoop.Run(() => SsoController.SafeInstance?.WebView?.Url != null, 10f));

            // The panel goes (as on a scene change) while the sign-in page is open, and then the page gives its code.
            Object.Destroy(ScenePlayer.Find("UI2D/LoginPanel"));
            PlayerLoop.RunFrame();
            var state = UserState().UserLoginState.Value;
            // LoggedWhile collects the errors and exceptions logged while the page delivers its
            // result; the test expects none.
            var errors = StartTests.LoggedWhile(() =>
            {
                var webView = SsoController.SafeInstance.WebView;
                // Redirects are off so that the sign-in page's Location header, which carries the
                // result, can be read and fed to the web view by hand.
                using var http = new System.Net.Http.HttpClient(new System.Net.Http.HttpClientHandler { AllowAutoRedirect = false });
                webView.LoadUrl(http.GetAsync(webView.Url).GetAwaiter().GetResult().Headers.Location.ToString());
                PlayerLoop.Run(null, 0.5f);
            }, LogType.Error, LogType.Exception);
            // The page gave its result (and closed); the gone panel took none of it.
            Assert.Null(SsoController.SafeInstance.WebView);
            Assert.Empty(errors);
            // The login state is unchanged from before the result, so nothing acted on it for the
            // destroyed panel.
            Assert.Equal(state, UserState().UserLoginState.Value);
        }

        [Fact]
        public void ASavedSpaceIsCopiedUnderANewNameAndTheCopyIsStarted()
        {
            SignIn();
            GoToMainMenu();
            // The [3] picks the main-menu entry that lists the saved spaces, as the wait below
            // checks; Diagnosis is the failure message if the list does not appear.
            Press(Browser + "Frame/MainMenuButton(Clone)[3]");
            Assert.True(PlayerLoop.Run(() => ScenePlayer.ListActiveUi().Contains(Browser + "Frame/ExistingSpaceEntry(Clone): button \"Pump hall\""), 5f), XrBackend.Diagnosis());

            Press(Browser + "Frame/ExistingSpaceEntry(Clone)/Duplicate");
            Assert.True(PlayerLoop.Run(() => ScenePlayer.Find(Browser + "Frame/InputPopup/Input") != null, 5f));
            ScenePlayer.Execute("type " + Browser + "Frame/InputPopup/Input Pump hall for Monday");
            // Button (1) confirms the input popup with the typed name.
            Press(Browser + "Frame/InputPopup/Buttons/Button (1)");
            Assert.True(PlayerLoop.Run(() => ScenePlayer.ListActiveUi().Contains(Browser + "Frame/ExistingSpaceEntry(Clone): button \"Pump hall for Monday\""), 10f));
            // Exactly one backend file carries the new name, so the copy was made once. Dispose
            // removes it.
            Assert.Single(_backend.Store.Where("xrfiles", f => (string)f["fileName"] == "Pump hall for Monday"));

            // Searching for "Monday" leaves only the copy in the list, so the press below opens
            // the copy and not the original.
            ScenePlayer.Execute("type " + Browser + "SearchBar/Search Monday");
            Press(Browser + "Frame/ExistingSpaceEntry(Clone)");
            Assert.True(PlayerLoop.Run(() => ScenePlayer.ListActiveUi().Contains(Browser + "Launch/SpaceName: text \"Pump hall for Monday\""), 5f));
            Press(Browser + "Launch/Start");
            Assert.True(PlayerLoop.Run(() => SpaceLoaded(), 10f));
        }

        [Fact]
        public void ASavedSpaceIsDeletedOnceItsDeletionIsConfirmed()
        {
            // A copy of the pump hall record under its own id and name gives the test a space to
            // delete without touching the seeded one. Dispose removes it again in case the
            // deletion fails.
            var space = (JObject)_backend.Store.Find("xrfiles", "f-space-pump-hall", "id").DeepClone();
            space["id"] = "f-space-old-layout";
            space["fileName"] = space["MetaData"]["Title"] = "Old layout";
            _backend.Store.Add("xrfiles", space, "id");
            SignIn();
            GoToMainMenu();
            Press(Browser + "Frame/MainMenuButton(Clone)[3]");
            Assert.True(PlayerLoop.Run(() => ScenePlayer.ListActiveUi().Contains(Browser + "Frame/ExistingSpaceEntry(Clone): button \"Old layout\""), 5f));
            // The search narrows the list to the new space, so Delete is pressed on that space's
            // entry.
            ScenePlayer.Execute("type " + Browser + "SearchBar/Search Old");
            Press(Browser + "Frame/ExistingSpaceEntry(Clone)/Delete");
            Assert.Contains(Browser + "Frame/RequestPopup/Message: text \"Delete Old layout?\"", ScenePlayer.ListActiveUi());
            Press(Browser + "Frame/RequestPopup/Buttons/Button (1)");
            // The record leaves the backend first; the list is then checked to stop showing the
            // name.
            Assert.True(PlayerLoop.Run(() => _backend.Store.Find("xrfiles", "f-space-old-layout", "id") == null, 10f));
            Assert.True(PlayerLoop.Run(() => !ScenePlayer.ListActiveUi().Contains("\"Old layout\""), 10f));
        }

        [Fact]
        public void GoOfflineListsTheTrainingSpacesAndOffersToGoOfflineOnceAPressedOneIsDownloaded()
        {
            const string menu = Browser + "UserMenu/DownloadSpacesForOfflineMenu/";
            SignIn();
            Press(Browser + "UserName");
            Press(Browser + "UserMenu/Root/GoOffline");
            Assert.True(PlayerLoop.Run(() => ScenePlayer.ListActiveUi().Contains(menu + "Frame/ExistingSpaceEntry(Clone): button \"Training bay\""), 5f));
            // Going offline stays disabled until at least one space has been downloaded.
            Assert.Contains(menu + "GoOffline: button \"Go offline\" disabled", ScenePlayer.ListActiveUi());

            Press(menu + "Frame/ExistingSpaceEntry(Clone)");
            Assert.True(PlayerLoop.Run(() => ScenePlayer.ListActiveUi().Contains(menu + "Downloads/DownloadProgress(Clone)/Name: text \"Training bay\"") &&
                !ScenePlayer.ListActiveUi().Contains(menu + "GoOffline: button \"Go offline\" disabled"), 10f));
            // The content system's storage now lists the space as available offline.
            Assert.Contains("f-space-training-bay", BelvoTo.ContentSystem.ContentSpaceManager.Instance.StorageManager.GetOfflineSpaceIds());
            Press(menu + "Close");
        }

        [Fact]
        public void ThePinPromptPreviewsThePinsSpace()
        {
            SignIn();
            // The side bar's LMS CODE button opens the PIN prompt.
            Press(Browser + "SideBar/MainMenuButton(Clone)");
            ScenePlayer.Execute("type UI2D/PinPrompt/Pin/Input hw4829");
            // Typing the PIN fetches its space for the preview, hence the longer limit.
            Assert.True(PlayerLoop.Run(() => ScenePlayer.ListActiveUi().Contains("UI2D/PinPrompt/Preview/Title: text \"Training bay\""), 15f));
            Assert.NotNull(ScenePlayer.Find("UI2D/PinPrompt/Preview/Enter"));
        }

        [Fact]
        public void ADeepLinkStartsASessionInTheSpaceOfItsLaunchRecordAndASecondLinkLeavesItForItsOwn()
        {
            SignIn();
            ScenePlayer.Execute("open sxr://launch?id=qr-pump-hall");
            // A loaded space alone would also pass for an earlier space, so the title ties it to
            // this link's launch record.
            Assert.True(PlayerLoop.Run(() => SpaceLoaded() && BelvoTo.ContentSystem.ContentSpaceManager.Instance.ActiveContentSpace.Title == "Pump hall", 10f));
            ScenePlayer.Execute("open sxr://launch?id=qr-training-bay");
            // The second link has to swap the running space for its own, and the title shows that
            // it did.
            Assert.True(PlayerLoop.Run(() => SpaceLoaded() && BelvoTo.ContentSystem.ContentSpaceManager.Instance.ActiveContentSpace.Title == "Training bay", 10f));
        }

        [Fact]
        public void ThePlannedMeetingsPopupLeadsToTheLiveMeetingsThePlannedTabListsThePlannedOneAndTheActiveOneIsJoined()
        {
            SignIn();
            // Leaving the training page is where the planned-meeting popup is offered.
            Press(Browser + "Back");
            // The planned meeting is offered in a popup that leads to the meetings.
            Assert.True(PlayerLoop.Run(() => ScenePlayer.ListActiveUi().Contains("RequestPopup/Header: text \"Planned session available\""), 5f));
            Press("PopupManager/PopupCanvas/RequestPopup/Buttons/Button");
            Press(Browser + "Pages/Sessions/Tabs/Session");
            // The Session tab must list the live meeting and leave out the planned one.
            Assert.True(PlayerLoop.Run(() => ScenePlayer.ListActiveUi().Contains(Browser + "Frame/MeetingEntry(Clone): button \"Weekly assembly review\"") &&
                !ScenePlayer.ListActiveUi().Contains("Safety walkthrough"), 5f));
            Press(Browser + "Pages/Sessions/Tabs/Planned");
            Assert.True(PlayerLoop.Run(() => ScenePlayer.ListActiveUi().Contains(Browser + "Frame/MeetingEntry(Clone): button \"Safety walkthrough\""), 5f));
            Press(Browser + "Pages/Sessions/Tabs/Session");
            // Going back to Session has to drop the planned meeting from the list again.
            Assert.True(PlayerLoop.Run(() => !ScenePlayer.ListActiveUi().Contains("Safety walkthrough"), 5f));
            Press(Browser + "Frame/MeetingEntry(Clone)");
            Assert.True(PlayerLoop.Run(() => SpaceLoaded(), 10f));

            // The in-session menu's screenshot goes to the workspace as the meeting's minutes, described as its screenshot.
            Press("UI2D/WristMenu/Main/Screenshot");
            Assert.True(PlayerLoop.Run(() => ScenePlayer.Find("ScreenshotUploader(Clone)/Form/Title") != null, 6f));
            ScenePlayer.Execute("type ScreenshotUploader(Clone)/Form/Title Review board");
            Press("ScreenshotUploader(Clone)/Form/Upload");
            Assert.True(PlayerLoop.Run(() => ScenePlayer.ListActiveUi().Contains("RequestPopup/Header: text \"Image uploaded\""), 5f));
            // The uploaded screenshot is removed from the store before the description is
            // asserted, so a failing assert still leaves no extra file for later tests.
            var store = XrBackend.Start().Store;
            var minutes = store.All("xrfiles").Single(file => (string)file["originalFileName"] == "Review board.jpg");
            store.Remove("xrfiles", (string)minutes["id"], "id");
            Assert.Equal("Screenshot of meeting \"Weekly assembly review\"", (string)minutes["MetaData"]["Description"]);
        }

        [Fact]
        public void ARuntestArgumentSignsInWithItsCredentialsJoinsItsWorkspaceAndPlaysItsTestSequence()
        {
            // The host started as the build machine starts the app, its backend setting pointing at the stand-in.
            var home = System.Environment.GetEnvironmentVariable("HOME");
            var data = System.IO.Path.Combine(home, ".local", "share", "DefaultCompany", "Pelberia.UnityHost");
            System.IO.Directory.CreateDirectory(data);
            System.IO.File.WriteAllText(System.IO.Path.Combine(data, "PlayerPrefs.json"),
                new JObject { ["Strings"] = new JObject { [BelvoTo.InternalBackend.BackendEnvironmentSetup.BackendUrlPref] = _backend.Url } }.ToString());
            // The output folder is unique per run, so a log left by an earlier run cannot satisfy
            // the wait.
            var output = System.IO.Path.Combine(home, "autotest-" + System.Guid.NewGuid().ToString("N"));
            var start = new System.Diagnostics.ProcessStartInfo("dotnet") { RedirectStandardInput = true, RedirectStandardOutput = true, UseShellExecute = false };
            start.ArgumentList.Add(typeof(ScenePlayer).Assembly.Location);
            // One argument, split by "|", gives runtest, the trainer's credentials, the workspace,
            // the test name and the output folder.
            start.ArgumentList.Add($"runtest|trainer@xr.example|Trainer-2025|ws-assembly|smoke|{output}");
            using var host = System.Diagnostics.Process.Start(start);
            // Standard output is redirected and read into an empty handler, so the child never
            // blocks on a full output pipe.
            host.OutputDataReceived += (_, _) => { };
            host.BeginOutputReadLine();
            try
            {
                var log = System.IO.Path.Combine(output, "smoke.log");
                var record = "";
                System.Threading.SpinWait.SpinUntil(() =>
                {
                    // The host creates the record before it writes its line: read until the line is there.
                    try
                    {
                        record = System.IO.File.ReadAllText(log);
                    }
                    catch (System.IO.IOException)
                    {
                    }

                    return record.EndsWith('\n');
                }, 90000);
                Assert.StartsWith("Test smoke started at 1920x1080", record);
            }
            finally
            {
                // "quit" on standard input asks the host to stop. A host still running after 10
                // seconds is killed so it does not outlive the test.
                host.StandardInput.WriteLine("quit");
                if (!host.WaitForExit(10000))
                {
                    host.Kill();
                }
            }
        }

        /// <summary>
        /// expectedToExist: false lets the state be missing between scenes; the waits on a fresh
        /// start scene use ?. for that case.
        /// </summary>
        private static SynergyUserState UserState() => SynergyStateManager.GetSingleton<SynergyUserState>(expectedToExist: false);

        private static bool SpaceLoaded() =>
            SynergyStateManager.GetSingleton<ContentSpaceManagerState>().LoadState.Value == ContentSpaceManagerState.SpaceLoadState.Ready;

        private static void Press(string path)
        {
            // The press is retried for up to 5 seconds until the reply is "Pressed " plus the
            // path, so a button that appears a few frames later is still pressed.
            Assert.True(PlayerLoop.Run(() => ScenePlayer.Execute("press " + path) == "Pressed " + path, 5f), "No button at " + path);
        }

        /// <summary>The user signs in at the login panel and joins Assembly training (through the intro's steps while it runs).</summary>
        private static void SignIn(bool stayLoggedIn = false)
        {
            LogIn(stayLoggedIn);

            const string workspace = "UI2D/WorkspaceSelection/List/Organization(Clone)/Workspaces/Workspace(Clone)";
            // Any of three stops the wait: the intro's control explanation, the workspace list, or
            // a workspace already joined from a saved choice.
            Assert.True(PlayerLoop.Run(() => UserState().UserIntroSubState.Value == SynergyUserState.IntroSubState.ControlExplanation ||
                ScenePlayer.Find(workspace) != null || UserState().UserLoginState.Value == SynergyUserState.LoginState.WorkspaceJoined, 10f));
            if (UserState().UserIntroSubState.Value == SynergyUserState.IntroSubState.ControlExplanation)
            {
                Press("UI2D/ControlExplanation/Continue");
            }
            // The workspace is pressed only when none has been joined yet.
            if (UserState().UserLoginState.Value != SynergyUserState.LoginState.WorkspaceJoined)
            {
                Press(workspace);
            }
            Assert.True(PlayerLoop.Run(() => UserState().UserLoginState.Value == SynergyUserState.LoginState.WorkspaceJoined, 10f));
            // The intro's last step, the avatar configurator, ends it once saved.
            if (UserState().UserFlowState.Value == SynergyUserState.FlowState.Intro)
            {
                Press("UI2D/AvatarConfigurator/Background/Save");
            }
            // The side bar's LMS CODE button marks the training page as ready.
            Assert.True(PlayerLoop.Run(() => ScenePlayer.ListActiveUi().Contains(Browser + "SideBar/MainMenuButton(Clone): button \"LMS CODE\""), 10f));
        }

        /// <summary>The trainer logs in from the start scene's login panel.</summary>
        private static void LogIn(bool stayLoggedIn = false)
        {
            // Leftovers from the last test are cleared before a fresh start scene is loaded.
            StartTests.ClearLeftovers();
            ScenePlayer.LoadStartScene();
            Assert.True(PlayerLoop.Run(() => ScenePlayer.Find("UI2D/LoginPanel/Fields/Continue") != null &&
                UserState()?.UserLoginState.Value == SynergyUserState.LoginState.PromptForUsernameAndPassword, 20f));
            ScenePlayer.Execute("type UI2D/LoginPanel/Fields/Email trainer@xr.example");
            Press("UI2D/LoginPanel/Fields/Continue");
            // The LogIn button appears only after Continue has taken the email.
            Assert.True(PlayerLoop.Run(() => ScenePlayer.Find("UI2D/LoginPanel/LogIn") != null, 10f));
            ScenePlayer.Execute("type UI2D/LoginPanel/Fields/Password Trainer-2025");
            if (stayLoggedIn)
            {
                // StayLoggedIn is pressed before LogIn, so the login keeps its refresh token.
                Press("UI2D/LoginPanel/StayLoggedIn");
            }
            Press("UI2D/LoginPanel/LogIn");
        }

        /// <summary>From the training page the browser goes back to its main menu; the planned-meeting popup may ask first.</summary>
        private static void GoToMainMenu()
        {
            Press(Browser + "Back");
            // The popup gets only 2 seconds to appear; without one the menu should show at once.
            if (PlayerLoop.Run(() => ScenePlayer.Find("PopupManager/PopupCanvas/RequestPopup/Buttons/Button (1)") != null, 2f))
            {
                Press("PopupManager/PopupCanvas/RequestPopup/Buttons/Button (1)");
            }
            Assert.True(PlayerLoop.Run(() => ScenePlayer.ListActiveUi().Contains(Browser + "Frame/MainMenuButton(Clone): button \"OPEN\""), 5f));
        }

        /// <summary>The start scene's objects go, and the backend's user, settings and files are as the data has them.</summary>
        public void Dispose()
        {
            // true includes inactive objects, so every root in the scene goes, hidden ones as
            // well.
            foreach (var root in Object.FindObjectsOfType<Transform>(true).Where(t => t.parent == null))
            {
                Object.Destroy(root.gameObject);
            }
            PlayerLoop.RunFrame();
            // Once the scene's scripts are gone, so that none hears the room left outside the player loop.
            if (Photon.Pun.PhotonNetwork.IsConnected)
            {
                Photon.Pun.PhotonNetwork.Disconnect();
            }
            // Published state singletons are withdrawn so the next test's scene builds its own.
            StartTests.UnPublishStates();
            Application.absoluteURL = "";
            // Clearing the token and the intro flag makes the next test start logged out, with the
            // intro.
            LoginHolder.SetRefreshToken(null);
            PlayerPrefs.DeleteKey("SynergyHasRunIntro_xcyzdasdf247");
            // Replace reports false when the user no longer exists, as after the deletion test,
            // and the copy is then added back.
            if (!_backend.Store.Replace("users", (JObject)_user.DeepClone()))
            {
                _backend.Store.Add("users", (JObject)_user.DeepClone());
            }
            _backend.Store.Replace("xrusersettings", (JObject)_settings.DeepClone());
            _backend.Store.Remove("xrfiles", _backend.Store.Where("xrfiles", f => (string)f["fileName"] == "Pump hall for Monday").FirstOrDefault()?["id"]?.ToString() ?? "", "id");
            _backend.Store.Remove("xrfiles", "f-space-old-layout", "id");
        }
    }
}
