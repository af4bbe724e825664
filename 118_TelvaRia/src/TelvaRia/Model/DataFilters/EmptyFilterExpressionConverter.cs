/*
 * Turns any filter of type TDataFilter into the shared empty string expression and ignores the
 * filter's contents.
 */
namespace TelvaRia.Model.DataFilters
{
    public sealed class EmptyFilterExpressionConverter<TDataFilter>
        : Expressions.Converters.DataFilterExpressionConverter<TDataFilter, Expressions.DataFilterStringExpression>
        where TDataFilter : IFilter
    {
        public override Expressions.DataFilterStringExpression GetExpression(TDataFilter filter) =>
            Expressions.DataFilterStringExpression.Empty;
    }
}
