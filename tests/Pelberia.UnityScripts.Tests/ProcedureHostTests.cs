using System.Linq;
using BelvoTo.ContentSystem;
using BelvoTo.ContentSystem.Viewers;
using Pelberia.Common.Procedures;
using Pelberia.UnityHost;
using UnityEngine;

namespace Pelberia.UnityScripts.Tests
{
    /// <summary>
    /// Spaces started in the host as a user starts them from the session browser: the procedure the training
    /// space holds is played through its panel and question windows, and the content a saved space holds shows in its viewers.
    /// </summary>
    public class ProcedureHostTests : System.IDisposable
    {
        private const string Procedure = "Managers/ContentSpaceManager/ContentSpace Training bay/ViewerRoot Pump check/ProcedureViewer(Clone)/";
        private const string Question = Procedure + "Helpers/QuestionWindow(Clone)/";

        [Fact]
        public void TheSavedSpacesProcedureIsPlayedAndItsQuestionsAnsweredToItsEnd()
        {
            StartSavedSpace("TRAINING", 5, null);
            Assert.True(PlayerLoop.Run(() => ScenePlayer.Find(Procedure + "Panel/Play") != null, 20f));
            var player = ScenePlayer.Find(Procedure.TrimEnd('/')).GetComponent<ProcedurePlayer>();

            // A wrong answer is confirmed and completed, and the next question follows; the right one ends the procedure.
            ScenePlayer.Execute("press " + Procedure + "Panel/Play");
            Assert.True(PlayerLoop.Run(() => ScenePlayer.ListActiveUi().Contains(Question + "Question: text \"Is the outlet valve open?\""), 20f));
            Assert.Equal("Pressed " + Question + "Answers/Answer(Clone)[2]", ScenePlayer.Execute("press " + Question + "Answers/Answer(Clone)[2]"));
            Assert.True(PlayerLoop.Run(() => ScenePlayer.ListActiveUi().Contains(Question + "Confirm: button \"Confirm\"\n"), 20f));
            ScenePlayer.Execute("press " + Question + "Confirm");
            Assert.True(PlayerLoop.Run(() => ScenePlayer.Find(Question + "Feedback/Wrong/Answer(Clone)") != null, 20f));
            ScenePlayer.Execute("press " + Question + "Feedback/Complete");
            Assert.True(PlayerLoop.Run(() => player.State.StepIndex.Value == 1 &&
                ScenePlayer.ListActiveUi().Contains(Question + "Question: text \"Which outlet pressure is safe?\""), 20f));
            Assert.False(player.State.IsCompleted.Value);
            ScenePlayer.Execute("press " + Question + "Answers/Answer(Clone)[1]");
            Assert.True(PlayerLoop.Run(() => ScenePlayer.ListActiveUi().Contains(Question + "Confirm: button \"Confirm\"\n"), 20f));
            ScenePlayer.Execute("press " + Question + "Confirm");
            Assert.True(PlayerLoop.Run(() => ScenePlayer.Execute("press " + Question + "Feedback/Complete").StartsWith("Pressed"), 20f));
            Assert.True(PlayerLoop.Run(() => player.State.IsCompleted.Value, 20f));
        }

        [Fact]
        public void TheSavedSpacesModelImageAndDocumentShowInTheirViewers()
        {
            StartSavedSpace("OPEN", 3, "Pump");

            var viewers = ContentSpaceManager.Instance.ActiveContentSpace.GetPermanentViewers().OfType<ViewerRoot>().ToDictionary(v => v.ContentViewerSetup.Title, v => v.Viewer);
            Assert.Equal(new[] { "Outlet valve", "Pressure gauge", "Pump manual" }, viewers.Keys.OrderBy(t => t));
            Assert.Equal("Valve", ((ModelViewer)viewers["Outlet valve"]).Model.transform.GetChild(0).name);
            Assert.Equal(4, ((Base2DViewer)viewers["Pressure gauge"]).Texture.width);
            Assert.Equal(2, ((DocumentViewer)viewers["Pump manual"]).PageCount);
        }

