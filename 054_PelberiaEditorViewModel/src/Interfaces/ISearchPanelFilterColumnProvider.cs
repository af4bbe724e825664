using Pelberia.Editor.ViewModel.Panels;

namespace Pelberia.Editor.ViewModel.Interfaces
{
    /// <summary>Contributes column items to the Search-panel Filter pane (e.g. misc event data for the active sport).</summary>
    public interface ISearchPanelFilterColumnProvider
    {
        /// <summary>
        /// Returns the items to add to the filter pane.
        /// </summary>
        IReadOnlyList<SearchPanelFilterColumnItem> GetSearchPanelFilterColumnItems();
    }
}
