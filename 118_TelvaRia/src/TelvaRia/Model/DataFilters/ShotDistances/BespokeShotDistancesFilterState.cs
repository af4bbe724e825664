/*
 * Snapshot state for the bespoke distance filter; it adds nothing to the base facet-group state,
 * which it builds from the filter.
 */
using Pelberia.Controls.HeatMap.Specialized.MultiGame.Model;
using TelvaRia.Model.DataFilters.Spread;

namespace TelvaRia.Model.DataFilters.ShotDistances
{
    public class BespokeShotDistancesFilterState : Pelberia.Filtering.FilterFacetGroupState<HeatMapShot>
    {
        public BespokeShotDistancesFilterState(BespokeShotDistancesFilter filter) : base(filter)
        {            
        }
    }
}
