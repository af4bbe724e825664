/*
 * Builds links to the printable quantified team report page and opens them through the links
 * navigator. Team and player links share the base path and the season, competition, offensive and
 * per-game values. They differ only in whether a team id or a player id is added.
 */
using TelvaRia.Core.ViewModels.Leaderboards;

namespace TelvaRia.Core.Services.Reporting
{
    public class ReportsLinkNavigator : IReportsLinkNavigator
    {
        private readonly ILinksNavigator _linksNavigator;

        /// <summary>
        /// A relative path ending in '?', so the query values added by the builder follow it
        /// directly.
        /// </summary>
        private const string BaseUrl = @"Pelberia/Sport/Basketball/web/teamsst/Video/QuantifiedTeam2Printable.aspx?";

        public ReportsLinkNavigator(ILinksNavigator linksNavigator)
        {
            _linksNavigator = linksNavigator;
        }

        public void GoToTeamReport(uint seasonId, uint competitionId, uint teamId, bool offensive, PossessionOptions display)
        {
            // Per-game is true only for PerGamePossessions; every other display option gives
            // false.
            var isPerGame = display == PossessionOptions.PerGamePossessions;
            var url = new UrlStringBuilder(BaseUrl)
                .AddTeamId(teamId)
                .AddSeasonId(seasonId)
                .AddCompetition(competitionId)
                .AddOffensive(offensive)
                .AddPerGame(isPerGame)
                .Build();

            _linksNavigator.OpenLink(url);
        }

        public void GoToPlayerReport(uint seasonId, uint competitionId, uint playerId, bool offensive, PossessionOptions display)
        {
            // The same rule as in the team link maps the display option to the per-game flag.
            var isPerGame = display == PossessionOptions.PerGamePossessions;

            var url = new UrlStringBuilder(BaseUrl)
                .AddPlayerId(playerId)
                .AddSeasonId(seasonId)
                .AddCompetition(competitionId)
                .AddOffensive(offensive)
                .AddPerGame(isPerGame)
                .Build();

            _linksNavigator.OpenLink(url);
        }
    }
}
