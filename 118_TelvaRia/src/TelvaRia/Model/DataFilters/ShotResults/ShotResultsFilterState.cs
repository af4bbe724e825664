/*
 * Snapshot state for the shot-result filter; it adds nothing to the base facet-group state, which
 * it builds from the filter.
 */
using Pelberia.Controls.HeatMap.Specialized.MultiGame.Model;
using TelvaRia.Model.DataFilters.Spread;

namespace TelvaRia.Model.DataFilters.ShotResults
{
    public class ShotResultsFilterState : Pelberia.Filtering.FilterFacetGroupState<HeatMapShot>
    {
        public ShotResultsFilterState(ShotResultsFilter filter) : base(filter)
        {            
        }
    }
}
