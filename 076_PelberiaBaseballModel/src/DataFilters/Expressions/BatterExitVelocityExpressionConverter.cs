/*
 * Builds the exit-velocity filter expression by passing the "exitspeed" keyword and the filter to
 * VelocityRangeFilterExpressionConverter. Unlike the other batter range converters, it does not
 * derive from RangeFilterExpressionConverter, and it ignores the context argument.
 */
namespace Pelberia.Baseball.Model.DataFilters.Expressions;

internal sealed class BatterExitVelocityExpressionConverter : IDataFilterExpressionConverter<BatterExitVelocityFilter, DataFilterStringExpression>
{
    #region IDataFilterExpressionConverter<BatterExitVelocityFilter,DataFilterStringExpression> Members

    public DataFilterStringExpression GetExpression(BatterExitVelocityFilter filter, FilterExpressionContext context = FilterExpressionContext.Default)
    {
        ModelContract.RequiresArgumentNotNull(filter != null, "filter");

        var expression = VelocityRangeFilterExpressionConverter.GetExpression("exitspeed", filter);
        return expression;
    }

    #endregion
}
