/*
 * Turns any query-string filter into a string expression by handing back its FilterString
 * unchanged; no parsing or validation takes place.
 */
using TelvaRia.Model.DataFilters.Expressions;
using TelvaRia.Model.DataFilters.Expressions.Converters;

namespace TelvaRia.Model.DataFilters.Generic
{
    public sealed class GenericFilterExpressionConverter<T> : DataFilterExpressionConverter<T, DataFilterStringExpression> where T : IQueryStringFilter
    {
        public override DataFilterStringExpression GetExpression(T filter)
        {
            return filter.FilterString;
        }
    }
}
