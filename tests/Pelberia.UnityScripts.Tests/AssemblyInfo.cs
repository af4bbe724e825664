// The scripts run on one thread, as in Unity: the engine stand-in and the state manager are shared.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
// The classes and their tests run in the order of their names, the same on every machine and run: the host's
// scenes and states outlive a test, so an order never run here is an order never tested.
[assembly: TestCollectionOrderer("Pelberia.Tests.ByNameOrderer", "Pelberia.UnityScripts.Tests")]
[assembly: TestCaseOrderer("Pelberia.Tests.ByNameOrderer", "Pelberia.UnityScripts.Tests")]

namespace Pelberia.UnityScripts.Tests
{
    internal static class PrivateHome
    {
        /// <summary>
        /// The app keeps its data (the cache's index, the player prefs), its cache and its procedures under the user's home
        /// and temp folder, under a product name that is the test runner's ("testhost") in every test process: two runs at
        /// once, of any checkouts on one machine, wrote the one cache index over each other and read it back broken. Each
        /// test process runs the app in a home and temp folder of its own, as on a fresh machine.
        /// </summary>
        [System.Runtime.CompilerServices.ModuleInitializer]
        internal static void Make()
        {
            var home = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "pelberia-unity-tests-" + System.Environment.ProcessId);
            System.Environment.SetEnvironmentVariable("HOME", home);
            System.Environment.SetEnvironmentVariable("TMPDIR", home);
        }
    }
}
