/*
 * An n-ary report-filter node holding an ordered list of subexpressions, all joined by the same
 * logical operator.
 */
using System.Collections.Generic;
using System.Linq;

namespace TelvaRia.Model.DataFilters.Expressions;

public class CollectionExpression : ReportExpression
{
    public LogicalOperator Op { get; }

    public IReadOnlyCollection<ReportExpression> Expressions { get; }

    public CollectionExpression(ReportExpression[] expressions, LogicalOperator op)
    {
        Expressions = expressions;

        Op = op;
    }

    public override ReportExpression Clone()
    {
        // Clone builds a new array of cloned child nodes, so the copy has its own tree; IsGroup is
        // carried over.
        return new CollectionExpression(Expressions.Select(x => x.Clone()).ToArray(), Op) { IsGroup = IsGroup };
    }
}
