using System.Linq;
using System.Collections.Generic;
using Pelberia.Baseball.Model.Games;
using Pelberia.Common;
using Pelberia.Filtering;
using Pelberia.Baseball.Model.DataFilters.Persistance;
using Pelberia.Baseball.Model.DataFilters.Expressions;


namespace Pelberia.Baseball.Model.DataFilters;


/// <summary>
/// Converts a <see cref="BatterSwingTypeFilter"/> into a filter expression suitable for use
/// with the Baseball API (odata-like querystring expression).
/// </summary>
public sealed class BatterSwingTypeExpressionConverter : IDataFilterExpressionConverter<BatterSwingTypeFilter, DataFilterStringExpression>
{
    /// <summary>
    /// Gets the API filter expression for the specified <see cref="BatterSwingTypeFilter"/>.
    /// </summary>
    /// <param name="filter"><see cref="BatterSwingTypeFilter"/> to convert.</param>
    /// <returns>Expression string for the specified filter.</returns>
    public DataFilterStringExpression GetExpression(BatterSwingTypeFilter filter, FilterExpressionContext context = FilterExpressionContext.Default)
    {
        // An empty filter yields an empty expression rather than a clause.
        return filter.IsEmpty?string.Empty:GetMatchExpression(filter);
    }

    private static string GetMatchExpression(BatterSwingTypeFilter filter)
    {
        // With no batter chosen the swing type clause stands alone.
        bool isBatterSelected = !filter.SelectedBatterIds.IsEmpty();
        IEnumerable<string> batterExpressions = null;
        if (isBatterSelected)
        {
            // One equality clause per selected batter, for example "batter eq 12".
            batterExpressions = filter.SelectedBatterIds.Select(sf => $"batter eq {sf.ToId()}");
        }

        // Build the expression to filter results by selected values/objects.
        string batterSwingTypeExpr = DataFilterStringExpression.Build("swingtype",
            filter.AllFacets.Cast<ISelectableModel<SwingType>>()
                .Where(facet => facet.IsSelected)
                .Select(facet => facet.Model)
                .Cast<int>().ToArray());

        // Each batter clause is ANDed with the swing type clause and the results ORed together, so
        // two batters give (b1 and types) or (b2 and types).
        if (!isBatterSelected)
            return batterSwingTypeExpr;

        return DataFilterStringExpression.Or(batterExpressions.Select(fe => DataFilterStringExpression.And(fe, batterSwingTypeExpr)), false);
    }
}
