using System;
using System.Linq;
using System.Threading.Tasks;
using BelvoTo.InternalBackend;
using BelvoTo.InternalBackend.Analytics;
using Pelberia.Common.UserManagement;
using Synergy.StateManager;
using Synergy.SynergyAppState;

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
            // What the scene's backend setup object publishes when it wakes (no game object here: a
            // scene made before the start test's would stand in for its start scene).
            var endpoints = new BackendEnvironmentSetup.EndpointsState();
            endpoints.Publish();
            var userState = new SynergyUserState();
            userState.Publish(true);
            try
            {
                VersionResponse checkedVersion = null;
                SynergyHttpError error = null;
                await new VersionChecker(userState).VersionCheck(response => checkedVersion = response, e => { error = e; return false; });

                Assert.Null(error);
                Assert.Equal(backend.Url + "/xr/storage", checkedVersion.BackendEndpoints.StorageUrl);
                Assert.Same(checkedVersion, userState.VersionResponse.Value);
                Assert.Equal(backend.Url + "/xr/storage/api/v3/settings/validation-constants", BackendEnvironmentSetup.GetStorageUrl("/api/v3/settings/validation-constants"));
                Assert.False(SXRHTTP.IsUsingProxy);

                // The host check reaches the backend's port and reads its settings, then reports the
                // host as reachable in an analytics event the backend keeps.
                var deadline = DateTime.UtcNow.AddSeconds(20);
                while (!backend.Store.All("xranalytics").Any(e => (string)e["name"] == "HostCheck") && DateTime.UtcNow < deadline)
                {
                    await Task.Delay(50);
                }
                var hostCheck = backend.Store.All("xranalytics").First(e => (string)e["name"] == "HostCheck");
                Assert.True((bool)hostCheck["data"]["Success"]);
                Assert.False(userState.CantConnectToHosts.Value);
            }
            finally
            {
                userState.UnPublish();
                endpoints.UnPublish();
            }
        }
    }
}
