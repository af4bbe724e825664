/*
 * Writes a previous-fielder-position term. It looks up the chosen fielder-position option in the
 * shared Mapping table, casts the mapped positions to int and passes them to Build.
 */
using static Pelberia.Baseball.Model.DataFilters.Expressions.ExpressionKeywords;

namespace Pelberia.Baseball.Model.DataFilters.Expressions
{
    internal sealed class PreviousFielderExpressionConverter<T> : FielderPositionExpressionConverterBase<T>
        where T : IDataFilter
    {
        protected override string GetFielderPositionExpression(FielderPositionFilterOption value)
        {
            return PreviousFielderPosition.Build(FielderPositionFilterBase.Mapping[value].Cast<int>().ToArray());
        }
    }
}
