/*
 * Binary report-filter node joining left and right subexpressions with one logical operator.
 */
namespace TelvaRia.Model.DataFilters.Expressions;

public class BinaryExpression : ReportExpression
{
    public LogicalOperator Op { get; set; }

    public ReportExpression Left { get; set; }

    public ReportExpression Right { get; set; }

    public BinaryExpression(LogicalOperator op, ReportExpression left, ReportExpression right)
    {
        Op = op;
        Left = left;
        Right = right;
    }

    public override ReportExpression Clone()
    {
        // Clone copies both subtrees recursively and keeps IsGroup, so the copy brackets the same
        // way.
        return new BinaryExpression(Op, Left.Clone(), Right.Clone()) { IsGroup = IsGroup };
    }
}
