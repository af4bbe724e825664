/*
 * Turns a BatterStrideFilter's selected options into a string database expression on the "stride"
 * field. When batters are selected, each batter is paired with that stride match, and the pairs
 * are joined with Or.
 */
using System;
using System.Linq;
using Pelberia.Baseball.Model.DataFilters.Expressions;
using Pelberia.Baseball.Model.DataFilters.Persistance;
using Pelberia.Baseball.Model.Games;
using Pelberia.Common;

namespace Pelberia.Baseball.Model.DataFilters;

/// <summary>
/// Converts custom batter stride filters into Pelberia database expressions.
/// </summary>
public sealed class BatterStrideExpressionConverter : IDataFilterExpressionConverter<BatterStrideFilter, DataFilterStringExpression>
{
    /// <inheritdoc />
    public DataFilterStringExpression GetExpression(BatterStrideFilter filter, FilterExpressionContext context = FilterExpressionContext.Default)
    {
        // An empty filter yields an empty expression, which is converted implicitly to
        // DataFilterStringExpression. Only a non-empty filter reaches GetMatchExpression.
        return filter.IsEmpty ? string.Empty : GetMatchExpression(filter);
    }

    /// <summary>
    /// Gets a match expression for the specified batter stride filter.
    /// </summary>
    /// <param name="filter">The batter stride filter.</param>
    /// <returns>An expression of the stride filter values.</returns>
    private static string GetMatchExpression(BatterStrideFilter filter)
    {
        // Each selected batter id becomes its own "batter eq <id>" clause. The sequence is left
        // null when no batter is selected.
        var anyBatterSelected = !filter.SelectedBatterIds.IsEmpty();
        var batterLinqExpressions = anyBatterSelected ?
            filter.SelectedBatterIds.Select(sf => $"batter eq {sf.ToId()}") :
            null;

        // Only facets whose IsSelected is true contribute, each mapped to 1 or 0 through
        // ToDbValue. Selecting just Stride therefore builds the expression from the single value
        // 1.
        var batterStrideExpr = DataFilterStringExpression.Build(
            "stride",
            filter.AllFacets.Cast<ISelectableModel<BatterStrideFilterOption>>().Where(facet => facet.IsSelected).Select(facet => ToDbValue(facet.Model)).ToArray());

        // With batters A and B selected, the result is (A and stride) or (B and stride). The
        // null-forgiving operator is only reached when anyBatterSelected is true, which is when
        // batterLinqExpressions was built.
        return !anyBatterSelected ?
            batterStrideExpr :
            DataFilterStringExpression.Or(batterLinqExpressions!.Select(fe => DataFilterStringExpression.And(fe, batterStrideExpr)));
    }

    /// <summary>
    /// Maps Stride to 1 and NoStride to 0. Any other value throws ArgumentOutOfRangeException.
    /// </summary>
    internal static int ToDbValue(BatterStrideFilterOption facetModel)
    {
        return facetModel switch
        {
            BatterStrideFilterOption.Stride => 1,
            BatterStrideFilterOption.NoStride => 0,
            _ => throw new ArgumentOutOfRangeException(nameof(facetModel), facetModel, null)
        };
    }
}
