/*
 * Names the matrix orientations for a default member: none, column or row.
 */
namespace Pelberia.Editor.ViewModel.ViewModel.Panels.Matrix.Perspectives
{
    public enum DefaultMemberPerspective
    {
        None,
        Column,
        Row
    }
}
