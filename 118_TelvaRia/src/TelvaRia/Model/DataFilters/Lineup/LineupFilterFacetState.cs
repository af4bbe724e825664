/*
 * Snapshot of a lineup facet that adds its court flags to the base facet state and writes them
 * back on restore. Restore casts the target, so only LineupFilterFacet is accepted.
 */
using TelvaRia.Model.Games;
using Pelberia.Filtering;

namespace TelvaRia.Model.DataFilters.Lineup
{
    public class LineupFilterFacetState : FilterFacetState<Pelberia.Controls.HeatMap.Specialized.MultiGame.Model.HeatMapShot>
    {
        public LineupFilterFacetState(LineupFilterFacet facet) : base(facet)
        {
            OnCourt = facet.OnCourt;
            OffCourt = facet.OffCourt;
        }

        public bool OnCourt { get; }
        public bool OffCourt { get; }

        public override void RestoreState(IFilterFacet<Pelberia.Controls.HeatMap.Specialized.MultiGame.Model.HeatMapShot> facet)
        {
            base.RestoreState(facet);

            var lineupFacet = (LineupFilterFacet)facet;

            // These assignments come after the base restore, so the facet's subscriptions that
            // link IsSelected to these flags run last.
            lineupFacet.OnCourt = OnCourt;
            lineupFacet.OffCourt = OffCourt;
        }
    }
}
