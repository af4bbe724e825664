/*
 * Turns a hit-speed filter into a string expression over the exitspeed column by handing it to the
 * shared velocity range converter.
 */
using Pelberia.Baseball.Model.DataFilters;
using Pelberia.Baseball.Model.DataFilters.Expressions;

namespace Pelberia.Baseball.Model.DataFilters.Expressions
{
    internal sealed class HitSpeedExpressionConverter
        : IDataFilterExpressionConverter<HitSpeedFilter, DataFilterStringExpression>
    {
        public DataFilterStringExpression GetExpression(HitSpeedFilter filter, FilterExpressionContext context = FilterExpressionContext.Default)
        {
            ModelContract.RequiresArgumentNotNull(filter != null, nameof(filter));

            // The context argument is not passed on, so every context yields the same expression.
            return VelocityRangeFilterExpressionConverter.GetExpression($"exitspeed", filter);
        }
    }
}
