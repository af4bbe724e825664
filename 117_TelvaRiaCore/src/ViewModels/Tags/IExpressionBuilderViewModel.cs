/*
 * Covers moving one expression view model to the place of another, and setting or clearing which
 * expressions allow a drop from a given source.
 */
using DynamicData;
using DynamicData.Binding;
using DynamicData.Kernel;
using ReactiveUI;
using TelvaRia.Core.ViewModels.Tags.ExpressionBuilder;

namespace TelvaRia.Core.ViewModels.Tags
{
    public interface IExpressionBuilderViewModel
    {
        void ChangeExpressionPlacement(ExpressionViewModelBase sourceExpression, ExpressionViewModelBase targetExpression);
        void UpdateAllowDropProperties(ExpressionViewModelBase sourceExpression);
        void ClearAllowDropProperties();
    }
}
