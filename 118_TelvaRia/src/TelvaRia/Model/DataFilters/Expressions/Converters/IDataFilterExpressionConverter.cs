using JetBrains.Annotations;

namespace TelvaRia.Model.DataFilters.Expressions.Converters
{
    public interface IDataFilterExpressionConverter<TDataFilter, TExpression>
        where TDataFilter : IFilter
        where TExpression : IDataFilterExpression
    {
        /// <summary>
        /// Context may be null, but GetExpression must never return null.
        /// </summary>
        [CanBeNull]
        IFilteringContext Context { get; set; }

        [NotNull]
        TExpression GetExpression([NotNull] TDataFilter filter);
    }
}

namespace TelvaRia.Model.DataFilters.Expressions.Converters
{
    /// <summary>
    /// A converter picked by the filter's type at run time: it takes any filter and expects the
    /// one type it was made for.
    /// </summary>
    public interface IDataFilterExpressionConverter<TExpression>
        where TExpression : IDataFilterExpression
    {
        IFilteringContext Context { get; set; }

        TExpression GetExpression(IFilter filter);
    }
}
