using System.Linq;
using Pelberia.Common.Procedures;
using Pelberia.UnityHost;
using UnityEngine;

namespace Pelberia.UnityScripts.Tests
{
    /// <summary>
    /// A procedure opened in the host as a user opens it: the saved space that holds it is started from
    /// the session browser, and the procedure is played through its panel and question windows.
    /// </summary>
    public class ProcedureHostTests : System.IDisposable
    {
        private const string Procedure = "Managers/ContentSpaceManager/ContentSpace Training bay/ViewerRoot Pump check/ProcedureViewer(Clone)/";
        private const string Question = Procedure + "Helpers/QuestionWindow(Clone)/";

        [Fact]
        public void TheSavedSpacesProcedureIsPlayedAndItsQuestionsAnsweredToItsEnd()
        {
            XrBackend.Start();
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
            ScenePlayer.Execute("press UI2D/SessionBrowser/Back");
            if (PlayerLoop.Run(() => ScenePlayer.Find("PopupManager/PopupCanvas/RequestPopup/Buttons/Button") != null, 2f))
            {
                ScenePlayer.Execute("press PopupManager/PopupCanvas/RequestPopup/Buttons/Button");
                Assert.True(PlayerLoop.Run(() => ScenePlayer.Execute("press UI2D/SessionBrowser/Back").StartsWith("Pressed"), 3f));
            }

            // The main menu's OPEN card lists the saved spaces; Training bay, started, brings its procedure.
            Assert.True(PlayerLoop.Run(() => ScenePlayer.ListActiveUi().Contains("UI2D/SessionBrowser/Frame/MainMenuButton(Clone): button \"OPEN\""), 20f));
            ScenePlayer.Execute("press UI2D/SessionBrowser/Frame/MainMenuButton(Clone)[3]");
            ScenePlayer.Execute("type UI2D/SessionBrowser/SearchBar/Search Training");
            Assert.True(PlayerLoop.Run(() => ScenePlayer.Execute("press UI2D/SessionBrowser/Frame/ExistingSpaceEntry(Clone)").StartsWith("Pressed"), 20f));
            Assert.True(PlayerLoop.Run(() => ScenePlayer.Execute("press UI2D/SessionBrowser/Launch/Start").StartsWith("Pressed"), 20f));
            // Loading the space and its procedure takes a while on a busy machine.
            Assert.True(PlayerLoop.Run(() => ScenePlayer.Find(Procedure + "Panel/Play") != null, 60f));
            var player = ScenePlayer.Find(Procedure.TrimEnd('/')).GetComponent<ProcedurePlayer>();
            Assert.True(PlayerLoop.Run(() => Synergy.StateManager.SynergyStateManager.GetSingleton<Synergy.SynergyAppState.ContentSpaceManagerState>().LoadState.Value ==
                Synergy.SynergyAppState.ContentSpaceManagerState.SpaceLoadState.Ready, 20f));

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
