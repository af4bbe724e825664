using System.Collections.Generic;
using System.Linq;
using Xunit.Abstractions;
using Xunit.Sdk;

// The headless UI tests share Avalonia's one dispatcher and its static services: tests run one class
// at a time, so a plain test's use of them cannot race a UI test's session.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]
// The classes and their tests run in the order of their names, the same on every machine (xunit's own
// order follows ids made from the assembly's path).
[assembly: Xunit.TestCollectionOrderer("Pelberia.Tests.ByNameOrderer", "Pelberia.Tests")]
[assembly: Xunit.TestCaseOrderer("Pelberia.Tests.ByNameOrderer", "Pelberia.Tests")]

namespace Pelberia.Tests
{
    public sealed class ByNameOrderer : ITestCollectionOrderer, ITestCaseOrderer
    {
        public IEnumerable<ITestCollection> OrderTestCollections(IEnumerable<ITestCollection> testCollections) =>
            testCollections.OrderBy(c => c.DisplayName, System.StringComparer.Ordinal);

        public IEnumerable<TTestCase> OrderTestCases<TTestCase>(IEnumerable<TTestCase> testCases) where TTestCase : ITestCase =>
            testCases.OrderBy(c => c.DisplayName, System.StringComparer.Ordinal);
    }
}
