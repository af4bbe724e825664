/*
 * Turns a TeamFilter into a string filter expression. An empty filter gives the empty expression.
 * Otherwise the league, season, optional conference, competition, optional division and team
 * conditions are joined with And. The team condition depends on how many teams the filter carries,
 * on Context.WithAdditionalStats and on the Defensive flag.
 */
using TelvaRia.Model.DataFilters.Expressions;
using TelvaRia.Model.DataFilters.Expressions.Converters;
using TelvaRia.Model.Extensions;
using TelvaRia.Model.Utils;
using System.Linq;

namespace TelvaRia.Model.DataFilters.Team
{
    public class TeamFilterExpressionConverter : DataFilterExpressionConverter<TeamFilter, DataFilterStringExpression>
    {
        public override DataFilterStringExpression GetExpression(TeamFilter filter)
        {
            ModelContract.RequiresArgumentNotNull(filter != null, nameof(filter));

            // Past this check, league, season and at least one team are set.
            if (filter.IsEmpty)
            {
                return DataFilterStringExpression.Empty;
            }

            var values = filter.Facet;

            return DataFilterStringExpression.And(
                DataFilterStringExpression.Build("league", values.LeagueId.ToId()),
                DataFilterStringExpression.Build("season", values.SeasonId.ToId()),
                GetConferenceCondition(filter),
                DataFilterExtensions.GetCompetitionCondition(filter.LeagueId, filter.CompetitionId),
                GetDivisionCondition(filter),
                GetTeamExpression(filter));
        }

        /// <summary>
        /// Gives an empty string when there are no teams, whereas the conference and division
        /// helpers return null when their id is empty.
        /// </summary>
        private string GetTeamExpression(TeamFilter filter)
        {
            if (!filter.TeamsIds.Any())
            {
                return string.Empty;
            }

            if (filter.TeamsIds.Count == 1)
            {
                string teamId = filter.TeamsIds.First().ToId();
                var isDefensive = filter.Defensive;

                // In this mode Defensive is ignored, and a shot matches when the team is either
                // the home or the away side.
                if (Context.WithAdditionalStats)
                {
                    return $"(hometeam eq {teamId} or awayteam eq {teamId})";
                }

                return isDefensive
                    ? $"defensiveteam eq {teamId}"
                    : $"offensiveteam eq {teamId}";
            }

            // Several teams are passed to Build as an array of Iid values instead of ToId strings.
            var teamsIds = filter.TeamsIds
                .Select(t => t.Iid).ToArray();

            if (Context.WithAdditionalStats)
            {
                return DataFilterStringExpression.Or(new[]
                {
                    DataFilterStringExpression.Build("hometeam", teamsIds),
                    DataFilterStringExpression.Build("awayteam", teamsIds)
                }, true);
            }

            // Without additional stats, the flag picks the side the teams must have played, the
            // defensive or the offensive one.
            return filter.Defensive
                ? DataFilterStringExpression.Build("defensiveteam", teamsIds)
                : DataFilterStringExpression.Build("offensiveteam", teamsIds);
        }

        private string? GetConferenceCondition(TeamFilter filter)
        {
            if (!filter.ConferenceId.IsEmpty)
            {
                return DataFilterStringExpression.Build("conference", filter.ConferenceId.ToId());
            }

            return null;
        }

        private string? GetDivisionCondition(TeamFilter filter)
        {
            if (!filter.DivisionId.IsEmpty)
            {
                return DataFilterStringExpression.Build("division", filter.DivisionId.ToId());
            }

            return null;
        }
    }
}
