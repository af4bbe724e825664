/*
 * Gives one place to get the segment filter registered under the fixed property name
 * "SegmentName", creating it through AddOrGetProperty with an Or-operator options provider when it
 * is missing. It also sets a CustomerEditState on that filter. TrySetEdit returns false and
 * changes nothing when the edit, the collection or its inner Collection is null.
 */
using Pelberia.Controls;
using Pelberia.Controls.ViewModels;
using Pelberia.Data;
using Pelberia.Editor.ViewModel.Panels.Rows.Filters;

namespace Pelberia.Editor.ViewModel.Services.SearchPanelFilters
{
    /// <summary>
    /// Resolves the <c>SegmentName</c> filter that must stay in sync with <see cref="FiltersViewModel.Edit"/>
    /// so <see cref="Synergy.Data.Queries.Criteria.SegmentFilterQueryCriteria"/> sees the current <see cref="CustomerEdit"/>.
    /// </summary>
    public static class SegmentFilterColumnSupport
    {
        public static string SegmentPropertyName => "SegmentName";

        public static SegmentFilterViewModel GetOrCreateSegmentFilter(FilterViewModelCollection filters)
        {
            // AddOrGetProperty returns the existing filter for this name if there is one, so
            // repeated calls share a single SegmentFilterViewModel.
            return filters.AddOrGetProperty<SegmentFilterViewModel>(SegmentPropertyName, DefaultFilterOptionsProvider);
        }

        public static bool TrySetEdit(FilterViewModelCollection filters, CustomerEditState? edit)
        {
            if (edit == null || filters?.Collection == null)
                return false;

            GetOrCreateSegmentFilter(filters).Edit = edit;
            return true;
        }

        /// <summary>
        /// One shared provider instance fixes the operator to Or for every segment filter created
        /// here.
        /// </summary>
        public static Pelberia.Controls.IFilterOptionsProvider DefaultFilterOptionsProvider { get; } =
            new Pelberia.Controls.FixedFilterOptionsProvider(FilterOperatorOption.Or);
    }
}
