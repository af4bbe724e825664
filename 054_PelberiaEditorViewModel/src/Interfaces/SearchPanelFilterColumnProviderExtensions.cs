namespace Pelberia.Editor.ViewModel.Interfaces
{
    /// <summary>
    /// Extension methods for <see cref="ISearchPanelFilterColumnProvider"/>.
    /// </summary>
    public static class SearchPanelFilterColumnProviderExtensions
    {
        /// <summary>
        /// Requests the column filter items from the provider.
        /// </summary>
        /// <param name="columnProvider">The column provider to query.</param>
        public static void MaterializeSearchPanelColumnFilters(ISearchPanelFilterColumnProvider? columnProvider)
        {
            // A null provider is ignored.
            if (columnProvider is null)
            {
                return;
            }

            // The result is discarded, so the call matters only for its effect on the provider.
            _ = columnProvider.GetSearchPanelFilterColumnItems();
        }
    }
}
