/*
 * Supplies a sequence of matrix edit perspectives chosen by a default-member perspective value,
 * which may be None.
 */
using System.Collections.Generic;
using Pelberia.Editor.ViewModel.Matrix;

namespace Pelberia.Editor.ViewModel.ViewModel.Panels.Matrix.Perspectives
{
    public interface IMatrixPerspectivesProvider
    {
        IEnumerable<MatrixEditBasePerspective> GetPerspective(
            DefaultMemberPerspective defaultMemberPerspective);
    }
}
