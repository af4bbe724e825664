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

        [Fact(Skip = "PlatformSpecificSetup, the setup script and its managers are not in the build yet: CommonSetupScript names most of the app's managers, whose classes the tree lacks")]
        public void TheStartReachesTheLoginPanel()
        {
            ScenePlayer.LoadStartScene();

            Assert.True(PlayerLoop.Run(() => ScenePlayer.Find("UI2D/LoginPanel/Fields/Continue") != null &&
                Synergy.StateManager.SynergyStateManager.GetSingleton<Synergy.SynergyAppState.SynergyUserState>(expectedToExist: false)?.UserLoginState.Value ==
                Synergy.SynergyAppState.SynergyUserState.LoginState.PromptForUsernameAndPassword, 20f));

            var listing = ScenePlayer.ListActiveUi();
            Assert.Contains("UI2D/LoginPanel/Fields/Email: input field \"\" (placeholder \"Email\")", listing);
            Assert.Contains("UI2D/LoginPanel/Fields/Continue: button \"Continue\"", listing);
            Assert.Contains("UI2D/LoginPanel/BookADemo: button \"Book a demo\"", listing);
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
