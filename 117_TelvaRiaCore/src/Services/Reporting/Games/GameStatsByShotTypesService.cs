/*
 * Adapts the shared game-stats base to a breakdown by shot type. The base class receives the data
 * provider and teams cache, and the two factories are stored for the overrides. One override picks
 * the shot-type report expression for a league, season, competition and team. The other converts a
 * game, both teams and their report collections into BasketballGameStats with the stats factory's
 * shot-type builder.
 */
using TelvaRia.Model;
using TelvaRia.Model.DataFilters;
using TelvaRia.Model.Reporting;
using TelvaRia.Model.Services;

namespace TelvaRia.Core.Services.Reporting.Games
{
    public class GameStatsByShotTypesService : GameStatsServiceBase, IGameStatsByShotTypesService
    {
        private readonly IReportExpressionsFactory _reportExpressionsFactory;
        private readonly IBasketballGameStatsFactory _gameStatsFactory;

        public GameStatsByShotTypesService(
            IDataProvider dataProvider,
            ITeamsCache teamsCache,
            IReportExpressionsFactory reportExpressionsFactory,
            IBasketballGameStatsFactory gameStatsFactory)
            : base(dataProvider, teamsCache)
        {
            _reportExpressionsFactory = reportExpressionsFactory;
            _gameStatsFactory = gameStatsFactory;
        }

        protected override ReportExpressionDescriptor GetExpressionForGameStats(EntityId league, EntityId season, EntityId competition, EntityId team)
        {
            // No id is checked or altered here; the factory gets them exactly as the caller gave
            // them.
            return _reportExpressionsFactory.GetExpressionForGameStatsByShotTypes(league, season, competition, team);
        }

        protected override BasketballGameStats BuildGameStats(Model.Games.Game game, Model.Games.Team targetTeam, Model.Games.Team opponentTeam,
            IReadOnlyCollection<CustomReport> targetTeamStats, IReadOnlyCollection<CustomReport> opponentTeamStats)
        {
            // Each team's full set of reports is handed over, one per shot-type group.
            return _gameStatsFactory.GetGameShotTypesStat(game, targetTeam, opponentTeam, targetTeamStats, opponentTeamStats);
        }
    }
}
