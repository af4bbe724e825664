/*
 * Builds the count expression by ORing four parts: selected lead options, ball values, strike
 * values and exact ball-strike counts. An event matches if any part matches. Each overload of
 * GetExpression handles one part, and BallsStikes builds one exact count.
 */
using Pelberia.Baseball.Model.Games;
using Pelberia.Common;

namespace Pelberia.Baseball.Model.DataFilters.Expressions;

internal sealed class CountExpressionConverter : IDataFilterExpressionConverter<CountFilter, DataFilterStringExpression>
{
    public DataFilterStringExpression GetExpression(CountFilter filter, FilterExpressionContext context = FilterExpressionContext.Default)
    {
        ModelContract.RequiresArgumentNotNull(filter != null, nameof(filter));

        return DataFilterStringExpression.Or(
            GetExpression(filter.LeadOptions), 
            GetExpression(filter.Balls),
            GetExpression(filter.Strikes), 
            GetExpression(filter.Counts));
    }

    private static string GetExpression(CountFilter.LeadOptionFilter filter)
    {
        return DataFilterStringExpression.Or(filter.AllFacets
            .Cast<ISelectableModel<LeadOption>>()
            .Where(f => f.IsSelected)
            .Select(f => GetExpression(f.Model)), false);
    }
    
    /// <summary>
    /// PitcherAhead is written as "batterbehind". HittersCount means the 2-0, 2-1 or 3-1 counts.
    /// Even also requires nonzero balls and strikes, so 1-1 matches but 0-0 does not. Any other
    /// value throws NotSupportedException.
    /// </summary>
    private static string GetExpression(LeadOption value) => value switch
    {
        LeadOption.HitterAhead => DataFilterStringExpression.Build("batterahead", "true"),
        LeadOption.PitcherAhead => DataFilterStringExpression.Build("batterbehind", "true"),
        LeadOption.HittersCount => DataFilterStringExpression.Or(new[]
        {
            BallsStikes(2, 0),
            BallsStikes(2, 1),
            BallsStikes(3, 1)
        }, true),
        LeadOption.Even => DataFilterStringExpression.And(
            DataFilterStringExpression.Build<string>("battereven", "true"),
            DataFilterStringExpression.Build<int>("balls", CompareOptions.NotEqual, 0),
            DataFilterStringExpression.Build<int>("strikes", CompareOptions.NotEqual, 0)),
        _ => throw new NotSupportedException<LeadOption>(value)
    };
    
    /// <summary>
    /// The selected ball values are passed through in facet order, without sorting.
    /// </summary>
    private static string GetExpression(CountFilter.BallsFilter filter)
    {
        var values = filter.AllFacets
            .Cast<ISelectableModel<int>>()
            .Where(f => f.IsSelected)
            .Select(f => f.Model)
            .ToArray();
        return DataFilterStringExpression.Build("balls", values);
    }
    
    /// <summary>
    /// Values are sorted so the resulting strikes list has a stable order.
    /// </summary>
    private static string GetExpression(CountFilter.StrikesFilter filter)
    {
        var selectedValues = filter.AllFacets
            .Cast<ISelectableModel<int>>()
            .Where(f => f.IsSelected)
            .Select(f => f.Model)
            .OrderBy(x => x)
            .ToList();
        string strikesNot3 = string.Empty;
        // Selecting 3 strikes is rewritten as balls not 3 and strikes equal to 2, and 3 is then
        // dropped from the plain list. Example: {1, 3} gives (balls≠3 AND strikes=2) OR strikes in
        // [1].
        if (selectedValues.Contains(3))
        {
            strikesNot3 = DataFilterStringExpression.And(
                DataFilterStringExpression.Build("balls", 3, CompareOptions.NotEqual),
                DataFilterStringExpression.Build("strikes", 2, CompareOptions.Equal));
            selectedValues.Remove(3);
        }

        string[] expressions = 
        [
            selectedValues.Any() ? DataFilterStringExpression.InBracketsSafe(strikesNot3) : strikesNot3,
            DataFilterStringExpression.Build("strikes", selectedValues.ToArray())
        ];
        return DataFilterStringExpression.Or(expressions);
    }
    
    /// <summary>
    /// Builds the exact count balls = b AND strikes = s, used by the HittersCount option.
    /// </summary>
    private static string BallsStikes(int balls, int strikes) =>
        DataFilterStringExpression.And(
            DataFilterStringExpression.Build("balls", balls, CompareOptions.Equal),
            DataFilterStringExpression.Build("strikes", strikes, CompareOptions.Equal));

    /// <summary>
    /// Each selected count becomes balls = b AND strikes = s, and these are ORed, so for example
    /// 3-2 or 0-2 matches either exact count.
    /// </summary>
    private static string GetExpression(CountFilter.AtBatCountFilter filter)
    {
        return DataFilterStringExpression.Or(filter.AllFacets
            .Cast<ISelectableModel<IReadOnlyAtBatCount>>()
            .Where(f => f.IsSelected)
            .Select(f => 
                DataFilterStringExpression.And(
                    DataFilterStringExpression.Build("balls", f.Model.Balls, CompareOptions.Equal),
                    DataFilterStringExpression.Build("strikes", f.Model.Strikes, CompareOptions.Equal))), true);
    }
}
