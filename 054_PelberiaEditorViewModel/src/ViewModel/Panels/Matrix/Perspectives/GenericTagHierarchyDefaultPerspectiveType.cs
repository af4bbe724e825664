/*
 * Chooses whether a tag hierarchy's default perspective follows its definition or is all-vs-all.
 */
namespace Pelberia.Editor.ViewModel.ViewModel.Panels.Matrix.Perspectives
{
    public enum GenericTagHierarchyDefaultPerspectiveType
    {
        FromHierarchyDefinition,
        AllvsAll
    }
}
