using System.Collections.Generic;
using System.Linq;
using Xunit.Abstractions;
using Xunit.Sdk;

namespace Pelberia.Tests
{
    /// <summary>
    /// Runs the test classes and their tests in the order of their names, the same on every machine and every
    /// run (xunit's own order of the classes follows ids it makes new on each run).
    /// </summary>
    public sealed class ByNameOrderer : ITestCollectionOrderer, ITestCaseOrderer
    {
        public IEnumerable<ITestCollection> OrderTestCollections(IEnumerable<ITestCollection> testCollections) =>
            testCollections.OrderBy(c => c.DisplayName, System.StringComparer.Ordinal);

        public IEnumerable<TTestCase> OrderTestCases<TTestCase>(IEnumerable<TTestCase> testCases) where TTestCase : ITestCase =>
            testCases.OrderBy(c => c.DisplayName, System.StringComparer.Ordinal);
    }
}
