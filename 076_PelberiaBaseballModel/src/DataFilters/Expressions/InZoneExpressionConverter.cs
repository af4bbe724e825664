/*
 * Collects the pitch zones chosen in an InZoneFilter, both by named option and by individual zone,
 * into one sorted, de-duplicated "zone" expression.
 */
using System.Collections.Generic;
using System.Linq;
using Pelberia.Baseball.Model.DataFilters;
using Pelberia.Baseball.Model.MultiGame;
using Pelberia.Common;
using Pelberia.Filtering;
using Pelberia.Baseball.Model.Games;

namespace Pelberia.Baseball.Model.DataFilters.Expressions;

internal sealed class InZoneExpressionConverter : IDataFilterExpressionConverter<InZoneFilter, DataFilterStringExpression>
{
    public DataFilterStringExpression GetExpression(InZoneFilter filter, FilterExpressionContext context = FilterExpressionContext.Default)
    {
        ModelContract.RequiresArgumentNotNull(filter != null, "filter");
        // Zones from both sub-filters are cast to int, duplicates are removed, then the values are
        // sorted ascending; option zones 3 and 1 plus id zone 1 give 1, 3.
        var zoneIds = (from x in (from x in new[]
                {
                    GetZones(filter.InZoneByOption),
                    GetZones(filter.InZoneById)
                }.SelectMany((PitchZone[] x) => x).Cast<int>()
                    .Distinct()
                    .ToArray()
                orderby x
                select x).ToArray()
            select x).ToArray();
        return (DataFilterStringExpression)DataFilterStringExpression.Build<int>("zone", zoneIds);
    }

    private PitchZone[] GetZones(InZoneByIdFilter filter)
    {
        // Each selected facet is passed through InZoneFilter.MapZones, giving exactly one zone per
        // facet.
        return filter.AllFacets
            .Where((IFilterFacet<IMultiGameAtBatEvent> f) => f.IsSelected)
            .Cast<ISelectableModel<PitchZone>>()
            .Select(f => InZoneFilter.MapZones(f.Model)).ToArray();
    }

    private PitchZone[] GetZones(InZoneByOptionFilter filter)
    {
        // An option can stand for several zones, so its ZoneOptionMap entry is flattened with
        // SelectMany; overlaps between options are removed only by the Distinct in GetExpression.
        return filter.AllFacets
            .Where((IFilterFacet<IMultiGameAtBatEvent> f) => f.IsSelected)
            .Cast<ISelectableModel<InZoneOption>>()
            .SelectMany(f => InZoneFilter.ZoneOptionMap[f.Model]).ToArray();
    }
}
