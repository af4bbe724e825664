// The scripts share one player loop and one state manager, so their tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