        /// <summary>
        /// Signs in, joins the workspace and starts the first space that the main menu's card (its title and place)
        /// lists, after the search words if any, as a user does in the host.
        /// </summary>
        internal static void StartSavedSpace(string card, int place, string search)
        {
            XrBackend.Start();
            StartTests.ClearLeftovers();
            ScenePlayer.LoadStartScene();
            Synergy.SynergyAppState.SynergyUserState UserState() =>
                Synergy.StateManager.SynergyStateManager.GetSingleton<Synergy.SynergyAppState.SynergyUserState>(expectedToExist: false);
            Assert.True(PlayerLoop.Run(() => ScenePlayer.Find("UI2D/LoginPanel/Fields/Continue") != null &&
                UserState()?.UserLoginState.Value == Synergy.SynergyAppState.SynergyUserState.LoginState.PromptForUsernameAndPassword, 20f));
            ScenePlayer.Execute("type UI2D/LoginPanel/Fields/Email trainer@xr.example");
            ScenePlayer.Execute("press UI2D/LoginPanel/Fields/Continue");
            Assert.True(PlayerLoop.Run(() => ScenePlayer.Find("UI2D/LoginPanel/LogIn") != null, 20f));
            ScenePlayer.Execute("type UI2D/LoginPanel/Fields/Password Trainer-2025");
            ScenePlayer.Execute("press UI2D/LoginPanel/LogIn");

            // Past the intro's controls the workspace is picked and joined, and the session browser opens.
            Assert.True(PlayerLoop.Run(() => UserState().UserIntroSubState.Value == Synergy.SynergyAppState.SynergyUserState.IntroSubState.ControlExplanation, 20f));
            ScenePlayer.Execute("press UI2D/ControlExplanation/Continue");
            Assert.True(PlayerLoop.Run(() => ScenePlayer.Execute("press UI2D/WorkspaceSelection/List/Organization(Clone)/Workspaces/Workspace(Clone)").StartsWith("Pressed"), 20f));
            Assert.True(PlayerLoop.Run(() => UserState().UserLoginState.Value == Synergy.SynergyAppState.SynergyUserState.LoginState.WorkspaceJoined, 20f));
            Assert.True(PlayerLoop.Run(() => ScenePlayer.ListActiveUi().Contains("UI2D/SessionBrowser/SideBar/MainMenuButton(Clone): button \"LMS CODE\""), 20f));
            // The planned meeting's popup, offered once the meetings are fetched, is put off wherever it comes up.
            bool Press(string path)
            {
                if (ScenePlayer.Find("PopupManager/PopupCanvas/RequestPopup/Buttons/Button (1)") != null)
                {
                    ScenePlayer.Execute("press PopupManager/PopupCanvas/RequestPopup/Buttons/Button (1)");
                }
                return ScenePlayer.Execute("press " + path).StartsWith("Pressed");
            }
            Assert.True(PlayerLoop.Run(() => Press("UI2D/SessionBrowser/Back"), 20f));

            // The main menu's card lists its spaces (OPEN the saved ones, TRAINING the training spaces).
            Assert.True(PlayerLoop.Run(() => ScenePlayer.ListActiveUi().Contains("UI2D/SessionBrowser/Frame/MainMenuButton(Clone): button \"" + card + "\"") &&
                Press($"UI2D/SessionBrowser/Frame/MainMenuButton(Clone)[{place}]"), 20f));
            if (search != null)
            {
                ScenePlayer.Execute("type UI2D/SessionBrowser/SearchBar/Search " + search);
            }
            Assert.True(PlayerLoop.Run(() => Press("UI2D/SessionBrowser/Frame/ExistingSpaceEntry(Clone)"), 20f));
            Assert.True(PlayerLoop.Run(() => Press("UI2D/SessionBrowser/Launch/Start"), 20f));
            Assert.True(PlayerLoop.Run(() => Synergy.StateManager.SynergyStateManager.GetSingleton<Synergy.SynergyAppState.ContentSpaceManagerState>().LoadState.Value ==
                Synergy.SynergyAppState.ContentSpaceManagerState.SpaceLoadState.Ready, 20f));
        }

        public void Dispose()
        {
            foreach (var root in Object.FindObjectsOfType<Transform>(true).Where(t => t.parent == null))
            {
                Object.Destroy(root.gameObject);
            }
            PlayerLoop.RunFrame();
        }
    }
}
