/*
 * Merges every way an InningsFilter can pick innings (custom ranges, preset ranges, individual
 * innings and extra innings) into one "inning" expression that lists each inning number once.
 */
using System;
using System.Linq;
using Pelberia.Baseball.Model.DataFilters;
using Pelberia.Baseball.Model.MultiGame;
using Pelberia.Common;
using Pelberia.Filtering;
using Pelberia.Baseball.Model.Games;

namespace Pelberia.Baseball.Model.DataFilters.Expressions;

internal sealed class InningsExpressionConverter : IDataFilterExpressionConverter<InningsFilter, DataFilterStringExpression>
{
    public DataFilterStringExpression GetExpression(InningsFilter filter, FilterExpressionContext context = FilterExpressionContext.Default)
    {
        ModelContract.RequiresArgumentNotNull(filter != null, "filter");
        // Custom ranges (closed intervals) -> include every inning in the range.
        var customRangeInnings = from r in filter.InningCustomRanges.AllFacets.Cast<RangeFilterFacet<int>>()
            where !r.IsEmpty
            from inning in Enumerable.Range(r.Minimum, (r.Maximum - r.Minimum) + 1)
            select inning;
        // Preset ranges are taken from selected facets rather than non-empty ones and expand the
        // same way: 3 to 5 gives 3, 4, 5. A Maximum below Minimum makes the count negative, and
        // Enumerable.Range then throws.
        var rangeInnings = from r in filter.InningRanges.AllFacets.Where((IFilterFacet<IMultiGameAtBatEvent> f) => f.IsSelected).Cast<ISelectableModel<Range<int>>>().Select(f => f.Model)
            from inning in Enumerable.Range(r.Minimum, (r.Maximum - r.Minimum) + 1)
            select inning;
        var individualInnings = from f in filter.Individual.AllFacets.Where((IFilterFacet<IMultiGameAtBatEvent> f) => f.IsSelected).Cast<ISelectableModel<int>>()
            select f.Model;
        var extraInnings = from f in filter.Extra.AllFacets.Where((IFilterFacet<IMultiGameAtBatEvent> f) => f.IsSelected).Cast<ISelectableModel<int>>()
            select f.Model;
        // Distinct keeps the first-seen order and does not sort, so custom 4 to 6 plus individual
        // 2 gives 4, 5, 6, 2.
        var sequence = customRangeInnings
            .Concat(rangeInnings)
            .Concat(individualInnings)
            .Concat(extraInnings)
            .Distinct()
            .ToArray();

        return (DataFilterStringExpression)DataFilterStringExpression.Build<int>("inning", sequence);
    }
}
