/*
 * Converts a composite filter by walking its non-empty child filters in order. For each child it
 * looks up a converter in a factory by the child's runtime type, then ANDs the result onto the
 * accumulated expression. With no non-empty children, the result is default(TExpression).
 */
using System.Reactive.Linq;

namespace Pelberia.Baseball.Model.DataFilters.Expressions;

internal abstract class DataFilterExpressionConverter<TExpression> : IDataFilterExpressionConverter<DataFilter, TExpression>
    where TExpression : IDataFilterExpression?
{
    public TExpression GetExpression(DataFilter filter, FilterExpressionContext context = FilterExpressionContext.Default)
    {
        ModelContract.RequiresArgumentNotNull(filter != null, nameof(filter));

        var expression = default(TExpression);
        // The flag stays false until the first child expression has been stored. Each later child
        // is then ANDed onto the accumulated result.
        var isFirst = false;
        foreach (var childFilter in filter.Filters.Where(f => !f.IsEmpty))
        {
            // A nested DataFilter child resolves to this same kind of converter, so nested
            // composites are converted recursively.
            var childExpression = _factory.Value.GetConverter(childFilter).GetExpression(childFilter, context);
            if (isFirst)
            {
                expression = And(expression, childExpression);
            }
            else
            {
                expression = childExpression;
                isFirst = true;
            }
        }

        return expression;
    }

    protected abstract DataFilterExpressionConverterFactory<TExpression> CreateConverterFactory();
    protected abstract TExpression And(TExpression first, TExpression second);

    private readonly Lazy<DataFilterExpressionConverterFactory<TExpression>> _factory;

    protected DataFilterExpressionConverter()
    {
        // Lazy defers the abstract CreateConverterFactory call until the first conversion, so a
        // subclass override is not invoked from the base constructor.
        _factory = new Lazy<DataFilterExpressionConverterFactory<TExpression>>(CreateConverterFactory);
    }
}
