/*
 * Builds a string expression from a players filter. An empty filter gives the empty expression;
 * otherwise it lists the Iids of the players that are both selected and visible, on a column named
 * by the grouping and the filter's Defensive flag.
 */
using System.Linq;
using TelvaRia.Model.DataFilters.Expressions;
using TelvaRia.Model.DataFilters.Expressions.Converters;
using TelvaRia.Model.Games;
using TelvaRia.Model.Extensions;
using TelvaRia.Model.Reporting;
using Pelberia.Common;

namespace TelvaRia.Model.DataFilters.Players
{
    using SE = DataFilterStringExpression;

    public sealed class PlayersFilterExpressionConverter : DataFilterExpressionConverter<PlayersFilter, SE>
    {
        public override SE GetExpression( PlayersFilter filter )
        {
            ModelContract.RequiresArgumentNotNull( filter != null, "filter" );
            if ( filter.IsEmpty )
            {
                return SE.Empty;
            }

            var players = filter.GetSelectedAndVisibleValues();

            // Only RootPlayer is kept; every other grouping falls back to Player, so a root-player
            // context keeps its column and all others use the player column.
            var grouping = Context.Grouping == ExpressionGrouping.RootPlayer
                ? ExpressionGrouping.RootPlayer
                : ExpressionGrouping.Player;

            return (SE) SE.Build( grouping.ToColumnName( filter.Defensive, false),
                players.Select( player => player.Id.Iid ).ToArray() );
        }
    }
}
