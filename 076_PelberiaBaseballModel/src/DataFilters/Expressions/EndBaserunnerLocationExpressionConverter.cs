/*
 * Turns an end-location filter into two halves joined by or: one for runners who finish safe and
 * one for runners put out. GetMatchExpression builds the player clause from the selected
 * baserunner ids once and hands it, with the id count, to GetSafeExpr and GetOutExpr. Each half
 * returns an empty string when none of its facets are selected, so an empty half drops out of the
 * or.
 */
using static System.ModelContract;
using Pelberia.Common;

namespace Pelberia.Baseball.Model.DataFilters.Expressions;

internal sealed class EndBaserunnerLocationExpressionConverter : IDataFilterExpressionConverter<EndBaserunnerLocationFilter, DataFilterStringExpression>
{
    public DataFilterStringExpression GetExpression(EndBaserunnerLocationFilter filter, FilterExpressionContext context = default)
    {
        RequiresArgumentNotNull(filter is not null, nameof(filter));

        return filter.IsEmpty ? string.Empty : GetMatchExpression(filter);
    }

    private static string GetMatchExpression(EndBaserunnerLocationFilter filter)
    {
        var count = filter.SelectedBaserunnerIds.Count();
        // Zero ids give "ne 0", one id gives "eq x" and several give "in [x, y]". This clause
        // follows each endonbN, but follows "player" only when the count is above zero.
        var baserunnersExpr = count switch
        {
            0 => "ne 0",
            1 => $"eq {filter.SelectedBaserunnerIds.First().ToId()}",
            _ => $"in [{string.Join(", ", filter.SelectedBaserunnerIds.Select(id => id.ToId()))}]"
        };

        var safe = GetSafeExpr(filter, count, baserunnersExpr);
        var @out = GetOutExpr(filter, count, baserunnersExpr);

        // forceInBrackets wraps each non-empty half in parentheses unless it already starts with
        // '('. If one half is empty, the result is the other half alone.
        return DataFilterStringExpression.Or(new[] { safe, @out }, true);
    }

    private static string GetSafeExpr(EndBaserunnerLocationFilter filter, int baseRunnersCount, string baserunnersExpr)
    {
        var safeBases = filter.SafeFilter.AllFacets
            .Cast<ISelectableModel<EndBaserunnerLocationFilterOption>>()
            .Where(facet => facet.IsSelected)
            .SelectMany(facet => facet.Model.GetFilterValues(true))
            .ToArray();

        if (safeBases.IsEmpty()) 
            return string.Empty;
        
        // Only values 1 to 3 reach GetBaseExpression, so its throw cannot be reached from here.
        var baseSafeExpr = DataFilterStringExpression.Or(safeBases.Where(baseIndex => baseIndex > 0 && baseIndex < 4)
            .Select(baseIndex => GetBaseExpression(baseIndex, baserunnersExpr))
            .ToArray());

        // Value 4 adds a movement match on "runkind eq 1". If 4 is the only value, baseSafeExpr is
        // empty and the Or returns the match alone.
        if (!safeBases.Contains(4)) return baseSafeExpr;
        
        var runKindExpr = DataFilterStringExpression.Build("runkind", CompareOptions.Equal, 1);

        var extraBaseRunnersExpr = DataFilterStringExpression.Match("allmovements", 
            new[] { baseRunnersCount > 0 
                ? DataFilterStringExpression.And(new [] { runKindExpr, $"player {baserunnersExpr}" })
                : runKindExpr });

        return DataFilterStringExpression.Or(new [] { baseSafeExpr, extraBaseRunnersExpr });
    }

    private static string GetBaseExpression(int baseIndex, string baserunnersExpr) => baseIndex switch
    {
        1 => $"endonb1 {baserunnersExpr}",
        2 => $"endonb2 {baserunnersExpr}",
        3 => $"endonb3 {baserunnersExpr}",
        _ => throw new ArgumentOutOfRangeException(nameof(baseIndex), $"Invalid base index: {baseIndex}. Expected values are 1, 2, or 3.")
    };

    private static string GetOutExpr(EndBaserunnerLocationFilter filter, int baseRunnersCount, string baserunnersExpr)
    {
        var outBases = filter.OutFilter.AllFacets
            .Cast<ISelectableModel<EndBaserunnerLocationFilterOption>>()
            .Where(facet => facet.IsSelected)
            .SelectMany(facet => facet.Model.GetFilterValues(true))
            .ToArray();

        if (outBases.IsEmpty()) return string.Empty;

        var bbExpr = DataFilterStringExpression.Build("runkind", CompareOptions.Equal, 3, 4, 7);

        var expressions = new List<string>();
        foreach (var @base in outBases)
        {
            var outOnBaseExpr = DataFilterStringExpression.Build("end", CompareOptions.Equal, @base);
            // Each out value, with no range check, gives one and-clause. For example, values {2,3}
            // with no ids give "runkind in [3,4,7] and end eq 2" and the same clause with "end eq
            // 3", joined by or inside parentheses within one match.
            expressions.Add(baseRunnersCount > 0 
                ? DataFilterStringExpression.And(new [] { bbExpr, outOnBaseExpr, $"player {baserunnersExpr}" }) 
                : DataFilterStringExpression.And(new[] { bbExpr, outOnBaseExpr }));
        }

        return DataFilterStringExpression.Match("allmovements", new [] { DataFilterStringExpression.Or(expressions) });
    }
}
