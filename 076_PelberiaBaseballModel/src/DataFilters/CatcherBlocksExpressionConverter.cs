/*
 * Turns a catcher-blocks filter into a string query expression. An empty filter gives an empty
 * expression. Otherwise the selected options become a "catcherblock" clause. When catchers are
 * selected on the filter, each catcher id gets its own "catcher eq <id>" clause, each of those is
 * ANDed with the block clause, and the results are ORed together.
 */
using Pelberia.Baseball.Model.DataFilters.Expressions;
using Pelberia.Baseball.Model.MultiGame;
using Pelberia.Baseball.Model.Persistance;
using Pelberia.Common;
using Pelberia.Filtering;

namespace Pelberia.Baseball.Model.DataFilters;

public sealed class CatcherBlocksExpressionConverter : IDataFilterExpressionConverter<CatcherBlocksFilter, DataFilterStringExpression>
{
    public DataFilterStringExpression GetExpression(CatcherBlocksFilter filter, FilterExpressionContext context = FilterExpressionContext.Default)
    {
        // The cast applies to both branches, so an empty filter still yields a typed expression
        // and not a raw string.
        return (DataFilterStringExpression)(filter.IsEmpty ? string.Empty : GetMatchExpression(filter));
    }

    private static string GetMatchExpression(CatcherBlocksFilter filter)
    {
        var hasCatchers = !filter.SelectedCatcherIds.IsEmpty();

        IEnumerable<string>? filteredExpressionPieces = null;

        if (hasCatchers)
        {
            filteredExpressionPieces = filter.SelectedCatcherIds.Select(sf => $"catcher eq {sf.ToId()}");
        }

        // Each selected facet adds one piece, and Build combines the pieces under the
        // "catcherblock" name. With no catchers selected, this clause alone is the result.
        var catcherBlocksExpr = DataFilterStringExpression.Build("catcherblock",
            filter.AllFacets.Cast<ISelectableModel<CatcherBlocksFilterOption>>().Where(facet => facet.IsSelected)
                .Select(facet => GetCatcherBlocksExpression(facet.Model)).ToArray());
        if (!hasCatchers) return catcherBlocksExpr;

        // With catchers 4 and 9 selected, the shape is (catcher eq 4 and block clause) or (catcher
        // eq 9 and block clause). The null-forgiving operator holds because this line runs only
        // when hasCatchers assigned the pieces.
        return DataFilterStringExpression.Or(filteredExpressionPieces!
            .Select(fe => DataFilterStringExpression.And( fe, catcherBlocksExpr)));
    }

    private static string GetCatcherBlocksExpression(CatcherBlocksFilterOption value)
    {
        // Only AllBlocks produces a clause; any other option adds an empty piece.
        if (value == CatcherBlocksFilterOption.AllBlocks)
        {
            return "true";
        }

        return string.Empty;
    }


}
