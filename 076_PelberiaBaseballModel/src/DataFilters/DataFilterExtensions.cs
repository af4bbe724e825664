using Pelberia.Baseball.Model.DataFilters.Expressions;

namespace Pelberia.Baseball.Model.DataFilters;

/// <summary>
/// The string expressions of data filters (the query the server is asked with) and the practice
/// session rule the filters share.
/// </summary>
public static partial class DataFilterExtensions
{
    /// <summary>The expression of one filter, through the converter registered for its type.</summary>
    public static string GetStringExpression(this IDataFilter filter, FilterExpressionContext context = FilterExpressionContext.Default)
    {
        ArgumentNullException.ThrowIfNull(filter);
        DataFilterStringExpression? expression = DataFilterStringExpressionConverterFactory.Instance.GetConverter(filter).GetExpression(filter, context);
        return expression?.Expression ?? string.Empty;
    }

    /// <summary>The expressions of the non-empty filters joined with "and".</summary>
    public static string GetStringExpression(this IEnumerable<IDataFilter> filters, FilterExpressionContext context = FilterExpressionContext.Default)
        => DataFilterStringExpression.And(filters.Where(f => !f.IsEmpty)
            .Select(f => f.GetStringExpression(context))
            .Where(e => !string.IsNullOrEmpty(e)));

    /// <summary>The expression of the filters the server applies.</summary>
    public static string GetStringExpressionForServerFilters(this DataFilter filter)
        => filter.Filters.Where(f => f.IsServerFilter).GetStringExpression();
}
