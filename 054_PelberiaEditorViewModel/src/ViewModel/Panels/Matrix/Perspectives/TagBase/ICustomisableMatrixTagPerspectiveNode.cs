/*
 * Lets a tag perspective node format nullable decimals and report its column width and enabled
 * flag.
 */
using System.ComponentModel;

namespace Pelberia.Editor.ViewModel.ViewModel.Panels.Matrix.Perspectives.TagBase
{
    public interface ICustomisableMatrixTagPerspectiveNode
    {
        string FormatAsString(decimal? value);
        int ColumnWidth { get; }
        bool IsEnabled { get; }
    }
}
