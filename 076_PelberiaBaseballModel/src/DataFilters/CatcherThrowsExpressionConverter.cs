/*
 * Builds the string query expression for a catcher-throws filter. An empty filter yields an empty
 * expression. Otherwise the selected options form a "catcherthrow" clause. If catchers are
 * selected, the result ORs together one (catcher eq <id> and throw clause) pair per selected
 * catcher.
 */
using Pelberia.Baseball.Model.DataFilters.Expressions;
using Pelberia.Baseball.Model.MultiGame;
using Pelberia.Baseball.Model.Persistance;
using Pelberia.Common;
using Pelberia.Filtering;

namespace Pelberia.Baseball.Model.DataFilters;

public sealed class CatcherThrowsExpressionConverter : IDataFilterExpressionConverter<CatcherThrowsFilter, DataFilterStringExpression>
{
    public DataFilterStringExpression GetExpression(CatcherThrowsFilter filter, FilterExpressionContext context = FilterExpressionContext.Default)
    {
        // The cast covers both branches, so the caller always receives a typed expression.
        return (DataFilterStringExpression)(filter.IsEmpty ? string.Empty : GetMatchExpression(filter));
    }

    private static string GetMatchExpression(CatcherThrowsFilter filter)
    {
        var hasCatchers = !filter.SelectedCatcherIds.IsEmpty();

        IEnumerable<string>? filteredExpressionPieces = null;

        if (hasCatchers)
        {
            filteredExpressionPieces = filter.SelectedCatcherIds.Select(sf => $"catcher eq {sf.ToId()}");
        }

        // Build joins one piece per selected facet under the "catcherthrow" name. This clause
        // alone is returned when no catcher is selected.
        var CatcherThrowsExpr = DataFilterStringExpression.Build("catcherthrow",
            filter.AllFacets.Cast<ISelectableModel<CatcherThrowsFilterOption>>().Where(facet => facet.IsSelected)
                .Select(facet => GetCatcherThrowsExpression(facet.Model)).ToArray());
        if (!hasCatchers) return CatcherThrowsExpr;

        // Two selected catchers, 3 and 8, give (catcher eq 3 and throw clause) or (catcher eq 8
        // and throw clause). The pieces are non-null here because hasCatchers was true.
        return DataFilterStringExpression.Or(filteredExpressionPieces!
            .Select(fe => DataFilterStringExpression.And( fe, CatcherThrowsExpr)));
    }

    private static string GetCatcherThrowsExpression(CatcherThrowsFilterOption value)
    {
        // AllThrows is the only option with a clause; others add an empty piece.
        if (value == CatcherThrowsFilterOption.AllThrows)
        {
            return "true";
        }

        return string.Empty;
    }

}
