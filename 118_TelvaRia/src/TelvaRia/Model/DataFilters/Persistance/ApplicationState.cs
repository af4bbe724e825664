/*
 * Extends the saved state info with the data-filter selections and the per-tag placeholder states.
 */
using TelvaRia.Model.DataFilters.Persistance.Tags;

namespace TelvaRia.Model.DataFilters.Persistance
{
    public class ApplicationState : ApplicationStateInfo
    {
        public DataFiltersSelectionState FiltersState { get; set; }
        public TagPlaceholderState[] TagsState { get; set; }
    }
}
