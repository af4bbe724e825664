/*
 * Returns a new StringExpressionViewModelBuilder on each call, so callers never share a builder
 * instance.
 */
namespace TelvaRia.Core.ViewModels.Tags.ExpressionBuilder
{
    public class ExpressionViewModelBuilderFactory : IExpressionViewModelBuilderFactory
    {
        public IExpressionViewModelBuilder GetStringExpressionViewModelBuilder()
        {
            return new StringExpressionViewModelBuilder();
        }
    }
}
