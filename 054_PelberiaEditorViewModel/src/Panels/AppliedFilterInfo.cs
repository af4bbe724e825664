using System.Windows.Input;
using Pelberia.Controls.ViewModels;

namespace Pelberia.Editor.ViewModel.Panels;

/// <summary>
/// Lightweight model containing applied filter information for a column in Search Results panel.
/// Used to display active filters in the panel header and provide removal functionality.
/// </summary>
/// <param name="FilterValue">The filter value containing display text and identifier for the applied filter.</param>
/// <param name="ColumnHeader">The display name of the column the filter is applied to.</param>
/// <param name="RemoveCommand">Command to remove this specific filter from the column's filter collection.</param>
/// <param name="IsExcluded">Indicates whether this is an exclusion filter (e.g., "NOT damaged") that removes matching clips instead of showing them.</param>
public record AppliedFilterInfo(
    CollectionFilterValue FilterValue,
    string ColumnHeader,
    ICommand RemoveCommand,
    bool IsExcluded)
{
    /// <summary>
    /// Display text for the filter name only (for secondary display).
    /// </summary>
    public string Name => FilterValue.DisplayValue;
    
    /// <summary>
    /// Full display text showing column header and filter name (for tooltips).
    /// </summary>
    public string FullName => string.IsNullOrEmpty(ColumnHeader) 
        ? $"{StateInfo}{Name}" 
        : $"{StateInfo}{ColumnHeader}: {Name}";
    
    /// <summary>
    /// Goes before the column header in FullName: an excluded filter with header "Status" and name
    /// "damaged" gives "(exclude) Status: damaged", and with an empty header it gives "(exclude)
    /// damaged". Included filters get no prefix.
    /// </summary>
    private string StateInfo => IsExcluded ? "(exclude) " : string.Empty;
}
