/*
 * Facet-group state for ball handlers. A selection also counts as changed when the pre-pass or
 * post-pass flags of selected facets differ from the saved ones.
 */
using Pelberia;
using System.Linq;
using Pelberia.Common;
using Pelberia.Controls.HeatMap.Specialized.MultiGame.Model;
using Pelberia.Filtering;

namespace TelvaRia.Model.DataFilters.BallHandlers;

public class BallHandlersFilterState : FilterFacetGroupState<HeatMapShot>
{
    public BallHandlersFilterState(IFilterFacetGroup<HeatMapShot> filter)
        : base(filter)
    {
    }

    protected override IFilterFacetState<HeatMapShot> GetState(IFilterFacet<HeatMapShot> facet)
    {
        // Each facet must be a BallHandlerFilterFacet. A different facet type fails this cast.
        return new BallHandlerFilterFacetState((BallHandlerFilterFacet)facet);
    }

    public override bool IsChanged(IFilterFacetGroup<HeatMapShot> group)
    {
        CommonContract.RequiresArgumentNotNull(group != null, "group");

        // ToList forces the cast on every facet before the base check runs.
        var filters = group.AllFacets.Cast<BallHandlerFilterFacet>().ToList();

        if (base.IsChanged(group))
        {
            return true;
        }

        // Compares saved and current selected PrePass facets as sets. A facet saved as selected
        // with PrePass on, now selected with it off, makes this true.
        var prePass = !Helpers.IsEquivalentTo(_state.Where(s => s.Value.IsSelected && ((BallHandlerFilterFacetState) s.Value).PrePass).Select(s => s.Key),
                filters.Where(f => f.IsSelected && f.PrePass));

        var postPass = !Helpers.IsEquivalentTo(_state.Where(s => s.Value.IsSelected && ((BallHandlerFilterFacetState) s.Value).PostPass).Select(s => s.Key),
                filters.Where(f => f.IsSelected && f.PostPass));

        return prePass || postPass;
    }
}
