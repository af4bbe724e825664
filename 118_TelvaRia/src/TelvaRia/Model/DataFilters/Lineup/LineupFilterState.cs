/*
 * Group state for lineup filters that creates a lineup-aware snapshot for each facet and extends
 * change detection to on-court membership.
 */
using System.Linq;
using Pelberia.Filtering;

namespace TelvaRia.Model.DataFilters.Lineup
{
    public class LineupFilterState : FilterFacetGroupState<Pelberia.Controls.HeatMap.Specialized.MultiGame.Model.HeatMapShot>
    {
        public LineupFilterState(IFilterFacetGroup<Pelberia.Controls.HeatMap.Specialized.MultiGame.Model.HeatMapShot> filter) : base(filter)
        {
        }

        protected override IFilterFacetState<Pelberia.Controls.HeatMap.Specialized.MultiGame.Model.HeatMapShot> GetState(IFilterFacet<Pelberia.Controls.HeatMap.Specialized.MultiGame.Model.HeatMapShot> facet)
        {
            return new LineupFilterFacetState((LineupFilterFacet)facet);
        }

        /// <summary>
        /// Besides the base check, this compares the set of facets that were selected and on court
        /// in the snapshot with those that are now. A selected player switching between on court
        /// and off court therefore counts as a change. The cast throws if the group holds other
        /// facet types.
        /// </summary>
        public override bool IsChanged(IFilterFacetGroup<Pelberia.Controls.HeatMap.Specialized.MultiGame.Model.HeatMapShot> group)
        {
            CommonContract.RequiresArgumentNotNull(group != null, "group");

            var lineupFilter = group.AllFacets.Cast<LineupFilterFacet>().ToList();

            return base.IsChanged(group) ||
                   !_state
                        .Where(s => s.Value.IsSelected && ((LineupFilterFacetState) s.Value).OnCourt)
                        .Select(s => s.Key)
                        .IsEquivalentTo(lineupFilter.Where(f => f.IsSelected && f.OnCourt));
        }
    }
}
