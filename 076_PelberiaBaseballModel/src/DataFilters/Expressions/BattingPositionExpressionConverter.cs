/*
 * Converts the selected batting-position options into one Or expression. Options in
 * FieldPositionAttributeMappings become boolean attribute tests. All other options become
 * "batterposition" tests whose values come from BattingPositionFilter.Mapping and ToDbValue.
 */
using Pelberia.Baseball.Model.MultiGame;
using Pelberia.Common;
using Pelberia.Baseball.Model.Games;

namespace Pelberia.Baseball.Model.DataFilters.Expressions;

internal sealed class BattingPositionExpressionConverter : IDataFilterExpressionConverter<BattingPositionFilter, DataFilterStringExpression>
{
    /// <summary>
    /// Options listed here bypass the position lookup and instead test their attribute for equality
    /// with "true". Adding an entry moves that option from the position branch to the attribute
    /// branch.
    /// </summary>
    private static readonly Dictionary<BattingPositionFilterOption, string> FieldPositionAttributeMappings = new()
    {
        {
            BattingPositionFilterOption.AsPinchHitter, "batterpinchhitter"
        }
    };

    public DataFilterStringExpression GetExpression(BattingPositionFilter filter, FilterExpressionContext context = FilterExpressionContext.Default)
    {
        ModelContract.RequiresArgumentNotNull(filter != null, "filter");

        var allFacets = filter.AllFacets.Cast<ISelectableModel<BattingPositionFilterOption>>().Where(f => f.IsSelected).ToArray();

        // This covers only the options absent from the mapping. Each one yields its own
        // batterposition test, and these tests are joined with Or.
        string expression = DataFilterStringExpression.Or(allFacets.Where(facet => facet.IsSelected && !FieldPositionAttributeMappings.ContainsKey(facet.Model)).Select(facet => GetFielderPositionExpression(facet.Model)), false);

        var expressions = new List<string> { expression };

        // Each mapped option that was selected adds one test. So selecting AsPinchHitter together
        // with another position yields Or(position expression, batterpinchhitter equal to "true").
        foreach (var kvp in FieldPositionAttributeMappings)
        {
            if (allFacets.Any(v => v.Model == kvp.Key))
            {
                expressions.Add(DataFilterStringExpression.Build(kvp.Value, "true", CompareOptions.Equal));
            }
        }

        return DataFilterStringExpression.Or(expressions, false);
    }

    /// <summary>
    /// Mapping is indexed directly, so an unmapped option makes the dictionary lookup throw.
    /// </summary>
    private string GetFielderPositionExpression(BattingPositionFilterOption value)
    {
        var dbValues = BattingPositionFilter.Mapping[value].Select(v => v.ToDbValue()).ToArray();
        return DataFilterStringExpression.Build("batterposition", dbValues);
    }
}
