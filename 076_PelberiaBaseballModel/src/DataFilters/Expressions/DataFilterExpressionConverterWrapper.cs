/*
 * Adapts a converter typed to one filter class so it can be stored and called as an untyped
 * converter. The untyped overload casts the filter to TDataFilter, throwing InvalidCastException
 * if the filter has a different type.
 */
namespace Pelberia.Baseball.Model.DataFilters.Expressions;

internal sealed class DataFilterExpressionConverterWrapper<TDataFilter, TExpression>
    : IDataFilterExpressionConverter<TExpression>, IDataFilterExpressionConverter<TDataFilter, TExpression>
    where TDataFilter : IDataFilter
    where TExpression : IDataFilterExpression?
{
    internal DataFilterExpressionConverterWrapper(IDataFilterExpressionConverter<TDataFilter, TExpression> converter)
    {
        _converter = converter;
    }
    
    public TExpression GetExpression(TDataFilter filter, FilterExpressionContext context = FilterExpressionContext.Default)
    {
        return _converter.GetExpression(filter, context);
    }

    public TExpression GetExpression(IDataFilter filter, FilterExpressionContext context = FilterExpressionContext.Default)
    {
        return _converter.GetExpression((TDataFilter)filter, context);
    }

    private readonly IDataFilterExpressionConverter<TDataFilter, TExpression> _converter;
}
