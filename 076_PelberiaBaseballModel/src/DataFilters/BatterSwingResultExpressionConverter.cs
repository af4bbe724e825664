using Pelberia.Baseball.Model.DataFilters.Expressions;

namespace Pelberia.Baseball.Model.DataFilters;

/// <summary>
/// Converts batter swing result filters into Pelberia database expressions; always yields an empty expression.
/// </summary>
public class BatterSwingResultExpressionConverter : IDataFilterExpressionConverter<BatterSwingResultFilter, DataFilterStringExpression>
{
    /// <inheritdoc />
    public DataFilterStringExpression GetExpression(BatterSwingResultFilter filter, FilterExpressionContext context = FilterExpressionContext.Default)
    {
        // Every swing result filter produces an empty expression, whatever its selection.
        return string.Empty;
    }
}
