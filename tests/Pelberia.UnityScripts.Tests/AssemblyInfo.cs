// The scripts run on one thread, as in Unity: the engine stand-in and the state manager are shared.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
