/*
 * Declares the asynchronous contract for players. It covers lookups by id, external id or team,
 * search and suggestion, and historical pitcher and batter data. It also covers role-based event
 * reports, player merging and batched writes. Reads return collections or keyed dictionaries,
 * while writes return a bare Task. Merging uses two calls: one takes the old and new player ids
 * and returns a string, and the other returns a MergePlayerStatus for a given request id.
 */
using Pelberia.Api.Commands.Baseball;
using Pelberia.Baseball.Model.DataFilters;
using LanvaLix;
using LanvaLix.Baseball;
using LanvaLix.Baseball.Consolidated.Reports;
using LanvaLix.Baseball.Consolidated.Source;
using LanvaLix.Baseball.HistoricalPlayerData;
using LanvaLix.Baseball.MergePlayer;
using LanvaLix.Sport;

namespace Pelberia.Baseball.Data.Provider
{
    public interface IPlayerDataProvider
    {
        /// <summary>
        /// Returns another object of this same contract, so any member can be called through it.
        /// </summary>
        IPlayerDataProvider Local { get; }

        Task<IEnumerable<Player>> GetById(IEnumerable<string> ids, CancellationToken cancellation = default);

        /// <summary>
        /// syncToOffline has no default on either historical read, so callers must pass it. The
        /// pitcher and batter reads otherwise take the same season, id, expression and Source
        /// arguments.
        /// </summary>
        Task<IEnumerable<HistoricalPitcherDataResult>> GetHistoricalPitcherData(int season, IEnumerable<string> pitcherIds, IEnumerable<string> expressions, Source source, bool syncToOffline, CancellationToken cancellation = default);

        Task<IEnumerable<HistoricalBatterDataResult>> GetHistoricalBatterData(int season, IEnumerable<string> batterIds, IEnumerable<string> expressions, Source source, bool syncToOffline, CancellationToken cancellation = default);

        /// <summary>
        /// leagueId, seasonId and teamId are nullable, while sportId and searchText are not. take
        /// has no default, so every caller sets the count.
        /// </summary>
        Task<IEnumerable<PlayerSearchResult>> Suggest(string sportId, SuggestPlayerType playerType, Datasource dataSource, string? leagueId, string? seasonId, string? teamId, string searchText, int take, CancellationToken cancellation = default);

        /// <summary>
        /// Takes the game and session ids to include along with the two player ids, and returns a
        /// single string.
        /// </summary>
        Task<string> MergePlayers(string oldPlayerId, string newPlayerId, IEnumerable<string> gameIds, IEnumerable<string> sessionIds, CancellationToken cancellation = default);

        Task<MergePlayerStatus> GetMergePlayersRequestStatus(string requestId, CancellationToken cancellation = default);

        Task<IEnumerable<string>> GetHistoricalPlayerDataIds(string[] playerIds, CancellationToken cancellation = default);

        /// <summary>
        /// Rosters and players are paged separately, each with its own nullable skip and take, and
        /// endDate is nullable too. The result carries both kinds in one
        /// TeamRosterAndPlayerSearchResult.
        /// </summary>
        Task<TeamRosterAndPlayerSearchResult<BaseballPlayer, BaseballTeamRoster>> SearchRostersAndPlayersByPrefix(string sportId, string searchTerm, DateTime? endDate = null, int? skipRosters = null, int? takeRosters = null, int? skipPlayers = null, int? takePlayers = null, CancellationToken cancellation = default);

        Task<IEnumerable<GameRef>> GetPlayerGames(string playerId, CancellationToken cancellation = default);

        Task<IEnumerable<Player>> GetPlayersWithoutRoster(bool syncToOffline, CancellationToken cancellation = default);

        Task<IEnumerable<Player>> GetPlayers(IEnumerable<string> playerIds, CancellationToken cancellation = default);

        /// <summary>
        /// The result maps string keys to collections of players, so one key can resolve to several
        /// players or to an empty collection.
        /// </summary>
        Task<Dictionary<string, IEnumerable<Player>>> GetByExternalIds(ExternalSourceType type, string[] ids, CancellationToken cancellation = default);

        /// <summary>
        /// syncToOffline defaults to false here, unlike the required flag on the historical reads.
        /// </summary>
        Task<IEnumerable<BaseballPlayer>> GetUserOwnedPlayers(string sportId, string ownerTeamId, bool syncToOffline = false, CancellationToken cancellation = default);

        Task<IEnumerable<BaseballPlayer>> GetPitchers(string seasonId, string teamId, CancellationToken cancellation = default);

        Task<IEnumerable<BaseballPlayer>> GetBatters(string seasonId, string teamId, CancellationToken cancellation = default);

        /// <summary>
        /// The five role reports share one signature of filter expressions, Source and
        /// DataFilterMode, and each returns EventPlayerReport&lt;BaseballPlayer&gt; items.
        /// </summary>
        Task<IEnumerable<EventPlayerReport<BaseballPlayer>>> GetPitcherReport(IEnumerable<string> expressions, Source source, DataFilterMode mode, CancellationToken cancellation = default);

        Task<IEnumerable<EventPlayerReport<BaseballPlayer>>> GetBatterReport(IEnumerable<string> expressions, Source source, DataFilterMode mode, CancellationToken cancellation = default);

        Task<IEnumerable<EventPlayerReport<BaseballPlayer>>> GetCatcherReport(IEnumerable<string> expressions, Source source, DataFilterMode mode, CancellationToken cancellation = default);

        Task<IEnumerable<EventPlayerReport<BaseballPlayer>>> GetFielderReport(IEnumerable<string> expressions, Source source, DataFilterMode mode, CancellationToken cancellation = default);

        Task<IEnumerable<EventPlayerReport<BaseballPlayer>>> GetBaserunnerReport(IEnumerable<string> expressions, Source source, DataFilterMode mode, CancellationToken cancellation = default);

        /// <summary>
        /// Takes the same filter arguments as the role reports but returns box score results
        /// instead.
        /// </summary>
        Task<IEnumerable<EventBoxscoreReportResult>> GenerateBoxScoreReport(IEnumerable<string> expressions, Source source, DataFilterMode mode, CancellationToken cancellation = default);

        Task DeleteHistoricalPlayerData(IEnumerable<string> historicalPlayerDataIds);

        Task Insert(IEnumerable<Player> players);

        Task Update(IEnumerable<Player> players);

        Task DeleteById(IEnumerable<string> playerIds);

        /// <summary>
        /// Synchronous and without a cancellation token, unlike the other members. It returns a
        /// bool for a single player id.
        /// </summary>
        bool IsCreatedOfflineInSameSession(string playerId);

        /// <summary>
        /// The dictionary maps string keys to lists of ExternalSourceId values, and a single
        /// ExternalSourceType covers the whole call.
        /// </summary>
        Task UpdateExternalIds(ExternalSourceType type, Dictionary<string, List<ExternalSourceId>> playersToUpdate, CancellationToken cancellation = default);

        /// <summary>
        /// Takes an array of player ids, one team id and a start and end date, and returns a string
        /// array.
        /// </summary>
        Task<string[]> GetActivePlayersIds(string[] playerIds, string teamId, DateTime startDate, DateTime endDate, CancellationToken cancellation = default);
    }
}
