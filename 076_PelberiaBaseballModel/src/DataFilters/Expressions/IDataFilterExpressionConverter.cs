namespace Pelberia.Baseball.Model.DataFilters.Expressions
{
    /// <summary>
    /// Represents a converter that transforms a data filter into an expression representation.
    /// </summary>
    /// <typeparam name="TExpression">
    /// The expression generated from the data filter.
    /// </typeparam>
    public interface IDataFilterExpressionConverter<TExpression>
        where TExpression : IDataFilterExpression
    {
        /// <summary>
        /// Generates an expression representation of the current filter.
        /// </summary>
        /// <param name="filter">
        /// The data filter to convert into an expression.
        /// </param>
        /// <returns>
        /// An expression representing the filter criteria.
        /// </returns>
        TExpression GetExpression(IDataFilter filter, FilterExpressionContext context = FilterExpressionContext.Default);
    }

    /// <summary>
    /// Represents a converter that constructs a data filter expression from
    /// a specific <typeparamref name="TDataFilter"/> type.
    /// </summary>
    /// <typeparam name="TDataFilter">
    /// The type of data filter to be converted.
    /// </typeparam>
    public interface IDataFilterExpressionConverter<TDataFilter, TExpression>
        where TDataFilter : IDataFilter
        where TExpression : IDataFilterExpression
    {
        /// <summary>
        /// Typed form of the converter, accepting only TDataFilter. The default context value is
        /// compiled into each call site, so a changed default reaches only recompiled callers. This
        /// interface is separate from the single-parameter one, and implementing one does not
        /// provide the other.
        /// </summary>
        TExpression GetExpression(TDataFilter filter, FilterExpressionContext context = FilterExpressionContext.Default);
    }
}
