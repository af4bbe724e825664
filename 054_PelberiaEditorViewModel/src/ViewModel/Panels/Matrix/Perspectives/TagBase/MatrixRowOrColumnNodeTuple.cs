/*
 * Holds a row or column together with its ordered node, and sub-tuples that are sorted and placed
 * directly after it.
 */
using System.Collections.Generic;
using System.Linq;

namespace Pelberia.Editor.ViewModel.ViewModel.Panels.Matrix.Perspectives.TagBase
{
    internal abstract class MatrixRowOrColumnNodeTuple<TRowOrColumn>
    {
        public TRowOrColumn RowOrColumn { get; }
        public MatrixEditTagOrderedPerspectiveNode Node { get; }
        /// <summary>
        /// This defaults to empty, so a tuple has no nested ordering unless Children is assigned.
        /// </summary>
        public IEnumerable<MatrixRowOrColumnNodeTuple<TRowOrColumn>> Children { get; set; } = Enumerable.Empty<MatrixRowOrColumnNodeTuple<TRowOrColumn>>();

        protected MatrixRowOrColumnNodeTuple(TRowOrColumn rowOrColumn, MatrixEditTagOrderedPerspectiveNode node)
        {
            RowOrColumn = rowOrColumn;
            Node = node;
        }
    }
}
