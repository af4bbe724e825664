using System.Linq;
using System.Threading.Tasks;
using BelvoTo.InternalBackend;
using BelvoTo.InternalBackend.Analytics;
using Pelberia.Common.UserManagement;
using Synergy.StateManager;
using Synergy.SynergyAppState;
using UnityEngine;

namespace Pelberia.UnityScripts.Tests
{
    /// <summary>
    /// The app's backend client through the scripts that use it, against the backend stand-in.
    /// </summary>
    public class BackendTests
    {
        [Fact]
        public async Task TheVersionCheckTakesTheBackendsAddressesChecksItsHostsAndSendsTheChecksAsAnalytics()
        {
            var backend = XrBackend.Start();
            new GameObject("BackendEnvironmentSetup").AddComponent<BackendEnvironmentSetup>();
            var userState = new SynergyUserState();
            userState.Publish(true);

            VersionResponse checkedVersion = null;
            SynergyHttpError error = null;
            await new VersionChecker(userState).VersionCheck(response => checkedVersion = response, e => { error = e; return false; });

            Assert.Null(error);
            Assert.Equal(backend.Url + "/xr/storage", checkedVersion.BackendEndpoints.StorageUrl);
            Assert.Same(checkedVersion, userState.VersionResponse.Value);
            Assert.Equal(backend.Url + "/xr/storage/api/v3/settings/validation-constants", BackendEnvironmentSetup.GetStorageUrl("/api/v3/settings/validation-constants"));
            Assert.False(SXRHTTP.IsUsingProxy);

            // The host check connects to the backend's web socket and reads its settings, then
            // reports the host as reachable in an analytics event the backend keeps.
            Assert.True(PlayerLoop.Run(() => backend.Store.All("xranalytics").Any(e => (string)e["name"] == "HostCheck"), 20f));
            var hostCheck = backend.Store.All("xranalytics").First(e => (string)e["name"] == "HostCheck");
            Assert.True((bool)hostCheck["data"]["Success"]);
            Assert.False(userState.CantConnectToHosts.Value);
        }
    }
}
