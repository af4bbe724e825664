using System.Reflection;
using Xunit.Sdk;

// The headless UI tests share Avalonia's one dispatcher and its static services: tests run one class
// at a time, so a plain test's use of them cannot race a UI test's session.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]
// The classes and their tests run in the order of their names, the same on every machine and run.
[assembly: Xunit.TestCollectionOrderer("Pelberia.Tests.ByNameOrderer", "Pelberia.Tests")]
[assembly: Xunit.TestCaseOrderer("Pelberia.Tests.ByNameOrderer", "Pelberia.Tests")]
[assembly: Pelberia.Tests.FreshLoadedQueue]

namespace Pelberia.Tests
{
    /// <summary>
    /// Each test leaves Avalonia's queue of controls awaiting their Loaded event empty: a control left
    /// in it waits on the test's dispatcher, which goes with the test, and while it waits no control
    /// of a later test is queued to the new one (a window never loaded, so its view model was never
    /// activated).
    /// </summary>
    public sealed class FreshLoadedQueueAttribute : BeforeAfterTestAttribute
    {
        private static readonly MethodInfo Reset = typeof(Avalonia.Controls.Control)
            .GetMethod("ResetLoadedQueueForUnitTests", BindingFlags.NonPublic | BindingFlags.Static)!;

        public override void After(MethodInfo methodUnderTest) => Reset.Invoke(null, null);
    }
}
