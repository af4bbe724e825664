/*
 * Keeps one converter per filter type, each wrapped so it can be stored under a single interface.
 * Register uses Dictionary.Add, so registering a type twice throws ArgumentException. Lookups use
 * the exact runtime type and throw KeyNotFoundException when that type is unregistered.
 */
namespace Pelberia.Baseball.Model.DataFilters.Expressions;

public class DataFilterExpressionConverterFactory<TExpression> where TExpression : IDataFilterExpression?
{
    public void Register<TDataFilter, TConverter>()
        where TDataFilter : IDataFilter
        where TConverter : IDataFilterExpressionConverter<TDataFilter, TExpression>, new()
    {
        _converters.Add(typeof(TDataFilter), new DataFilterExpressionConverterWrapper<TDataFilter, TExpression>(new TConverter()));
    }

    public IDataFilterExpressionConverter<TDataFilter, TExpression> GetConverter<TDataFilter>()
        where TDataFilter : IDataFilter
    {
        // The cast succeeds because the stored wrapper implements both the typed and the untyped
        // converter interfaces.
        return (IDataFilterExpressionConverter<TDataFilter, TExpression>)_converters[typeof(TDataFilter)];
    }
    
    public IDataFilterExpressionConverter<TExpression> GetConverter(IDataFilter filter)
    {
        return _converters[filter.GetType()];
    }

    private readonly Dictionary<Type, IDataFilterExpressionConverter<TExpression>> _converters = new();
}
