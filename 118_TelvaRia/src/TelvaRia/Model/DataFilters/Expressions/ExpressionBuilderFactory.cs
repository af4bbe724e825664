/*
 * Returns a new InfixExpressionBuilder on each call, because each builder keeps adding to its own
 * text.
 */
namespace TelvaRia.Model.DataFilters.Expressions;

public class ExpressionBuilderFactory : IExpressionBuilderFactory
{
    public IExpressionBuilder GetInfixExpressionBuilder(IFilteringContext context = null) => new InfixExpressionBuilder(context);
}
