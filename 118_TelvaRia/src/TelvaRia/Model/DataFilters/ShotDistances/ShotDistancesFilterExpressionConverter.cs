/*
 * Builds the shot-distance expression by delegating the filter's bespoke sub-filter to a
 * BespokeShotDistancesFilterExpressionConverter and returning its result.
 */
using TelvaRia.Model.DataFilters.Expressions;
using TelvaRia.Model.DataFilters.Expressions.Converters;

namespace TelvaRia.Model.DataFilters.ShotDistances
{
    /// <summary>
    /// Converts Shot distances filter into data filter string expression 
    /// </summary>
    public sealed class ShotDistancesFilterExpressionConverter : DataFilterExpressionConverter<ShotDistancesFilter, DataFilterStringExpression>
    {
        /// <inheritdoc/>
        public override DataFilterStringExpression GetExpression(ShotDistancesFilter filter)
        {
            ModelContract.RequiresArgumentNotNull(filter != null, "filter");

            var bespokeShotDistancesFilter = filter.BespokeShotDistancesFilter;
            // A new converter is created for each call and given this converter's Context, so both
            // resolve against the same context.
            var predicateConverter = new BespokeShotDistancesFilterExpressionConverter {Context = Context};
            var expression = predicateConverter.GetExpression(bespokeShotDistancesFilter);
            return expression;
        }
    }
}
