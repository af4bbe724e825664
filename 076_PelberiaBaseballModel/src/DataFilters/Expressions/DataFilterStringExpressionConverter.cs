/*
 * Converts composite filters to string expressions, resolving each child through the shared
 * string-converter table and joining the results with DataFilterStringExpression.And.
 */
namespace Pelberia.Baseball.Model.DataFilters.Expressions;

internal sealed class DataFilterStringExpressionConverter : DataFilterExpressionConverter<DataFilterStringExpression?>
{
    protected override DataFilterExpressionConverterFactory<DataFilterStringExpression?> CreateConverterFactory()
    {
        return DataFilterStringExpressionConverterFactory.Instance;
    }

    protected override DataFilterStringExpression? And(DataFilterStringExpression? first, DataFilterStringExpression? second)
    {
        return DataFilterStringExpression.And(first, second);
    }
}
