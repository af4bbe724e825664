using Avalonia;
using Avalonia.Controls;

namespace Pelberia.Themes.Avalonia.Controls;

/// <summary>
/// Data grid row.
/// </summary>
public class GridViewRow : DataGridRow
{
    /// <summary>
    /// A distinct row type lets styles and templates target grid rows.
    /// </summary>
    public GridViewRow()
    {
    }
}
