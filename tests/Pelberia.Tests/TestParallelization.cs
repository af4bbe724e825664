using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Xunit.Abstractions;
using Xunit.Sdk;

// The headless UI tests share Avalonia's one dispatcher and its static services: tests run one class
// at a time, so a plain test's use of them cannot race a UI test's session.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]
// The classes and their tests run in the order of their names, the same on every machine (xunit's own
// order follows ids made from the assembly's path).
[assembly: Xunit.TestCollectionOrderer("Pelberia.Tests.ByNameOrderer", "Pelberia.Tests")]
[assembly: Xunit.TestCaseOrderer("Pelberia.Tests.ByNameOrderer", "Pelberia.Tests")]
[assembly: Pelberia.Tests.FreshLoadedQueue]

namespace Pelberia.Tests
{
    public sealed class ByNameOrderer : ITestCollectionOrderer, ITestCaseOrderer
    {
        public IEnumerable<ITestCollection> OrderTestCollections(IEnumerable<ITestCollection> testCollections) =>
            testCollections.OrderBy(c => c.DisplayName, System.StringComparer.Ordinal);

        public IEnumerable<TTestCase> OrderTestCases<TTestCase>(IEnumerable<TTestCase> testCases) where TTestCase : ITestCase =>
            testCases.OrderBy(c => c.DisplayName, System.StringComparer.Ordinal);
    }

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
