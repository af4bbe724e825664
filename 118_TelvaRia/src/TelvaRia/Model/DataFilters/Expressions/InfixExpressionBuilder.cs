/*
 * Renders a report expression tree as infix filter text by walking it depth-first and appending to
 * one buffer. Each constant turns its filter into text through the filtering context. Binary and
 * collection nodes put the operator's enum name, with spaces around it, between their children.
 * Brackets are added only when IsGroup is set.
 */
using System.Text;
using TelvaRia.Model.Extensions;

namespace TelvaRia.Model.DataFilters.Expressions;

public class InfixExpressionBuilder : ExpressionVisitor, IExpressionBuilder
{
    private readonly IFilteringContext _context;

    private readonly StringBuilder _expressionBuilder = new StringBuilder();

    public InfixExpressionBuilder(IFilteringContext context)
    {
        _context = context;
    }

    public string Build(ReportExpression expression)
    {
        // The buffer is never cleared, so a second Build on the same instance returns both texts
        // run together.
        Visit(expression);

        return _expressionBuilder.ToString();
    }

    protected override void VisitCollectionExpression(CollectionExpression expression)
    {
        bool isGroupExpression = expression.IsGroup;

        if (isGroupExpression)
        {
            _expressionBuilder.Append("(");
        }

        expression.Expressions.DoNowWithSeparatorAction(
            (e) => { Visit(e); },
            _ => _expressionBuilder.Append($" {expression.Op} "));

        if (isGroupExpression)
        {
            _expressionBuilder.Append(")");
        }
    }

    protected override void VisitBinaryExpression(BinaryExpression expression)
    {
        bool isGroupExpression = expression.IsGroup;

        if (isGroupExpression)
        {
            _expressionBuilder.Append("(");
        }

        Visit(expression.Left);
        _expressionBuilder.Append($" {expression.Op} ");
        Visit(expression.Right);

        if (isGroupExpression)
        {
            _expressionBuilder.Append(")");
        }
    }

    protected override void VisitConstant(ConstantExpression expression)
    {
        var filter = expression.Value.GetStringExpression(_context);
        if (string.IsNullOrEmpty(filter))
        {
            // Without this fallback an empty constant would leave the operator with no operand,
            // giving text such as "a And ".
            filter = "league eq false";
        }
        _expressionBuilder.Append(filter);
    }
}
