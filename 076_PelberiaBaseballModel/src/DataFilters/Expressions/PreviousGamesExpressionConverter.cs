/*
 * Limits results to the first N games of the games filter. It uses the selected game facets, or
 * the visible ones when the filter is empty, or all facets when even those are empty. The first N
 * of them are written as a game list of oids. With no game facets at all, it falls back to the
 * filter's FilteredIds.
 */
using Pelberia.Baseball.Model.MultiGame;
using Pelberia.Common;
using Pelberia.Filtering;
using static Pelberia.Baseball.Model.DataFilters.Expressions.ExpressionKeywords;
using Pelberia.Baseball.Model.Games;

namespace Pelberia.Baseball.Model.DataFilters.Expressions
{
    internal sealed class PreviousGamesExpressionConverter : IDataFilterExpressionConverter<PreviousGamesFilter, DataFilterStringExpression>
    {
        public DataFilterStringExpression GetExpression(PreviousGamesFilter filter, FilterExpressionContext context = FilterExpressionContext.Default)
        {
            ModelContract.RequiresArgumentNotNull(filter != null, nameof(filter));

            var amount = filter.CustomFacet.SelectedValue;

            // A selected amount of zero gives an empty expression before any game is looked at.
            if (amount == 0)
            {
                return string.Empty;
            }

            //Get selected games
            var games = filter.DataFilter.GamesFilter;
            var gameIds = (filter.DataFilter.GamesFilter.IsEmpty
                            ? filter.DataFilter.GamesFilter.VisibleFacets
                            : filter.DataFilter.GamesFilter.AllFacets
                            .Where(f => f.IsSelected));

            if (games.IsEmpty && gameIds.Any() == false)
            {
                gameIds = games.AllFacets;
            }

            // FilteredIds is consulted only when no game facet is available, and a null
            // FilteredIds gives an empty expression.
            if (gameIds.Any() == false)
            {
                if (filter.FilteredIds == null)
                {
                    return string.Empty;
                }

                return ExpressionKeywords.Game.Build(filter.FilteredIds.Select(DataFilterStringExpression.Oid).ToArray());
            }

            // Take applies in facet order before the cast, so with amount 2 and facets A, B and C
            // only A and B are written.
            var gameId = gameIds.Take(amount) //Limit results
                                .Cast<ISelectableModel<IMultiGameGame>>().Select(f => f.Model.Id.Id);

            return ExpressionKeywords.Game.Build(gameId.Select(DataFilterStringExpression.Oid).ToArray());
        }
    }
}
