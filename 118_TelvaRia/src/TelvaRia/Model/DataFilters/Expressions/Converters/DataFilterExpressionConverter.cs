/*
 * Base for converters that turn one filter type into an expression; the factory sets Context
 * before handing a converter out.
 */
namespace TelvaRia.Model.DataFilters.Expressions.Converters;

public abstract class DataFilterExpressionConverter<TDataFilter, TExpression> : IDataFilterExpressionConverter<TDataFilter, TExpression>
    where TDataFilter : IFilter
    where TExpression : IDataFilterExpression
{
    public abstract TExpression GetExpression(TDataFilter filter);

    public IFilteringContext Context { get; set; }
}
