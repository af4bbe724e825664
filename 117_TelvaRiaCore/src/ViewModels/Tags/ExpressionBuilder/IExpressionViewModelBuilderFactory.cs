/*
 * Hands out the builder that writes expression view models as strings.
 */
namespace TelvaRia.Core.ViewModels.Tags.ExpressionBuilder;

public interface IExpressionViewModelBuilderFactory
{
    IExpressionViewModelBuilder GetStringExpressionViewModelBuilder();
}
