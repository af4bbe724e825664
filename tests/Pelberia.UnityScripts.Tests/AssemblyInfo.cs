// The scripts run on one thread, as in Unity: the engine stand-in and the state manager are shared.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
// The classes and their tests run in the order of their names, the same on every machine and run: the host's
// scenes and states outlive a test, so an order never run here is an order never tested.
[assembly: TestCollectionOrderer("Pelberia.Tests.ByNameOrderer", "Pelberia.UnityScripts.Tests")]
[assembly: TestCaseOrderer("Pelberia.Tests.ByNameOrderer", "Pelberia.UnityScripts.Tests")]
