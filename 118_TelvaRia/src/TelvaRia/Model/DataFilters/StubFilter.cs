/*
 * Placeholder filter that is never empty, is not applied on the server, has no selection state to
 * report, and neither loads nor saves a selection.
 */
using TelvaRia.Model.DataFilters.Persistance;

namespace TelvaRia.Model.DataFilters
{
    public abstract class StubFilter<TFilter> : DataFilterValueFacetGroup<TFilter, object> where TFilter : DataFilterValueFacetGroup<TFilter, object>, IDataFilter, new()
    {
        protected StubFilter() : base(null)
        {
        }

        public override bool IsServerFilter => false;

        public override bool IsEmpty => true;

        public override ISelectionState GetFilterSelectionState(DataFiltersSelectionState filtersState)
        {
            // Returns null, so callers reading selection states must handle a missing state for
            // this filter.
            return null;
        }

        protected override void LoadSelection(DataFiltersSelectionState source)
        {
        } 

        protected override void TrueSaveSelectionState(DataFiltersSelectionState selectionState)
        {
        }
    }
}
