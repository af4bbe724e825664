/*
 * Turns a practice-type filter into a string expression that is always empty, whatever the filter
 * selects or the context asked for.
 */
using Pelberia.Baseball.Model.DataFilters.Expressions;

namespace Pelberia.Baseball.Model.DataFilters;

public class PracticeTypeExpressionConverter : IDataFilterExpressionConverter<PracticeTypeFilter, DataFilterStringExpression>
{
    public DataFilterStringExpression GetExpression(PracticeTypeFilter filter, FilterExpressionContext context = FilterExpressionContext.Default)
        => string.Empty;
} // EndOfClass
