/*
 * Answers player queries from local permanent stores instead of a server. The base class gets the
 * player store, and the constructor builds separate stores for game participations, historical
 * player data and team rosters. Most reads run one predicate query against one store and return
 * early with an empty result when the id list is empty. The prefix search runs two full-text
 * searches at once, resolves the roster hits, keeps one roster per player, then loads the
 * remaining player hits and ranks both lists by how closely the last name matches the first search
 * term. Several interface members return empty results or completed tasks without reading any
 * store.
 */
using Pelberia.Api.Commands.Baseball;
using Pelberia.Baseball.Model.DataFilters;
using Pelberia.Data.Entities;
using Pelberia.Data.OfflineSupport;
using LanvaLix;
using LanvaLix.Baseball;
using LanvaLix.Baseball.Consolidated.Reports;
using LanvaLix.Baseball.HistoricalPlayerData;
using LanvaLix.Baseball.MergePlayer;
using LanvaLix.Baseball.Consolidated.Source;
using LanvaLix.Sport;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Pelberia.Baseball.Data.Provider.Local
{
    /// <summary>
    /// Local data provider for players.
    /// Handles offline storage operations for player-related data.
    /// </summary>
    internal sealed class LocalPlayersDataProvider
        : LocalDataProviderBase<Player>, IPlayerDataProvider
    {
        /// <summary>
        /// Rows linking a player to a game. GetPlayerGames queries them by player id and reduces
        /// them to distinct games.
        /// </summary>
        private readonly IPermanentStore<BaseballGamePlayer> _gamePlayersStore;
        /// <summary>
        /// Holds pitcher and batter rows together. PlayerType and Season tell them apart, so every
        /// read filters on those fields as well as on PlayerId.
        /// </summary>
        private readonly IPermanentStore<HistoricalPlayerDataEntity> _historicalPlayerDataStore;
        /// <summary>
        /// Search store for rosters: FullTextSearch yields matching roster ids, and Store turns
        /// those ids into entities.
        /// </summary>
        private readonly ISearchPermanentStore<BaseballTeamRoster> _teamRostersStore;
        /// <summary>
        /// Same object whose Store is handed to the base class. It is kept here only for its
        /// FullTextSearch, which the prefix search needs for player ids.
        /// </summary>
        private readonly ISearchPermanentStore<Player> _searchPlayerStore;

        /// <param name="permanentStoreFactory">The permanent store factory.</param>
        /// <param name="playerStore">The player store.</param>
        /// <param name="changeStore">The ChangeStore. </param>
        /// <param name="idFactory">The IdFactory.</param>
        internal LocalPlayersDataProvider(
            IPermanentStoreFactory permanentStoreFactory,
            ISearchPermanentStore<Player> playerStore,
            IChangesStore<Player> changeStore,
            IdFactory idFactory)
            : base(playerStore.Store, changeStore, idFactory)
        {
            _searchPlayerStore = playerStore;
            // Each auxiliary store is created once per provider instance and reused by every call.
            _gamePlayersStore = permanentStoreFactory.Create<BaseballGamePlayer>();
            _historicalPlayerDataStore = permanentStoreFactory.Create<HistoricalPlayerDataEntity>();
            _teamRostersStore = permanentStoreFactory.CreateSearch<BaseballTeamRoster>();
        }

        /// <summary>
        /// This provider is the local one, so Local resolves to this same instance.
        /// </summary>
        IPlayerDataProvider IPlayerDataProvider.Local => this;

        /// <summary>
        /// Retrieves a collection of players by their unique IDs.
        /// </summary>
        /// <param name="ids">The collection of IDs.</param>
        /// <param name="cancellation">Cancelation token.</param>
        /// <returns>The collection of players.</returns>
        public Task<IEnumerable<Player>> GetById(
            IEnumerable<string> ids,
            CancellationToken cancellation = default)
        {
            // Returns an already completed empty task and skips the store query when no ids are
            // given.
            if (ids.IsEmpty())
            {
                return Task.FromResult(Enumerable.Empty<Player>());
            }

            // Matches players whose Id appears in ids. Ids with no stored player are simply absent
            // from the result.
            return _store.QueryAsync(p => ids.Contains(p.Id), cancellation);
        }

        /// <summary>
        /// Gets historical player data ids.
        /// </summary>
        /// <param name="playerIds">Identifiers of the players.</param>
        /// <param name="cancellation">Cancelation token. </param>
        /// <returns>The task.</returns>
        public async Task<IEnumerable<string>> GetHistoricalPlayerDataIds(
            string[] playerIds,
            CancellationToken cancellation = default)
        {
            if (playerIds.IsEmpty())
            {
                return Enumerable.Empty<string>();
            }

            // Returns the ids of the historical rows, not player ids. A player with several stored
            // rows therefore contributes several ids, which DeleteHistoricalPlayerData can take.
            var data = await _historicalPlayerDataStore.QueryAsync(
                hpd => playerIds.Contains(hpd.PlayerId),
                cancellation);

            return data.Select(d => d.Id);
        }

        /// <inheritdoc/>
        public async Task<IEnumerable<HistoricalPitcherDataResult>> GetHistoricalPitcherData(
            int season,
            IEnumerable<string> pitcherIds,
            IEnumerable<string> expressions,
            Source source,
            bool syncToOffline,
            CancellationToken cancellation = default)
        {
            if (pitcherIds.IsEmpty())
            {
                return Enumerable.Empty<HistoricalPitcherDataResult>();
            }

            // A row must be a pitcher row, belong to the requested season and belong to one of the
            // requested players.
            var data = await _historicalPlayerDataStore.QueryAsync(
                hpd => hpd.PlayerType == PlayerType.Pitcher
                    && hpd.Season == season
                    && pitcherIds.Contains(hpd.PlayerId),
                cancellation);

            // Yields one PitcherData per matching row, so a pitcher with several rows for the
            // season appears several times.
            return data.Select(d => d.PitcherData);
        }

        /// <inheritdoc/>
        public async Task<IEnumerable<HistoricalBatterDataResult>> GetHistoricalBatterData(
            int season,
            IEnumerable<string> batterIds,
            IEnumerable<string> expressions,
            Source source,
            bool syncToOffline,
            CancellationToken cancellation = default)
        {
            if (batterIds.IsEmpty())
            {
                return Enumerable.Empty<HistoricalBatterDataResult>();
            }

            // Same shape as the pitcher query, but restricted to rows whose PlayerType is Batter.
            var data = await _historicalPlayerDataStore.QueryAsync(
                hpd => hpd.PlayerType == PlayerType.Batter
                    && hpd.Season == season
                    && batterIds.Contains(hpd.PlayerId),
                cancellation);

            // One BatterData per matching row, in the order the store returns them.
            return data.Select(d => d.BatterData);
        }

        /// <inheritdoc/>
        public async Task<TeamRosterAndPlayerSearchResult<BaseballPlayer, BaseballTeamRoster>> SearchRostersAndPlayersByPrefix(
            string sportId,
            string searchTerm,
            DateTime? endDate = default,
            int? skipRosters = default,
            int? takeRosters = default,
            int? skipPlayers = default,
            int? takePlayers = default,
            CancellationToken cancellation = default)
        {
            // Spaces and commas both separate terms and empty pieces are dropped, so "abc, de"
            // gives ["abc", "de"]. Only the first term is used for ranking, while both full-text
            // searches receive the raw searchTerm.
            var searchTerms = searchTerm
                .Split([' ', ','], StringSplitOptions.RemoveEmptyEntries);

            // Input that is blank or holds only separators returns an empty result before any
            // store is touched.
            if (!searchTerms.Any())
            {
                return new TeamRosterAndPlayerSearchResult<BaseballPlayer, BaseballTeamRoster>();
            }

            // Moves the end date to 23:59:59 of its day, so rosters that start at any time on that
            // day still pass the StartDate check.
            if (endDate.HasValue)
                endDate = NormalizeDateTime(endDate.Value, 23, 59, 59);

            // The two full-text searches run concurrently on the thread pool. The token only stops
            // a task that has not started yet.
            var rosterSearchTask = Task.Run(
                () => _teamRostersStore.FullTextSearch.Search(searchTerm),
                cancellation);

            var playerSearchTask = Task.Run(
                () => _searchPlayerStore.FullTextSearch.Search(searchTerm),
                cancellation);

            // WhenAll rethrows if either search failed or was cancelled, so the Result reads below
            // never block and never see a faulted task.
            await Task.WhenAll(rosterSearchTask, playerSearchTask);

            cancellation.ThrowIfCancellationRequested();

            // Loads the roster entities whose ids the roster full-text search returned.
            var rosters = await _teamRostersStore.Store.QueryAsync(
                p => rosterSearchTask.Result.Contains(p.Id),
                cancellation);

            cancellation.ThrowIfCancellationRequested();

            var result = new TeamRosterAndPlayerSearchResult<BaseballPlayer, BaseballTeamRoster>();

            // Without an end date these bounds become MaxValue and MinValue, so the date
            // conditions below let every roster through.
            var queryMaxEndDate = endDate ?? DateTime.MaxValue;
            var queryMinEndDate = endDate ?? DateTime.MinValue;

            // Lower rank sorts first, compared case-insensitively with the invariant culture. For
            // the term "ab", LastName "AB" ranks 3, "Abc" ranks 4 and "Xab" ranks 5.
            int PriorityLastName(Player player)
            {
                return player.LastName.Equals(searchTerms[0], StringComparison.InvariantCultureIgnoreCase) ? 3
                    : player.LastName.StartsWith(searchTerms[0], StringComparison.InvariantCultureIgnoreCase) ? 4
                    : 5;
            }

            // Groups the hits by player and keeps each player's newest qualifying roster by
            // StartDate. A roster qualifies if it is in the requested sport, starts by the end
            // date and, when an end date is given, ends no earlier than one year before it: with
            // an end date of day d, a roster ending eleven months earlier stays and one ending
            // thirteen months earlier drops. Players with no qualifying roster are removed by the
            // null filter. Paging is applied after ranking, and a missing take means no limit.
            result.Rosters = rosters
                .GroupBy(r => r.Player.Id)
                .Select(g => g
                    .Where(v =>
                        v.Sport.Id == sportId
                        && v.StartDate <= queryMaxEndDate
                        && (v.EndDate >= queryMinEndDate || (!endDate.HasValue || v.EndDate >= endDate.Value.AddYears(-1))))
                    .OrderByDescending(v => v.StartDate)
                    .FirstOrDefault())
                .Where(v => v != null)
                .OrderBy(r => PriorityLastName(r.Player))
                .ThenBy(r => r.Player.LastName)
                .ThenBy(r => r.Player.FirstName)
                .Skip(skipRosters.GetValueOrDefault())
                .Take(takeRosters.GetValueOrDefault(int.MaxValue))
                .ToList();

            // Removes player hits already shown through a kept roster. The check uses the paged
            // roster list, so a player whose roster was filtered out or paged away comes back as a
            // plain player.
            var playerIds = playerSearchTask.Result
                .Where(playerId => result.Rosters.All(r => r.Player.Id != playerId))
                .ToArray();

            var playerList = await _store.QueryAsync(
                p => playerIds.Contains(p.Id),
                cancellation);

            // Only BaseballPlayer instances are kept. They are ranked the same way as rosters and
            // paged independently with their own skip and take.
            result.Players = playerList
                .OfType<BaseballPlayer>()
                .OrderBy(PriorityLastName)
                .ThenBy(player => player.LastName)
                .ThenBy(player => player.FirstName)
                .Skip(skipPlayers.GetValueOrDefault())
                .Take(takePlayers.GetValueOrDefault(int.MaxValue))
                .ToList();

            return result;
        }

        /// <inheritdoc/>
        public async Task<IEnumerable<Player>> GetPlayersWithoutRoster(
            bool syncToOffline,
            CancellationToken cancellation = default)
        {
            // Get all players and all rosters.
            var playersTask = _store.QueryAsync(null, cancellation);
            // Both loads run concurrently, and WhenAll waits for them before either Result is
            // read.
            var rostersTask = _teamRostersStore.Store.QueryAsync(null, cancellation);

            await Task.WhenAll(playersTask, rostersTask);

            // Counts a player as rostered if any roster names them, whatever its sport or dates.
            var rosterPlayersById = new HashSet<string>(
                rostersTask.Result.Select(r => r.Player.Id));

            var playersWithoutRoster = playersTask.Result
                .Where(p => !rosterPlayersById.Contains(p.Id))
                .ToArray();

            return playersWithoutRoster;
        }

        /// <inheritdoc/>
        public async Task<IEnumerable<GameRef>> GetPlayerGames(
            string playerId,
            CancellationToken cancellation = default)
        {
            // A player can have several participation rows for one game.
            var gamePlayers = await _gamePlayersStore.QueryAsync(
                gp => gp.Player.Id == playerId,
                cancellation);

            // Grouping by game id and keeping the first Game reference lists each game once.
            var games = gamePlayers
                .GroupBy(g => g.Game.Id)
                .Select(g => g.First().Game)
                .ToArray();

            return games;
        }

        /// <summary>
        /// Keeps the calendar date, replaces the time and drops any fractional seconds. The new
        /// value's Kind is Unspecified.
        /// </summary>
        private static DateTime NormalizeDateTime(DateTime dt, int h, int m, int s)
            => new DateTime(dt.Year, dt.Month, dt.Day, h, m, s);

        /// <inheritdoc/>
        public Task<IEnumerable<Player>> GetPlayers(
            IEnumerable<string> playerIds,
            CancellationToken cancellation = default)
        {
            // Same behaviour as GetById: no ids means no query and a completed empty result.
            if (playerIds.IsEmpty())
            {
                return Task.FromResult(Enumerable.Empty<Player>());
            }

            return _store.QueryAsync(p => playerIds.Contains(p.Id), cancellation);
        }

        /// <inheritdoc/>
        public async Task<Dictionary<string, IEnumerable<Player>>> GetByExternalIds(
            ExternalSourceType type,
            string[] ids,
            CancellationToken cancellation = default)
        {
            // Every requested id gets an entry, even when nothing matches. A duplicate id in the
            // array makes Add throw ArgumentException.
            var result = new Dictionary<string, IEnumerable<Player>>(ids.Length);

            foreach (var id in ids)
            {
                // One query per id, run one after another. A player matches when any of its
                // external source values equals the id.
                var found = await _store.QueryAsync(
                    e => e.ExternalSourceIds.Select(s => s.Value).Any(v => v == id),
                    cancellation);

                result.Add(id, found);
            }

            return result;
        }

        /// <inheritdoc/>
        public async Task<IEnumerable<BaseballPlayer>> GetUserOwnedPlayers(
            string sportId,
            string ownerTeamId,
            bool syncToOffline = false,
            CancellationToken cancellation = default)
        {
            // The null checks keep players without a sport, owner or owner team from failing the
            // predicate, so those players are just excluded.
            var result = await _store.QueryAsync(
                p =>
                    p.Sport != null && p.Sport.Id == sportId &&
                    p.Owner != null && p.Owner.Team != null && p.Owner.Team.Id == ownerTeamId,
                cancellation);

            // Non-baseball player entities are dropped and the result is materialized into an
            // array.
            return result.OfType<BaseballPlayer>().ToArray();
        }

        /// <inheritdoc/>
        public Task<IEnumerable<PlayerSearchResult>> Suggest(
            string sportId,
            SuggestPlayerType playerType,
            Datasource dataSource,
            string leagueId,
            string seasonId,
            string teamId,
            string searchText,
            int take,
            CancellationToken cancellation = default)
        {
            // Suggestions come from a server-side source, so locally this is a completed empty
            // sequence.
            return Task.FromResult(Enumerable.Empty<PlayerSearchResult>());
        }

        /// <inheritdoc/>
        Task<IEnumerable<BaseballPlayer>> IPlayerDataProvider.GetPitchers(
            string seasonId,
            string teamId,
            CancellationToken cancellation)
        {
            // Pitcher lists are not built from local data, so this is a completed empty sequence.
            return Task.FromResult(Enumerable.Empty<BaseballPlayer>());
        }

        /// <inheritdoc/>
        Task<IEnumerable<BaseballPlayer>> IPlayerDataProvider.GetBatters(
            string seasonId,
            string teamId,
            CancellationToken cancellation)
        {
            return Task.FromResult(Enumerable.Empty<BaseballPlayer>());
        }

        /// <inheritdoc/>
        Task<IEnumerable<EventPlayerReport<BaseballPlayer>>> IPlayerDataProvider.GetPitcherReport(
            IEnumerable<string> expressions,
            Source source,
            DataFilterMode mode,
            CancellationToken cancellation)
        {
            // Report members return completed empty sequences and read none of the stores.
            return Task.FromResult(Enumerable.Empty<EventPlayerReport<BaseballPlayer>>());
        }

        /// <inheritdoc/>
        Task<IEnumerable<EventPlayerReport<BaseballPlayer>>> IPlayerDataProvider.GetBatterReport(
            IEnumerable<string> expressions,
            Source source,
            DataFilterMode mode,
            CancellationToken cancellation)
        {
            return Task.FromResult(Enumerable.Empty<EventPlayerReport<BaseballPlayer>>());
        }

        /// <inheritdoc/>
        Task<IEnumerable<EventPlayerReport<BaseballPlayer>>> IPlayerDataProvider.GetCatcherReport(
            IEnumerable<string> expressions,
            Source source,
            DataFilterMode mode,
            CancellationToken cancellation)
        {
            return Task.FromResult(Enumerable.Empty<EventPlayerReport<BaseballPlayer>>());
        }

        /// <inheritdoc/>
        Task<IEnumerable<EventPlayerReport<BaseballPlayer>>> IPlayerDataProvider.GetFielderReport(
            IEnumerable<string> expressions,
            Source source,
            DataFilterMode mode,
            CancellationToken cancellation)
        {
            return Task.FromResult(Enumerable.Empty<EventPlayerReport<BaseballPlayer>>());
        }

        /// <inheritdoc/>
        Task<IEnumerable<EventPlayerReport<BaseballPlayer>>> IPlayerDataProvider.GetBaserunnerReport(
            IEnumerable<string> expressions,
            Source source,
            DataFilterMode mode,
            CancellationToken cancellation)
        {
            return Task.FromResult(Enumerable.Empty<EventPlayerReport<BaseballPlayer>>());
        }

        /// <inheritdoc/>
        Task<IEnumerable<EventBoxscoreReportResult>> IPlayerDataProvider.GenerateBoxScoreReport(
            IEnumerable<string> expressions,
            Source source,
            DataFilterMode mode,
            CancellationToken cancellation)
        {
            return Task.FromResult(Enumerable.Empty<EventBoxscoreReportResult>());
        }

        /// <inheritdoc/>
        public Task<string> MergePlayers(
            string oldPlayerId,
            string newPlayerId,
            IEnumerable<string> gameIds,
            IEnumerable<string> sessionIds,
            CancellationToken cancellation = default)
        {
            // Returns an empty string as the merge request id without changing any stored player.
            return Task.FromResult(string.Empty);
        }

        /// <inheritdoc/>
        public Task<MergePlayerStatus> GetMergePlayersRequestStatus(
            string requestId,
            CancellationToken cancellation = default)
        {
            // Without a server there is no request to track, so the status always stays Pending.
            return Task.FromResult(MergePlayerStatus.Pending);
        }

        /// <inheritdoc/>
        public Task DeleteHistoricalPlayerData(IEnumerable<string> historicalPlayerDataIds)
        {
            // Removes the historical rows whose ids are given, such as those from
            // GetHistoricalPlayerDataIds, and then returns a completed task.
            _historicalPlayerDataStore.Remove(historicalPlayerDataIds);

            return Task.CompletedTask;
        }

        /// <inheritdoc/>
        Task IPlayerDataProvider.UpdateExternalIds(
            ExternalSourceType type,
            Dictionary<string, List<ExternalSourceId>> playersToUpdate,
            CancellationToken cancellation)
        {
            // Offline mode - no-op
            return Task.CompletedTask;
        }

        /// <inheritdoc/>
        public Task<string[]> GetActivePlayersIds(
            string[] playerIds,
            string teamId,
            DateTime startDate,
            DateTime endDate,
            CancellationToken cancellation = default)
        {
            // Not supported offline
            return Task.FromResult(Array.Empty<string>());
        }
    }
}
