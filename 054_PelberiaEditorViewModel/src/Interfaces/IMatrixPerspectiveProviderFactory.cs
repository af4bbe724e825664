/*
 * Creates a matrix perspectives provider from an edit type, a sport id and a game reference, and
 * tells whether an edit may have custom perspectives.
 */
using Pelberia.Data;
using Pelberia.Editor.ViewModel.ViewModel.Panels.Matrix.Perspectives;
using LanvaLix.Editor;
using LanvaLix.Sport;

namespace Pelberia.Editor.ViewModel.Interfaces
{
    public interface IMatrixPerspectiveProviderFactory
    {
        IMatrixPerspectivesProvider Create(EditType customerEdit, string sportId, GameRef gameData);

        bool GetCanHaveCustomPerspectives(CustomerEditState edit);
    }
}
