/*
 * One sort key for ordering matrix tuples: the value to compare, the direction, and an optional
 * comparer.
 */
using System;
using System.Collections.Generic;

namespace Pelberia.Editor.ViewModel.ViewModel.Panels.Matrix.Perspectives.TagBase
{
    internal class MatrixSortingDescriptor<TRowOrColumn>
    {
        public Func<MatrixRowOrColumnNodeTuple<TRowOrColumn>, object> ValueSelector { get; }
        public bool IsAscending { get; }
        public IComparer<object> Comparer { get; }

        public MatrixSortingDescriptor(Func<MatrixRowOrColumnNodeTuple<TRowOrColumn>, object> valueSelector,
            bool isAscending, IComparer<object> comparer = null)
        {
            ValueSelector = valueSelector;
            IsAscending = isAscending;
            // When the comparer is left null, LINQ ordering uses the default comparer for the
            // selected values.
            Comparer = comparer;
        }
    }
}
