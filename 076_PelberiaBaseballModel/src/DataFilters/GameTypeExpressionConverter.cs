/*
 * Turns a game-type filter into a string expression on the "competition" field. An empty filter
 * yields an empty expression. Otherwise each selected option is expanded through the filter's
 * aggregated game-type table into entity ids, duplicates are dropped, and the ids go to
 * DataFilterStringExpression.Build.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using Pelberia.Baseball.Model.DataFilters.Expressions;
using Pelberia.Common;

namespace Pelberia.Baseball.Model.DataFilters;

sealed class GameTypeExpressionConverter : IDataFilterExpressionConverter<GameTypeFilter, DataFilterStringExpression>
{
    public DataFilterStringExpression GetExpression(GameTypeFilter filter,
        FilterExpressionContext context = FilterExpressionContext.Default)
    {
        ModelContract.RequiresArgumentNotNull(filter, nameof(filter));
        return filter.IsEmpty ? string.Empty : GetMatchExpression(filter);
    }

    private static string GetMatchExpression(GameTypeFilter filter)
    {
        return DataFilterStringExpression
            .Build("competition", filter.AllFacets.Cast<ISelectableModel<EntityRefFilterInfo>>()
                .Where(facet => facet.IsSelected)
                .SelectMany(facet => UnwrapAggregated(filter, facet.Model))
                .DistinctBy(eid => eid)
                .Select(eid => eid.ToId())
                .ToArray());
    }

    [SuppressMessage("ReSharper", "InconsistentNaming")]
    private static IEnumerable<EntityId> UnwrapAggregated(GameTypeFilter filter, EntityRefFilterInfo filterOption)
    {
        // An option with no entry in AggregatedGameTypes stands for its own id; an option with an
        // entry is replaced by all the ids listed for it.
        if (!filter.AggregatedGameTypes.TryGetValue(filterOption.Id, out List<EntityId>? values))
        {
            return new List<EntityId> { filterOption.Id };
        }

        return values;
    }
}
