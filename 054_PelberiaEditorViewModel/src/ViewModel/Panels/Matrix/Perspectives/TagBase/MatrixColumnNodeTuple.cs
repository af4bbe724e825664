/*
 * Pairs a matrix column view model with its ordered perspective node so that column ordering can
 * sort and then move it.
 */
using Pelberia.Editor.ViewModel.Panels;

namespace Pelberia.Editor.ViewModel.ViewModel.Panels.Matrix.Perspectives.TagBase
{
    internal class MatrixColumnNodeTuple : MatrixRowOrColumnNodeTuple<MNodeColumnViewModel>
    {
        public MatrixColumnNodeTuple(MNodeColumnViewModel rowOrColumn, MatrixEditTagOrderedPerspectiveNode node)
            : base(rowOrColumn, node)
        {
        }
    }
}
