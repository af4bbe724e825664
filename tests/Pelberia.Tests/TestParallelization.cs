// The headless UI tests share Avalonia's one dispatcher and its static services: tests run one class
// at a time, so a plain test's use of them cannot race a UI test's session.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]
