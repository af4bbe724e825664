/*
 * Limits results to the first N at-bats of the chosen games. Without a per-game at-bat table, it
 * falls back to the filter's FilteredIds. Otherwise it takes the selected games, or the visible
 * ones when the games filter is empty, or all game facets when even those are empty. It then
 * gathers their at-bat ids and writes the first N as an atbat list of oids.
 */
using Pelberia.Baseball.Model.MultiGame;
using Pelberia.Baseball.Resources;
using Pelberia.Common;
using Pelberia.Filtering;
using static Pelberia.Baseball.Model.DataFilters.Expressions.ExpressionKeywords;
using Pelberia.Baseball.Model.Games;

namespace Pelberia.Baseball.Model.DataFilters.Expressions
{
    internal sealed class PreviousAtBatsExpressionConverter : IDataFilterExpressionConverter<PreviousAtBatsFilter, DataFilterStringExpression>
    {
        public DataFilterStringExpression GetExpression(PreviousAtBatsFilter filter, FilterExpressionContext context = FilterExpressionContext.Default)
        {
            ModelContract.RequiresArgumentNotNull(filter != null, nameof(filter));

            // An unselected custom facet yields an empty expression whatever the other settings
            // are.
            if (!filter.CustomFacet.IsSelected)
            {
                return string.Empty;
            }

            if (filter.AtBatsPerGame == null)
            {
                if (filter.FilteredIds == null)
                {
                    return string.Empty;
                }

                return ExpressionKeywords.AtBat.Build(filter.FilteredIds.Select(DataFilterStringExpression.Oid).ToArray());
            }

            var amount = filter.CustomFacet.SelectedValue;

            // A selected amount of zero gives an empty expression, not an empty atbat list.
            if (amount == 0)
            {
                return string.Empty;
            }

            //Get selected games
            var games = filter.DataFilter.GamesFilter;
            // An empty games filter has no selected facets, so the visible facets stand in;
            // otherwise only the selected facets count.
            var gameFacets = (filter.DataFilter.GamesFilter.IsEmpty
                            ? filter.DataFilter.GamesFilter.VisibleFacets
                            : filter.DataFilter.GamesFilter.AllFacets
                            .Where(f => f.IsSelected));
            
            // If the visible list is empty too, every game facet is used.
            if (games.IsEmpty && gameFacets.Any() == false)
            {
                gameFacets = games.AllFacets;
            }

            var gameIds = gameFacets.Cast<ISelectableModel<IMultiGameGame>>().Select(f => f.Model.Id.Id);

            //Get atbats of selected games
            var atBatIds = filter.AtBatsPerGame
                .Where(gameId => gameIds.Contains(gameId.Key))
                .SelectMany(kvp => kvp.Value)
                .Take(amount); //Limit results

            return ExpressionKeywords.AtBat.Build(atBatIds.Select(DataFilterStringExpression.Oid).ToArray());
        }
    }
}
