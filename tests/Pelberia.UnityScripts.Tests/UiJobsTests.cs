/*
 * Drives the start scene through scripted presses and typing, and checks what the UI kit does
 * across several scripts: the suggested-space offer after choosing a workspace, a voice guidance
 * export read back by its import, Unity values in procedure JSON, and a version check whose
 * backend never answers. The two workspace tests share SignInAndPickTheMaintenanceWorkspace and
 * put the trainer's stored LatestWorkspaceId back in their finally blocks, so later sign-ins start
 * from the same record. Each test instance gets its own temp folder, and Dispose destroys every
 * root object in the scene and deletes that folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using BelvoTo.InternalBackend;
using BelvoTo.InternalBackend.Analytics;
using BelvoTo.UnityUtil;
using Pelberia.Common.Procedures;
using Pelberia.Common.UserManagement;
using Pelberia.Common.VoiceGuidance;
using Pelberia.UnityHost;
using Synergy.StateManager;
using Synergy.SynergyAppState;
using UnityEngine;

namespace Pelberia.UnityScripts.Tests
{
    /// <summary>
    /// The UI kit's jobs that rest on more than one script: the suggested space a workspace offers in the
    /// start scene, the voice guidance's Excel export read back by its import, Unity values in the
    /// procedures' JSON, and the version check against a backend that does not answer.
    /// </summary>
    public class UiJobsTests : IDisposable
    {
        /// <summary>
        /// A per-instance folder under the temp path; the "N" format gives 32 hex digits with no
        /// hyphens, so runs never share files, and Dispose deletes it recursively.
        /// </summary>
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "ui-jobs-" + Guid.NewGuid().ToString("N"));

        [Fact]
        public void AWorkspacesSuggestedSpaceIsOfferedOnJoiningItAndItsCloseButtonAsksBeforeTheUserJoinsIt()
        {
            var backend = XrBackend.Start();
            // Reads the trainer's settings record on each call, so the wait at the end of the test
            // and the restore in finally look at the record as it stands then.
            Newtonsoft.Json.Linq.JObject Settings() => backend.Store.Find("xrusersettings", "u-xr-trainer");
            // Saved before anything signs in, because joining a space stores a new latest
            // workspace that the finally block must undo.
            var latestWorkspace = (string)Settings()["LatestWorkspaceId"];
            try
            {
                // Maintenance names its workshop as the space to join.
                SignInAndPickTheMaintenanceWorkspace();
                // The space name is the last thing the offer fills in, so the header is only
                // checked once the name has arrived.
                Assert.True(PlayerLoop.Run(() => ScenePlayer.ListActiveUi().Contains("UI2D/KioskMode/Main/SpaceName: text \"Workshop\""), 10f));
                Assert.Contains("UI2D/KioskMode/Main/Header: text \"Suggested space\"", ScenePlayer.ListActiveUi());

                // Closing asks first; joining from there starts a session in the space.
                Assert.Null(ScenePlayer.Find("UI2D/KioskMode/ConfirmClose/Join"));
                ScenePlayer.Execute("press UI2D/KioskMode/Main/Close");
                Assert.NotNull(ScenePlayer.Find("UI2D/KioskMode/ConfirmClose/Join"));
                ScenePlayer.Execute("press UI2D/KioskMode/ConfirmClose/Join");
                // Pressing Join only starts loading, so the test waits until the content space
                // reports Ready before it checks the selected workspace.
                Assert.True(PlayerLoop.Run(() => SynergyStateManager.GetSingleton<ContentSpaceManagerState>().LoadState.Value ==
                    ContentSpaceManagerState.SpaceLoadState.Ready, 10f));
                Assert.Equal("ws-maintenance", UserState().SelectedWorkSpace.Value.WorkspaceId);
                // Kept as the user's last workspace, which the other tests' sign-ins do not expect: set back below.
                Assert.True(PlayerLoop.Run(() => (string)Settings()["LatestWorkspaceId"] == "ws-maintenance", 5f));
            }
            finally
            {
                // Runs even when an assertion fails, so a broken run does not leave ws-maintenance
                // as the stored workspace.
                Settings()["LatestWorkspaceId"] = latestWorkspace;
            }
        }

        [Fact]
        public void JoiningFromTheCloseQuestionBeforeTheSuggestedSpaceIsKnownStartsNoSessionAndTheSpaceIsStillOffered()
        {
            var backend = XrBackend.Start();
            Newtonsoft.Json.Linq.JObject Settings() => backend.Store.Find("xrusersettings", "u-xr-trainer");
            var latestWorkspace = (string)Settings()["LatestWorkspaceId"];
            try
            {
                SignInAndPickTheMaintenanceWorkspace();

                // While the offer still waits for its space, the close question's Join starts nothing.
                Assert.True(PlayerLoop.Run(() => ScenePlayer.ListActiveUi().Contains("UI2D/KioskMode/Main/SpaceName: text \"Please wait...\""), 10f));
                ScenePlayer.Execute("press UI2D/KioskMode/Main/Close");
                ScenePlayer.Execute("press UI2D/KioskMode/ConfirmClose/Join");
                var session = SynergyStateManager.GetSingleton<SynergySessionState>();
                // Asserted false, so AuthorInSession must stay false for the whole one-second run;
                // any session starting in that time fails the test.
                Assert.False(PlayerLoop.Run(() => session.AuthorInSession.Value, 1f));
                // Once that second has passed, the space has arrived and is still shown, so the
                // earlier Join did not close the offer.
                Assert.Contains("UI2D/KioskMode/Main/SpaceName: text \"Workshop\"", ScenePlayer.ListActiveUi());
            }
            finally
            {
                Settings()["LatestWorkspaceId"] = latestWorkspace;
                // A stray connection is closed only when one exists, so later tests begin
                // disconnected.
                if (Photon.Pun.PhotonNetwork.IsConnected)
                {
                    Photon.Pun.PhotonNetwork.Disconnect();
                }
            }
        }

        /// <summary>
        /// expectedToExist: false lets this return null before the start scene has published the
        /// user state, which is why the first wait reads it with ?.
        /// </summary>
        private static SynergyUserState UserState() => SynergyStateManager.GetSingleton<SynergyUserState>(expectedToExist: false);

        /// <summary>The trainer signs in from the start scene and picks the maintenance workspace.</summary>
        private static void SignInAndPickTheMaintenanceWorkspace()
        {
            // Leftovers from earlier tests are cleared before the start scene loads, so the login
            // panel starts out empty.
            StartTests.ClearLeftovers();
            ScenePlayer.LoadStartScene();
            // The first wait allows 20 where the others allow 10, since it covers the whole
            // start-scene load; both the button and the login state must be ready before typing.
            Assert.True(PlayerLoop.Run(() => ScenePlayer.Find("UI2D/LoginPanel/Fields/Continue") != null &&
                UserState()?.UserLoginState.Value == SynergyUserState.LoginState.PromptForUsernameAndPassword, 20f));
            ScenePlayer.Execute("type UI2D/LoginPanel/Fields/Email trainer@xr.example");
            ScenePlayer.Execute("press UI2D/LoginPanel/Fields/Continue");
            Assert.True(PlayerLoop.Run(() => ScenePlayer.Find("UI2D/LoginPanel/LogIn") != null, 10f));
            ScenePlayer.Execute("type UI2D/LoginPanel/Fields/Password Trainer-2025");
            ScenePlayer.Execute("press UI2D/LoginPanel/LogIn");
            // Sign-in can end on the control explanation or go straight to workspace selection,
            // and either one is accepted.
            Assert.True(PlayerLoop.Run(() => UserState().UserIntroSubState.Value == SynergyUserState.IntroSubState.ControlExplanation ||
                UserState().UserLoginState.Value == SynergyUserState.LoginState.WorkspaceSelection, 10f));
            ScenePlayer.Execute("press UI2D/ControlExplanation/Continue");
            // The index picks one workspace clone in the organization's list; the test takes that
            // entry to be the maintenance workspace.
            const string maintenance = "UI2D/WorkspaceSelection/List/Organization(Clone)/Workspaces/Workspace(Clone)[2]";
            Assert.True(PlayerLoop.Run(() => ScenePlayer.Find(maintenance) != null, 5f));
            ScenePlayer.Execute("press " + maintenance);
        }

        [Fact]
        public void TheVoiceGuidanceExportedToExcelIsReadBackByItsImportWithoutWarnings()
        {
            // Two steps with the UIDs s#valve and s#start; only the first gets speech below, so
            // the export should write one row.
            var procedure = Procedure.DeserializeProcedure(@"{ ""Title"": ""Pump check"", ""ID"": ""pump-check"", ""Languages"": [ { ""Locale"": ""en_us"" } ],
                ""StepGroups"": [ { ""ID"": ""Check"", ""Steps"": [ { ""ID"": ""Open the valve"", ""UID"": ""s#valve"" }, { ""ID"": ""Start the pump"", ""UID"": ""s#start"" } ] } ] }");
            var bundle = new LocalizedBundle(Path.Combine(_folder, "en_us"));
            bundle.LanguageData = new ProcedureLanguageData(bundle.BundlePath, "en_us", bundle);
            // The assertion below expects this text under VoiceId "s#valve", so the export pairs
            // this dictionary key with the step whose UID is s#valve.
            bundle.SpeechDictionary["valve"] = "Turn the valve to the left";
            var bundles = new List<LocalizedBundle> { bundle };
            var file = Path.Combine(_folder, "speech.xlsx");

            // Export and the warning check are asynchronous and are awaited here by blocking, so
            // the file is complete before the import reads it.
            VoiceGuidanceImportExport.ExportSpeech(file, procedure, bundles).GetAwaiter().GetResult();
            var entries = VoiceGuidanceImportExport.ImportSpeech(file);

            // A step without speech has no row.
            var entry = Assert.Single(entries);
            // The whole row is compared as one tuple, so a wrong sheet, locale, id or text each
            // fails the same assertion.
            Assert.Equal((VoiceGuidanceImportExport.VoiceSheet.StepGuidance, "en_us", "s#valve", "Turn the valve to the left"),
                (entry.Sheet, entry.Locale, entry.VoiceId, entry.Text));
            Assert.Empty(VoiceGuidanceImportExport.GetImportSpeechWarnings(entries, procedure, bundles).GetAwaiter().GetResult());
        }

        [Fact]
        public void ATransformActionsOptionalPositionIsWrittenAsItsCoordinatesAndReadBack()
        {
            // Rotation is left unset so the round trip can show that a missing optional value
            // reads back as null.
            var action = new TransformConfigurationAction { Target = "Pump", Position = new Vector3(1f, 2f, 3f) };

            var json = JsonHelper.ToJson(action);
            // The Vector3 is written as an object with x, y and z, each with one decimal place,
            // rather than as an array.
            Assert.Contains("\"Position\":{\"x\":1.0,\"y\":2.0,\"z\":3.0}", json);
            var read = JsonHelper.FromJson<TransformConfigurationAction>(json);
            Assert.Equal(new Vector3(1f, 2f, 3f), read.Position);
            Assert.Null(read.Rotation);
        }

        [Fact]
        public async Task AVersionCheckAgainstABackendThatDoesNotAnswerReportsEachFailedRoundUntilTheCallerGivesUp()
        {
            // A port of this machine that nothing listens on.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            // Port 0 makes the OS pick a free port; stopping the listener straight away leaves
            // that port with nothing listening, so connections are refused.
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            // The backend URL preference is pointed at the dead port before the endpoint and user
            // states are published.
            PlayerPrefs.SetString(BackendEnvironmentSetup.BackendUrlPref, $"http://127.0.0.1:{port}");
            var endpoints = new BackendEnvironmentSetup.EndpointsState();
            endpoints.Publish();
            var userState = new SynergyUserState();
            userState.Publish(true);
            try
            {
                int rounds = 0;
                SynergyHttpError error = null;
                bool checkedVersion = false;
                // The error callback decides whether to try again: round 1 sets rounds to 1 and
                // returns true, round 2 sets it to 2 and returns false, so exactly two rounds run
                // and error holds the last one.
                await new VersionChecker(userState).VersionCheck(_ => checkedVersion = true, e => { error = e; return ++rounds < 2; });

                Assert.False(checkedVersion);
                Assert.Equal(2, rounds);
                Assert.Equal(SynergyErrorStatus.Error_400, error.ErrorStatus);
                // Failed rounds leave no version response and no endpoints behind.
                Assert.Null(userState.VersionResponse.Value);
                Assert.Null(endpoints.Endpoints.Value);
            }
            finally
            {
                // The published states are withdrawn even on failure, so later tests publish their
                // own states.
                userState.UnPublish();
                endpoints.UnPublish();
                XrBackend.Start();
            }
        }

        /// <summary>The start scene's objects and the run's files go.</summary>
        public void Dispose()
        {
            // Passing true also finds inactive objects; only parentless transforms are kept,
            // because destroying a root destroys its children.
            foreach (var root in UnityEngine.Object.FindObjectsOfType<Transform>(true).Where(t => t.parent == null))
            {
                UnityEngine.Object.Destroy(root.gameObject);
            }
            // Unity destroys objects at the end of a frame, so one frame is run before the folder
            // is removed and the next test starts.
            PlayerLoop.RunFrame();
            if (Directory.Exists(_folder)) Directory.Delete(_folder, true);
        }
    }
}
