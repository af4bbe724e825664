/*
 * Turns a player-seasons selection into a season-and-team expression. Distinct season ids and
 * distinct team ids are each written as eq for a single value, or as in [a,b] for several. The
 * team field is the defensive or the offensive team, depending on the filter's player role. An
 * empty selection, or a role outside the five handled, gives an empty expression.
 */
using System.Text;
using static Pelberia.Baseball.Model.DataFilters.Expressions.ExpressionKeywords;

namespace Pelberia.Baseball.Model.DataFilters.Expressions
{
    internal sealed class PlayerSeasonsFilterExpressionConverter : IDataFilterExpressionConverter<PlayerSeasonsFilter, DataFilterStringExpression>
    {
        public DataFilterStringExpression GetExpression(PlayerSeasonsFilter filter, FilterExpressionContext context = FilterExpressionContext.Default)
        {
            ModelContract.RequiresArgumentNotNull(filter != null, nameof(filter));

            var sb = new StringBuilder();
            var seasons = filter.Selected.ToArray();

            if (seasons.Length == 0)
            {
                return DataFilterStringExpression.Empty;
            }

            sb.Append($"{Season} ");

            // Seasons and teams are deduplicated separately, so pairs are not kept: any selected
            // season matches with any selected team. Example: season ids 5 and 6 with team 9 for a
            // batter give "season in [5,6] and offensiveteam eq 9".
            var uniqueSeasonIds = seasons.Select(ps => ps.Season.ToId()).Distinct().ToArray();

            if (uniqueSeasonIds.Length == 1)
            {
                sb.Append("eq ");
                sb.Append(uniqueSeasonIds[0]);
            }
            else
            {
                sb.AppendFormat("in [{0}]", string.Join(",", uniqueSeasonIds));
            }

            var uniqueTeamIds = seasons.Select(ps => ps.Team.ToId()).Distinct().ToArray();
            sb.Append(" and ");

            switch (filter.PlayerType)
            {
                case PlayerFilterType.Pitcher:
                case PlayerFilterType.Fielder:
                case PlayerFilterType.Catcher:
                    sb.Append(DefensiveTeam);
                    break;
                case PlayerFilterType.Batter:
                case PlayerFilterType.Baserunner:
                    sb.Append(OffensiveTeam);
                    break;
                // The season text already in the builder is discarded for an unhandled role.
                default: 
                    return DataFilterStringExpression.Empty;
            }

            if (uniqueTeamIds.Length == 1)
            {
                sb.Append(" eq ");
                sb.Append(uniqueTeamIds[0]);
            }
            else
            {
                sb.AppendFormat(" in [{0}]", string.Join(",", uniqueTeamIds));
            }

            return new DataFilterStringExpression(sb.ToString());
        }
    }
}
