using System.Linq;
using Pelberia.UnityHost;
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
        public void TheStartReachesTheLoginPanelAndTheUserSignsIn()
        {
            XrBackend.Start();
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
        }

        /// <summary>The start scene's objects go, so the other tests' scenes hold only their own.</summary>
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
