/*
 * Maps an IntendedPitchZoneFilter to an expression; GetExpression ignores the filter and the
 * context and always returns an empty expression, whatever facets are selected.
 */
using Pelberia.Baseball.Model.DataFilters;
using Pelberia.Baseball.Model.MultiGame;
using Pelberia.Common;
using Pelberia.Baseball.Model.Games;
namespace Pelberia.Baseball.Model.DataFilters.Expressions;

internal sealed class IntendedPitchZoneExpressionConverter : IDataFilterExpressionConverter<IntendedPitchZoneFilter, DataFilterStringExpression>
{
    public DataFilterStringExpression GetExpression(IntendedPitchZoneFilter filter, FilterExpressionContext context = FilterExpressionContext.Default)
    {
        return (DataFilterStringExpression)string.Empty;
    }
}
