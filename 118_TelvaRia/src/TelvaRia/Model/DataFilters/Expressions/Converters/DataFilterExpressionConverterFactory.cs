/*
 * Maps filter types to converter factories and hands out freshly built converters with a filtering
 * context attached. Register stores a lambda per filter type that wraps a new TConverter, so each
 * GetConverter call gets its own instance and setting Context never touches another caller's
 * converter. Lookup by filter instance uses the runtime type, or the type named by a
 * DataFilterConverterOverrideAttribute on it. It returns null when nothing is registered for that
 * exact key, so an unregistered subclass of a registered filter type finds nothing.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

namespace TelvaRia.Model.DataFilters.Expressions.Converters;

public class DataFilterExpressionConverterFactory<TExpression>
        where TExpression : IDataFilterExpression
{
    private readonly Dictionary<Type, Func<IDataFilterExpressionConverter<TExpression>>> _factories = new Dictionary<Type, Func<IDataFilterExpressionConverter<TExpression>>>();

    public void Register<TDataFilter, TConverter>()
        where TDataFilter : IFilter
        where TConverter : IDataFilterExpressionConverter<TDataFilter, TExpression>, new()
    {
        // Dictionary.Add throws ArgumentException if the same filter type is registered twice.
        _factories.Add(typeof(TDataFilter), () => new DataFilterExpressionConverterWrapper<TDataFilter, TExpression>(new TConverter()));
    }

    public IDataFilterExpressionConverter<TExpression> GetConverter<TDataFilter>(IFilteringContext context)
        where TDataFilter : IFilter
    {
        return GetConverter(typeof(TDataFilter), context);
    }

    public IDataFilterExpressionConverter<TExpression> GetConverter(IFilter filter, IFilteringContext context)
    {
        var dataFilterConverterOverrideAttribute = filter.GetType().GetCustomAttribute<DataFilterConverterOverrideAttribute>();
        var filterType = dataFilterConverterOverrideAttribute == null ? filter.GetType() : dataFilterConverterOverrideAttribute.ConverterKeyOverride;
        return GetConverter(filterType, context);
    }

    private IDataFilterExpressionConverter<TExpression> GetConverter(Type filterType, IFilteringContext context)
    {
        if (!_factories.TryGetValue(filterType, out var result))
            return null;

        var converter = result();
        converter.Context = context;
        return converter;
    }
}

internal sealed class DataFilterExpressionConverterWrapper<TDataFilter, TExpression> : IDataFilterExpressionConverter<TExpression>,
    IDataFilterExpressionConverter<IFilter, TExpression>
    where TDataFilter : IFilter
    where TExpression : IDataFilterExpression
{
    private readonly IDataFilterExpressionConverter<TDataFilter, TExpression> _converter;

    internal DataFilterExpressionConverterWrapper(IDataFilterExpressionConverter<TDataFilter, TExpression> converter)
    {
        _converter = converter;
    }

    /// <summary>
    /// Forwards to the wrapped converter so the factory's Context assignment reaches the converter
    /// that does the work.
    /// </summary>
    public IFilteringContext Context
    {
        get => _converter.Context;
        set => _converter.Context = value;
    }

    public TExpression GetExpression(TDataFilter filter)
    {
        return _converter.GetExpression(filter);
    }

    public TExpression GetExpression(IFilter filter)
    {
        // The cast throws InvalidCastException when the filter isn't a TDataFilter, as happens if
        // an override key points at a converter for an unrelated type.
        return _converter.GetExpression((TDataFilter)filter);
    }
}
