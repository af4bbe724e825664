/*
 * Turns a start-location filter into an or of onb1 to onb3 clauses, one for each selected base
 * facet. Each clause ends with a player clause built from the selected baserunner ids. An empty
 * filter gives an empty expression.
 */
using static System.ModelContract;
using Pelberia.Common;

namespace Pelberia.Baseball.Model.DataFilters.Expressions;

internal sealed class StartBaserunnerLocationExpressionConverter : IDataFilterExpressionConverter<StartBaserunnerLocationFilter, DataFilterStringExpression>
{
    public DataFilterStringExpression GetExpression(StartBaserunnerLocationFilter filter, FilterExpressionContext context = default)
    {
        RequiresArgumentNotNull(filter is not null, nameof(filter));

        return filter.IsEmpty ? string.Empty : GetMatchExpression(filter);
    }

    private static string GetMatchExpression(StartBaserunnerLocationFilter filter)
    {
        var count = filter.SelectedBaserunnerIds.Count();
        var baserunnersExpr = count switch
        {
            0 => "ne 0",
            1 => $"eq {filter.SelectedBaserunnerIds.First().ToId()}",
            _ => $"in [{string.Join(", ", filter.SelectedBaserunnerIds.Select(id => id.ToId()))}]"
        };

        // Bases 1 and 3 with no ids give "(onb1 ne 0 or onb3 ne 0)". A single selected base gives
        // its clause without parentheses.
        return DataFilterStringExpression.Or(filter.AllFacets
            .Cast<ISelectableModel<int>>()
            .Where(facet => facet.IsSelected)
            .Select(facet => GetBaseExpression(facet.Model, baserunnersExpr))
            .ToArray());
    }

    /// <summary>
    /// A facet value outside 1 to 3 throws ArgumentOutOfRangeException.
    /// </summary>
    private static string GetBaseExpression(int model, string baserunnersExpr) => model switch 
    {
        1 => $"onb1 {baserunnersExpr}",
        2 => $"onb2 {baserunnersExpr}",
        3 => $"onb3 {baserunnersExpr}",
        _ => throw new ArgumentOutOfRangeException(nameof(model), model, null)
    };
}
