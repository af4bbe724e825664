using Avalonia.Controls;
using Avalonia.Data;

namespace Pelberia.Themes.Avalonia.Controls;

/// <summary>
/// The member a column sorts and filters on: its SortMemberPath, or else the path of its binding.
/// </summary>
public static class GridViewColumnPathExtensions
{
    public static string? GetSortMemberPathOrBindingMemberPath(this DataGridColumn column)
    {
        if (!string.IsNullOrEmpty(column.SortMemberPath))
        {
            return column.SortMemberPath;
        }

        return (column as DataGridBoundColumn)?.Binding is Binding binding ? binding.Path : null;
    }

    /// <summary>The member the column's filter shows its values from.</summary>
    public static string? GetDisplayInFilterBindingMemberPath(this GridViewDataColumnBase column)
    {
        return column.DisplayInFilterColumnPath;
    }
}
