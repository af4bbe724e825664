/*
 * Turns trees of expression view models into ReportExpression trees. Empty entries are dropped at
 * every level. When nothing is left the result is null, and a single survivor is converted on its
 * own. Simple view models become a ConstantExpression of their filter, and composite ones recurse
 * through GenerateFromGroup. A top-level list becomes either one CollectionExpression sharing a
 * single operator, or a chain of BinaryExpressions that uses each entry's own operator.
 */
using System.Collections.Generic;
using System.Linq;
using TelvaRia.Core.ViewModels.Tags.ExpressionBuilder;
using TelvaRia.Model.DataFilters;
using TelvaRia.Model.DataFilters.Expressions;

namespace TelvaRia.Core.Services.Reporting;

public class ReportExpressionConverter : IReportExpressionConverter
{
    public ReportExpression ConvertToReportExpression(IReadOnlyCollection<ExpressionViewModelBase> expressionsViewModels, LogicalOperator op)
    {
        var surviving = FilterEmptyGroups(expressionsViewModels);

        if (surviving.Count == 0)
        {
            return null;
        }

        if (surviving.Count == 1)
        {
            return CreateReportExpression(surviving[0]);
        }

        var children = surviving.Select(e => CreateReportExpression(e)).ToArray();

        return new CollectionExpression(children, op);
    }

    /// <summary>
    /// Folds left: roots A, B, C give Binary(C.Operator, Binary(B.Operator, A, B), C). The first
    /// entry's operator is never read.
    /// </summary>
    public ReportExpression ConvertToReportExpression(IReadOnlyCollection<ExpressionViewModelBase> roots)
    {
        var surviving = FilterEmptyGroups(roots);

        if (surviving.Count == 0)
        {
            return null;
        }

        if (surviving.Count == 1)
        {
            return CreateReportExpression(surviving[0]);
        }

        var left = CreateReportExpression(surviving[0]);
        var right = CreateReportExpression(surviving[1]);

        var binary = new BinaryExpression(surviving[1].Operator, left, right);

        for (var i = 2; i < surviving.Count; i++)
        {
            var current = surviving[i];

            binary = new BinaryExpression(current.Operator, binary, CreateReportExpression(current));
        }

        return binary;
    }

    private List<ExpressionViewModelBase> FilterEmptyGroups(IEnumerable<ExpressionViewModelBase> source)
    {
        return source.Where(expr => expr.IsEmpty == false).ToList();
    }

    /// <summary>
    /// Only the root node is marked IsGroup, and its operator comes from the second entry. Later
    /// entries nest on the root's right side. For A, B, C, D the result is Binary(B.Op, A,
    /// Binary(D.Op, Binary(C.Op, B, C), D)), because binary always stays the root.
    /// </summary>
    private ReportExpression GenerateFromGroup(CompositeExpressionViewModel group)
    {
        var surviving = FilterEmptyGroups(group.Children);

        if (surviving.Count == 0)
        {
            return null;
        }

        if (surviving.Count == 1)
        {
            return CreateReportExpression(surviving[0]);
        }

        var left = CreateReportExpression(surviving[0]);
        var right = CreateReportExpression(surviving[1]);

        var root = new BinaryExpression(surviving[1].Operator, left, right) { IsGroup = true };
        var binary = root;

        for (var i = 2; i < surviving.Count; i++)
        {
            var current = surviving[i];

            var right1 = CreateReportExpression(current);

            var op = current.Operator;

            binary.Right = new BinaryExpression(op, binary.Right, right1);
        }

        return root;
    }

    private ReportExpression CreateReportExpression(ExpressionViewModelBase source)
    {
        if (source is SimpleExpressionViewModel simple)
        {
            return new ConstantExpression(simple.Filter);
        }

        // Any view model that is neither simple nor a non-empty composite converts to null.
        if (source is not CompositeExpressionViewModel group || group.IsEmpty)
        {
            return null;
        }

        return GenerateFromGroup(group);
    }
}
