/*
 * Converts a selected fielder-position option to a "fielderposition" expression listing the
 * integer values the option maps to in FielderPositionFilterBase.Mapping.
 */
namespace Pelberia.Baseball.Model.DataFilters.Expressions
{
    internal sealed class FielderPositionExpressionConverter<T> : FielderPositionExpressionConverterBase<T>
        where T : IDataFilter
    {
        protected override string? GetFielderPositionExpression(FielderPositionFilterOption value)
        {
            return DataFilterStringExpression.Build("fielderposition", FielderPositionFilterBase.Mapping[value].Cast<int>().ToArray());
        }
    }
}
