/*
 * Facet-group state for heat-map shots, built from a games filter.
 */
using Pelberia.Controls.HeatMap.Specialized.MultiGame.Model;
using Pelberia.Filtering;

namespace TelvaRia.Model.DataFilters.Games;

public class GamesFilterState : FilterFacetGroupState<HeatMapShot>
{
    public GamesFilterState(GamesFilter filter)
        : base(filter)
    {
    }
}
