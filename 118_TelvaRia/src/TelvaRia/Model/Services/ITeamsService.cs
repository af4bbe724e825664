/*
 * Asynchronous data service for reference data, reports and saved application states. Lookups
 * cover leagues, seasons, divisions, competitions, conferences, teams, players and games. Report
 * methods turn expressions into custom reports or a playlist string. Saved-state methods list,
 * read, save and delete stored states in current and legacy forms. Most calls take an optional
 * cancellation token, and several take ignoreCache.
 */
namespace TelvaRia.Model.Services
{
    using System.Collections.Generic;
    using System.Threading;
    using System.Threading.Tasks;
    using DataFilters.Persistance;
    using Games;
    using Reporting;
    using AppStorage;

    public interface ITeamsService
    {
        Task<IEnumerable<League>> GetLeagues(CancellationToken cancellationToken = default);
        
        Task<IEnumerable<Season>> GetSeasons(EntityId leagueId, CancellationToken cancellationToken = default);

        Task<IEnumerable<Division>> GetDivisions(EntityId leagueId, CancellationToken cancellationToken = default);

        /// <summary>
        /// ignoreCache defaults to false for team and tag lookups but to true for report
        /// generation.
        /// </summary>
        Task<Team> GetTeam(EntityId teamId, bool ignoreCache = false, CancellationToken cancellationToken = default);

        Task<IEnumerable<Team>> GetTeams(EntityId leagueId, bool ignoreCache = false, CancellationToken cancellationToken = default);

        /// <summary>
        /// This overload takes team ids as strings, and here ignoreCache and the token have no
        /// defaults.
        /// </summary>
        Task<IEnumerable<Team>> GetTeams(IEnumerable<string> teamIds, bool ignoreCache, CancellationToken cancellationToken);

        Task<IEnumerable<Team>> GetTeamsWithStats(EntityId leagueId, EntityId divisionId, EntityId competitionId, EntityId seasonId, CancellationToken cancellationToken = default);

        Task<IEnumerable<Competition>> GetCompetitions(EntityId leagueId, CancellationToken cancellationToken = default);

        Task<IEnumerable<CustomerTag>> GetCustomerTags(EntityId teamId, bool ignoreCache = false, CancellationToken cancellationToken = default);

        /// <summary>
        /// Here ignoreCache and the token must be passed, unlike in most members.
        /// </summary>
        Task<IEnumerable<PossessionEvent>> GetPossessionEvents(IReadOnlyCollection<uint> eventIds, bool ignoreCache, CancellationToken cancellationToken);

        /// <summary>
        /// gamesPlayedExpression is optional and null by default.
        /// </summary>
        Task<List<CustomReport>> GenerateReport(List<string> reportExpressions, string gamesPlayedExpression = null, bool ignoreCache = true, CancellationToken cancellationToken = default);

        /// <summary>
        /// Takes ReportExpressionDescriptor objects instead of plain expression strings.
        /// </summary>
        Task<List<CustomReport>> GenerateReportWithAdditionalStats(List<ReportExpressionDescriptor> reportExpressions, string gamesPlayedExpression = null, bool ignoreCache = true, CancellationToken cancellationToken = default);

        Task<List<Player>> GetPlayers(EntityId teamId, CancellationToken cancellationToken = default);

        Task<List<Player>> GetPlayersWithStats(EntityId leagueId, EntityId seasonId, EntityId competitionId, EntityId teamId, bool offense, CancellationToken cancellationToken = default);

        /// <summary>
        /// competitionId is optional and defaults to the default EntityId.
        /// </summary>
        Task<List<Game>> GetGames(EntityId seasonId, EntityId teamId, EntityId competitionId = default, CancellationToken cancellationToken = default);

        /// <summary>
        /// The token has no default here, so callers must pass one.
        /// </summary>
        Task<IEnumerable<Conference>> GetConferences(EntityId leagueId, CancellationToken cancellationToken);

        /// <summary>
        /// fileId defaults to null; the task yields a string.
        /// </summary>
        Task<string> SaveReportsState(ApplicationState appState, string fileId = null, CancellationToken cancellationToken = default);

        /// <summary>
        /// Unlike IAppStatesDataProvider.GetSavedReportsStatesList, this takes no legacyFormat
        /// flag; legacy entries come from the two methods that follow.
        /// </summary>
        Task<List<ApplicationStateInfo>> GetSavedReportsStatesList(bool ignoreCache, CancellationToken cancellationToken = default);

        Task<IReadOnlyCollection<AppStorageEntry>> GetSavedLegacyReportsStatesList(bool ignoreCache, CancellationToken cancellationToken = default);

        Task<List<AppStorageGroup>> GetSavedLegacyReportsGroups(bool ignoreCache, CancellationToken cancellationToken = default);

        /// <summary>
        /// Returns a stored state's data as a string, looked up by id.
        /// </summary>
        Task<string> GetApplicationStateData(string id, CancellationToken cancellationToken = default);

        Task DeleteSavedReportsState(string id, CancellationToken cancellationToken = default);

        Task<List<User>> GetTagAuthors(CancellationToken cancellationToken = default);

        /// <summary>
        /// limit is an optional nullable int, null by default.
        /// </summary>
        Task<string> GeneratePlaylist(PossessionReportId reportDescriptor, string expression, DataFilters.Expressions.FiltrationStatistic filtrationStatistic, int? limit = null, CancellationToken cancellationToken = default);
    }
}
