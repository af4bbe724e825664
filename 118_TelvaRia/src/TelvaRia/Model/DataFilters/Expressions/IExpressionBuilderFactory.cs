/*
 * Returns an infix builder. The filtering context is optional and null by default.
 */
namespace TelvaRia.Model.DataFilters.Expressions;

public interface IExpressionBuilderFactory
{
    IExpressionBuilder GetInfixExpressionBuilder(IFilteringContext? context = null);
}
