/*
 * Pairs a matrix row view model with its ordered perspective node so that row ordering can sort
 * and then move it.
 */
using Pelberia.Editor.ViewModel.Panels;

namespace Pelberia.Editor.ViewModel.ViewModel.Panels.Matrix.Perspectives.TagBase
{
    internal class MatrixRowNodeTuple : MatrixRowOrColumnNodeTuple<MNodeRowViewModel>
    {
        public MatrixRowNodeTuple(MNodeRowViewModel rowOrColumn, MatrixEditTagOrderedPerspectiveNode node)
            : base(rowOrColumn, node)
        {
        }
    }
}
