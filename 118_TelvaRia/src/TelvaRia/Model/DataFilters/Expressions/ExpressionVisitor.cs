/*
 * Dispatches a report expression to a hook for its node type, chosen by runtime type. The hooks do
 * nothing by default, so subclasses override only the nodes they render.
 */
namespace TelvaRia.Model.DataFilters.Expressions;

public abstract class ExpressionVisitor
{
    protected virtual void Visit(ReportExpression expression)
    {
        // Types other than the three node kinds fail every check and are ignored.
        if (expression is ConstantExpression constant)
            VisitConstant(constant);

        if (expression is BinaryExpression unary)
            VisitBinaryExpression(unary);

        if (expression is CollectionExpression collection)
            VisitCollectionExpression(collection);
    }

    protected virtual void VisitCollectionExpression(CollectionExpression expression) { }

    protected virtual void VisitConstant(ConstantExpression expression) { }

    protected virtual void VisitBinaryExpression(BinaryExpression expression) { }
}
