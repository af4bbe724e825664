/*
 * Snapshot state for the spread filter, filling StateDefinitions from its RangeFacets once, when
 * the state is created.
 */
using TelvaRia.Model.DataFilters.Spread;

namespace TelvaRia.Model.DataFilters.Spread
{
    public class SpreadState : RangeStateBase<SpreadDefinition, SpreadFilter>
    {
        public SpreadState(SpreadFilter filter) : base(filter)
        {
            this.StateDefinitions = GetDefinitions(filter.RangeFacets);
        }
    }

}
