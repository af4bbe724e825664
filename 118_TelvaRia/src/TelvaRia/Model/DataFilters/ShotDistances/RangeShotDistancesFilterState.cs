/*
 * Snapshot state for the range distance filter; the constructor fills StateDefinitions from the
 * filter's RangeFacets once, when the state is created.
 */
using Pelberia.Controls.HeatMap.Specialized.MultiGame.Model;
using TelvaRia.Model.DataFilters.Spread;

namespace TelvaRia.Model.DataFilters.ShotDistances
{
    public class RangeShotDistancesFilterState : RangeStateBase<RangeShotDistanceDefinition, RangeShotDistancesFilter>
    {
        public RangeShotDistancesFilterState(RangeShotDistancesFilter filter) : base(filter)
        {
            this.StateDefinitions = GetDefinitions(filter.RangeFacets);
        }
    }
}
