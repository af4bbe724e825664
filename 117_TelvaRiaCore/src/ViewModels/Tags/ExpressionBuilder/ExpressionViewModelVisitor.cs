/*
 * Walks one level of expression nodes. Empty nodes are dropped first; each remaining node then
 * gets a pre-visit hook with its position and is dispatched to the simple or composite hook. The
 * base does not descend into a group's Children, so a subclass that needs nesting must call Visit
 * on them itself.
 */
namespace TelvaRia.Core.ViewModels.Tags.ExpressionBuilder;

public abstract class ExpressionViewModelVisitor
{
    protected virtual void Visit(IReadOnlyCollection<ExpressionViewModelBase> expressions)
    {
        // Placeholders are always empty and are filtered out here. Indexes count only kept nodes:
        // for [empty, A, B], A gets index 0 and B gets index 1.
        var nonEmptyExpressions = expressions.Where(ex => !ex.IsEmpty).ToList();

        for (var i = 0; i < nonEmptyExpressions.Count; i++)
        {
            var expression = nonEmptyExpressions[i];

            BeforeVisitExpression(expression, i);

            if (expression is SimpleExpressionViewModel simpleExpression)
            {
                VisitSimpleExpression(simpleExpression);
            }

            if (expression is CompositeExpressionViewModel compositeExpression)
            {
                VisitCompositeExpression(compositeExpression);
            }
        }
    }

    protected virtual void BeforeVisitExpression(ExpressionViewModelBase expression, int index)
    {
    }

    protected virtual void VisitSimpleExpression(SimpleExpressionViewModel expression)
    {
    }

    protected virtual void VisitCompositeExpression(CompositeExpressionViewModel expression)
    {
    }
}
