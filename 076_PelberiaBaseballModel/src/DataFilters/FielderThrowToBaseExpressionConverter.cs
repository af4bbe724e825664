/*
 * Turns a FielderThrowToBaseFilter into a string expression. An empty filter gives an empty
 * string. Otherwise it builds a "touches" match over a "fielderthrowtobase" term that lists the
 * selected base locations as integers. When fielders are selected, that term is ANDed with each
 * "fielder eq" term and the pairs are ORed together.
 */
using System.Linq;
using Pelberia.Baseball.Model.DataFilters.Expressions;
using Pelberia.Baseball.Model.Games;
using Pelberia.Common;

namespace Pelberia.Baseball.Model.DataFilters;

public sealed class
    FielderThrowToBaseExpressionConverter : IDataFilterExpressionConverter<FielderThrowToBaseFilter,
    DataFilterStringExpression>
{
    public DataFilterStringExpression GetExpression(FielderThrowToBaseFilter filter,
        FilterExpressionContext context = FilterExpressionContext.Default)
        => filter.IsEmpty
            ? string.Empty
            : GetMatchExpression(filter);

    private static string GetMatchExpression(FielderThrowToBaseFilter filter)
    {
        var noFielders = filter.SelectedFielderIds.IsEmpty();

        var fielderExpressions = noFielders
            ? null
            : filter.SelectedFielderIds.Select(sf => $"fielder eq {sf.ToId()}");

        // Reads selection from AllFacets and keeps only the selected ones, then casts each
        // RunnerLocation to int for the expression.
        string throwToBaseExpr = DataFilterStringExpression.Build("fielderthrowtobase",
            filter.AllFacets.Cast<ISelectableModel<RunnerLocation>>()
                .Where(facet => facet.IsSelected)
                .Select(facet => facet.Model)
                .Cast<int>()
                .ToArray());

        return noFielders
            ? DataFilterStringExpression.Match("touches", new[] {throwToBaseExpr})
            : DataFilterStringExpression.Match("touches", new[]
            {
                DataFilterStringExpression.Or(fielderExpressions.Select(fe =>
                        DataFilterStringExpression.And(new[] {fe, throwToBaseExpr})),
                    false)
            });
    }
}
