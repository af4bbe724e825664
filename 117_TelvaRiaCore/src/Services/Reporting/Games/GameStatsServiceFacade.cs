using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using TelvaRia.Model;
using TelvaRia.Model.DataFilters;
using TelvaRia.Model.Games;
using TelvaRia.Model.Services;

namespace TelvaRia.Core.Services.Reporting.Games
{
    /// <summary>
    /// Facade service that routes game stats queries to specialized services
    /// depending on the selected data grouping mode.
    /// </summary>
    /// <remarks>
    /// Strategy pattern + facade.
    ///
    /// This service acts as a central access point for advanced game stats.
    /// It delegates to:
    /// - IGameStatsNoGroupingService for basic aggregation
    /// - IGameStatsByPlayTypesService for play type filtering (e.g., Transition, Halfcourt)
    /// - IGameStatsByShotTypesService for shot type grouping
    /// - IGameStatsByShotDistancesService for shot distance grouping
    ///
    /// Views or higher-level services can inject this facade instead of knowing
    /// about grouping-specific implementations.
    /// </remarks>
    public class GameStatsServiceFacade : IGameStatsServiceFacade
    {
        private readonly IDataProvider _dataProvider;
        private readonly IGameStatsServiceBase _gameStatsNoGroupingService;
        private readonly IGameStatsServiceBase _gameStatsByPlayTypesService;
        private readonly IGameStatsServiceBase _gameStatsByShotTypesService;
        private readonly IGameStatsServiceBase _gameStatsByShotDistancesService;

        public GameStatsServiceFacade(
            IDataProvider dataProvider,
            IGameStatsNoGroupingService gameStatsNoGroupingService,
            IGameStatsByPlayTypesService gameStatsByPlayTypesService,
            IGameStatsByShotTypesService gameStatsByShotTypesService,
            IGameStatsByShotDistancesService gameStatsByShotDistancesService)
        {
            _dataProvider = dataProvider;
            _gameStatsNoGroupingService = gameStatsNoGroupingService;
            _gameStatsByPlayTypesService = gameStatsByPlayTypesService;
            _gameStatsByShotTypesService = gameStatsByShotTypesService;
            _gameStatsByShotDistancesService = gameStatsByShotDistancesService;
        }

        /// <summary>
        /// Retrieves advanced game stats using no grouping strategy.
        /// </summary>
        /// <param name="league">League ID</param>
        /// <param name="season">Season ID</param>
        /// <param name="competition">Competition ID</param>
        /// <param name="division">Division or conference ID</param>
        /// <param name="team">Team ID</param>
        /// <param name="cancellationToken">Cancellation token</param>
        public Task<IReadOnlyCollection<BasketballGameStats>> GetGameStats(
            EntityId league,
            EntityId season,
            EntityId competition,
            EntityId division,
            EntityId team,
            CancellationToken cancellationToken = default)
        {
            return _gameStatsNoGroupingService.GetGameStats(league, season, competition, division, team, cancellationToken);
        }

        /// <summary>
        /// Retrieves advanced game stats grouped by play types.
        /// </summary>
        /// <param name="league">League ID</param>
        /// <param name="season">Season ID</param>
        /// <param name="competition">Competition ID</param>
        /// <param name="division">Division or conference ID</param>
        /// <param name="team">Team ID</param>
        /// <param name="cancellationToken">Cancellation token</param>
        public Task<IReadOnlyCollection<BasketballGameStats>> GetGameStatsByPlayTypes(
            EntityId league,
            EntityId season,
            EntityId competition,
            EntityId division,
            EntityId team,
            CancellationToken cancellationToken = default)
        {
            return _gameStatsByPlayTypesService.GetGameStats(league, season, competition, division, team, cancellationToken);
        }

        /// <summary>
        /// Retrieves advanced game stats grouped by shot types.
        /// </summary>
        /// <param name="league">League ID</param>
        /// <param name="season">Season ID</param>
        /// <param name="competition">Competition ID</param>
        /// <param name="division">Division or conference ID</param>
        /// <param name="team">Team ID</param>
        /// <param name="cancellationToken">Cancellation token</param>
        public Task<IReadOnlyCollection<BasketballGameStats>> GetGameStatsByShotTypes(
            EntityId league,
            EntityId season,
            EntityId competition,
            EntityId division,
            EntityId team,
            CancellationToken cancellationToken = default)
        {
            return _gameStatsByShotTypesService.GetGameStats(league, season, competition, division, team, cancellationToken);
        }

        /// <summary>
        /// Retrieves advanced game stats grouped by shot distances.
        /// </summary>
        /// <param name="league">League ID</param>
        /// <param name="season">Season ID</param>
        /// <param name="competition">Competition ID</param>
        /// <param name="division">Division or conference ID</param>
        /// <param name="team">Team ID</param>
        /// <param name="cancellationToken">Cancellation token</param>
        public Task<IReadOnlyCollection<BasketballGameStats>> GetGameStatsByShotDistances(
            EntityId league,
            EntityId season,
            EntityId competition,
            EntityId division,
            EntityId team,
            CancellationToken cancellationToken = default)
        {
            return _gameStatsByShotDistancesService.GetGameStats(league, season, competition, division, team, cancellationToken);
        }

        /// <summary>
        /// Returns the opponent teams that appear in the result of
        /// <see cref="GetGameStats"/> for the supplied scope.
        /// </summary>
        /// <param name="leagueId">League context.</param>
        /// <param name="seasonId">Season filter.</param>
        /// <param name="competitionId">Competition filter.</param>
        /// <param name="divisionId">Division filter – when empty the division filter is not applied.</param>
        /// <param name="conferenceId">Conference filter – when empty the conference filter is not applied.</param>
        /// <param name="teamId">Target team whose games/opponents are analysed.</param>
        /// <param name="cancellationToken">Propagates cancellation.</param>
        /// <returns>
        /// A read‑only list of <see cref="Team"/> objects – only the
        /// opponents that passed the optional division/conference filter.
        /// </returns>
        public async Task<IReadOnlyCollection<Team>> GetOpponentTeams(
            EntityId leagueId,
            EntityId seasonId,
            EntityId competitionId,
            EntityId divisionId,
            EntityId conferenceId,
            EntityId teamId,
            CancellationToken cancellationToken = default)
        {
            // The game stats call gets only the division, while the conference is applied
            // afterwards to the team list alone.
            var gameStatsTask = GetGameStats(
                leagueId,
                seasonId,
                competitionId,
                divisionId,
                teamId,
                cancellationToken);

            // Both requests run together; the team list is fetched with the same league, division,
            // competition and season scope as the games.
            var teamsTask = _dataProvider.GetTeamsWithStats(leagueId, divisionId, competitionId, seasonId, cancellationToken);
            await Task.WhenAll(gameStatsTask, teamsTask);

            var gameStats = gameStatsTask.Result;
            var teams = teamsTask.Result;

            // Teams with no conference are kept, so an empty conference on a team never removes
            // it.
            if (!string.IsNullOrEmpty(conferenceId))
            {
                teams = teams.Where(team => team.Conference == null || team.Conference.Id == conferenceId).ToList();
            }

            // Only teams that occur as an opponent in the returned games are kept, so the target
            // team appears only if it is also listed as an opponent.
            var oppenentTeamIds = gameStats
                .Select(s => s.OpponentTeamId).Distinct().ToArray();

            return teams.Where(t => oppenentTeamIds.Contains(t.Id)).ToArray();
        }
    }
}
