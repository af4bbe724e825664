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
