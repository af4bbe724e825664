using Pelberia.Common;
using System;
using System.Linq;

namespace Pelberia.Baseball.Model.DataFilters.Expressions;

/// <summary>
/// A base class for implementing filter expression converters for range filters.
/// </summary>
/// <typeparam name="TFilter">The type of data filter to convert to an expression.</typeparam>
/// <typeparam name="TValue">The primitive type of the values of the filter.</typeparam>
internal abstract class RangeFilterExpressionConverter<TFilter, TValue> : IDataFilterExpressionConverter<TFilter, DataFilterStringExpression>
    where TFilter : RangeFilterFacetGroup<TValue>, IDataFilter
    where TValue : struct, IEquatable<TValue>, IComparable<TValue>
{
    /// <inheritdoc />
    public DataFilterStringExpression GetExpression(TFilter filter, FilterExpressionContext context = FilterExpressionContext.Default)
    {
        // Checked up front because the query below is deferred and would otherwise fail later.
        ModelContract.RequiresArgumentNotNull(filter, nameof(filter));

        // Every facet must be a RangeFilterFacet<TValue>; any other facet type makes Cast throw
        // when the query is enumerated. Empty ranges are dropped rather than producing an
        // unbounded condition.
        var conditions = filter.AllFacets
            .Cast<RangeFilterFacet<TValue>>()
            .Where(r => !r.IsEmpty)
            .Select(r => DataFilterStringExpression.And(
                DataFilterStringExpression.Build<string>(ExpressionKeyword, FormatValue(r.Minimum), CompareOptions.GreaterOrEqual),
                DataFilterStringExpression.Build<string>(ExpressionKeyword, FormatValue(r.Maximum), CompareOptions.LessOrEqual)));

        // The query is lazy, so Count() and the later use each re-run the facet filtering and
        // formatting. The second argument is true only when two or more ranges survive, so a
        // single range is not grouped as if it had alternatives.
        return DataFilterStringExpression.Or(conditions, conditions.Count() > 1);
    }

    /// <summary>
    /// Gets the keyword to use when building the expression.
    /// </summary>
    protected abstract string ExpressionKeyword { get; }
    /// <summary>
    /// Converts a typed value to a string.
    /// </summary>
    /// <param name="value">The typed value to convert.</param>
    /// <returns>The string equivalent of the typed value.</returns>
    protected abstract string FormatValue(TValue value);
}
