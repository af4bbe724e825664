using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading;
using System.Threading.Tasks;
using TelvaRia.Model;
using TelvaRia.Model.DataFilters;
using TelvaRia.Model.Games;
using TelvaRia.Model.Reporting;
using TelvaRia.Model.Services;

namespace TelvaRia.Core.Services.Reporting.Games
{
    /// <summary>
    /// Provides base functionality for retrieving advanced game statistics.
    /// </summary>
    /// <remarks>
    /// This service retrieves game data and advanced stats using report expressions.
    /// It centralizes logic for:
    /// - Fetching games
    /// - Fetching additional stats via custom expressions
    /// - Matching stats by team and game
    /// Derived services can define which expressions to use and how to interpret the stats.
    /// </remarks>
    public abstract class GameStatsServiceBase : IGameStatsServiceBase
    {
        private readonly IDataProvider _dataProvider;
        private readonly ITeamsCache _teamsCache;

        /// <summary>
        /// Returns the single report expression whose results are matched to games by team and game
        /// id; it is built before the report request starts.
        /// </summary>
        protected abstract ReportExpressionDescriptor GetExpressionForGameStats(EntityId league, EntityId season, EntityId competition, EntityId team);

        protected abstract BasketballGameStats BuildGameStats(Game game, Team targetTeam, Team opponentTeam, IReadOnlyCollection<CustomReport> targetTeamStats, IReadOnlyCollection<CustomReport> opponentTeamStats);

        public GameStatsServiceBase(IDataProvider dataProvider, ITeamsCache teamsCache)
        {
            _dataProvider = dataProvider;
            _teamsCache = teamsCache;
        }

        /// <summary>
        /// Retrieves advanced game stats for the specified scope, with optional opponent filtering by division.
        /// </summary>
        /// <param name="league">League ID</param>
        /// <param name="season">Season ID</param>
        /// <param name="competition">Competition ID</param>
        /// <param name="division">Division or conference ID</param>
        /// <param name="team">Team ID</param>
        /// <param name="cancellationToken">Cancellation token</param>
        public async Task<IReadOnlyCollection<BasketballGameStats>> GetGameStats(
            EntityId league,
            EntityId season,
            EntityId competition,
            EntityId division,
            EntityId team,
            CancellationToken cancellationToken = default)
        {
            // The games, report and league team requests start together and are awaited once, so
            // the total wait is roughly the slowest of the three.
            var gamesTask = _dataProvider.GetGames(season, team, competition, cancellationToken);

            var reportExpression = GetExpressionForGameStats(league, season, competition, team);

            // Only the one expression from the derived class is requested, so every returned
            // report row belongs to that expression.
            var statsTask = _dataProvider.GenerateReportWithAdditionalStats(
                reportExpressions: new List<ReportExpressionDescriptor> { reportExpression },
                cancellationToken: cancellationToken);
            var teamsTask = _teamsCache.EnsureTeamsCached(league, cancellationToken);

            await Task.WhenAll(gamesTask, statsTask, teamsTask);

            // Opponents can come from outside the league, so both sides of every game are gathered
            // (duplicates removed) and cached before building the stats.
            var teamIds = gamesTask.Result
                .SelectMany(g => new[] { g.HomeTeam.Id, g.AwayTeam.Id })
                .Distinct()
                .ToArray();
            await _teamsCache.EnsureTeamsCachedByIds(teamIds, cancellationToken);

            return await BuildGamesStats(gamesTask.Result, statsTask.Result, team, division);
        }

        /// <summary>
        /// Builds game statistics by matching raw report stats with games and filtering by opponents based on optional division or conference.
        /// </summary>
        private async Task<IReadOnlyCollection<BasketballGameStats>> BuildGamesStats(
            IList<Game> games,
            IList<CustomReport> stats,
            EntityId team,
            EntityId division)
        {
            // The cache was filled above, so the target team is read from it; the caller's
            // cancellation token is not passed on here.
            var targetTeam = await _teamsCache.GetTeam(team, default);

            var gamesStats = new List<BasketballGameStats>();

            // Games with a side missing from the cache are skipped rather than reported with an
            // unknown team.
            foreach (var game in games
                .Where(g => _teamsCache.HasTeam(g.HomeTeam.Id) &&
                            _teamsCache.HasTeam(g.AwayTeam.Id)))
            {
                // If the target team is not home, the home team is the opponent; otherwise it is
                // the away team.
                var opponentTeam = game.HomeTeam.Id != targetTeam.Id
                    ? await _teamsCache.GetTeam(game.HomeTeam.Id, default)
                    : await _teamsCache.GetTeam(game.AwayTeam.Id, default);

                if (opponentTeam is null)
                    continue;

                // With a division set, a game is kept only when the opponent belongs to it.
                if (division != default &&
                    opponentTeam.Division.Id != division)
                    continue;

                // Report rows are matched on the raw Iid values, so the same game yields separate
                // row sets for each side.
                var teamStats = stats
                    .Where(report =>
                        report.id.Teamid == targetTeam.Id.Iid &&
                        report.id.Gameid == game.Id.Iid)
                    .ToArray();
                var opponentStats = stats
                    .Where(report =>
                        report.id.Teamid == opponentTeam.Id.Iid &&
                        report.id.Gameid == game.Id.Iid)
                    .ToArray();

                gamesStats.Add(BuildGameStats(game, targetTeam, opponentTeam, teamStats, opponentStats));
            }

            // Newest games come first.
            return gamesStats
                .OrderByDescending(game => game.Date)
                .ToArray();
        }
    }
}
