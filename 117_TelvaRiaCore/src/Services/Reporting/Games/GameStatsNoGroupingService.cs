/*
 * Adapts the shared game-stats base to plain per-game totals with no breakdown by category. The
 * base class receives the data provider and teams cache. This subclass chooses the factory's
 * ungrouped game-stats expression. It then reduces each team's report collection to a single
 * report before the stats factory builds BasketballGameStats from the game and its two teams.
 */
using TelvaRia.Model;
using TelvaRia.Model.DataFilters;
using TelvaRia.Model.Reporting;
using TelvaRia.Model.Services;

namespace TelvaRia.Core.Services.Reporting.Games
{
    public class GameStatsNoGroupingService : GameStatsServiceBase, IGameStatsNoGroupingService
    {
        private readonly IReportExpressionsFactory _reportExpressionsFactory;
        private readonly IBasketballGameStatsFactory _gameStatsFactory;

        public GameStatsNoGroupingService(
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
            // Uses the factory's general game-stats expression rather than a play-type, shot-type
            // or shot-distance variant.
            return _reportExpressionsFactory.GetExpressionForGameStats(league, season, competition, team);
        }

        protected override BasketballGameStats BuildGameStats(Model.Games.Game game, Model.Games.Team targetTeam, Model.Games.Team opponentTeam, IReadOnlyCollection<CustomReport> targetTeamStats, IReadOnlyCollection<CustomReport> opponentTeamStats)
        {
            // Only the first report of each side is used, and any later items are ignored. An
            // empty collection makes FirstOrDefault return null, and that null is passed to
            // GetGameStat as is.
            return _gameStatsFactory.GetGameStat(game, targetTeam, opponentTeam, targetTeamStats.FirstOrDefault(), opponentTeamStats.FirstOrDefault());
        }
    }
}
