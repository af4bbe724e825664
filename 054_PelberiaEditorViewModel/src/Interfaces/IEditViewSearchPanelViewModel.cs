using System.ComponentModel;
using System.Windows.Input;
using Pelberia.Editor.ViewModel.Panels;

namespace Pelberia.Editor.ViewModel.Interfaces
{
    /// <summary>
    /// Search bar state for the edit view grid.
    /// </summary>
    public interface IEditViewSearchPanelViewModel
    {
        /// <summary>
        /// Toggles whether the search bar is shown.
        /// </summary>
        bool IsSearchBarVisible { get; set; }
        /// <summary>
        /// Null or empty text applies no text filter.
        /// </summary>
        string? FilterText { get; set; }
        /// <summary>
        /// Applies FilterText to the grid.
        /// </summary>
        ICommand FilterCommand { get; }
        /// <summary>
        /// Clears every column filter but leaves the text filter.
        /// </summary>
        ICommand ClearAllColumnFiltersCommand { get; }
        /// <summary>Filter values active in the search grid (design mode and preview without databinding).</summary>
        IEnumerable<AppliedFilterInfo> AppliedFilterValues { get; }
        /// <summary>True when any column funnel has an active value filter in the search grid.</summary>
        bool HasActiveColumnFilters { get; }
        /// <summary>
        /// Manages saved search panel filter presets.
        /// </summary>
        SearchPanelFilterManageViewModel SearchPanelFilterManage { get; }
        /// <summary>Called from UI (code-behind) so filters are taken from the live DataGrid even if bindings are stale.</summary>
        Action? MaterializeSearchPanelColumnFilters { get; set; }
    }
}
