/*
 * Serves player data by forwarding each request to the remote client's sport and baseball
 * endpoints, with short guards and small reshaping of results. Paged reads go through the client's
 * GetAll helper. GetAll receives a lambda that issues one request per page from the skip/take
 * values it supplies, and it returns the combined results. The five per-role event report methods
 * and the box score method share one guard that returns an empty result before any call. After the
 * guard they pick a practice or regular endpoint by filter mode and drop fake players from the
 * results. Members tied to offline storage throw InvalidOperationException instead of doing work.
 */
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Pelberia.Api.Commands;
using Pelberia.Api.Commands.Baseball;
using Pelberia.Baseball.Model.DataFilters;
using Pelberia.Client;
using Pelberia.Data.OfflineSupport;
using LanvaLix;
using LanvaLix.Baseball;
using LanvaLix.Baseball.HistoricalPlayerData;
using LanvaLix.Baseball.Consolidated.Reports;
using LanvaLix.Baseball.Consolidated.Source;
using LanvaLix.Sport;

namespace Pelberia.Baseball.Data.Provider.Web
{
	internal sealed class WebPlayersDataProvider : WebDataProviderBase<Player>, IPlayerDataProvider
    {
        /// <summary>
        /// Does nothing beyond handing both dependencies to the base class; the _webClient field
        /// used throughout is not declared here, so it comes from that base.
        /// </summary>
        internal WebPlayersDataProvider(IPelberiaClient webClient, IdFactory idFactory)
            : base(webClient, idFactory)
        {
        }

        /// <summary>
        /// A web provider has no local counterpart, so any read of this property through the
        /// interface throws; being an explicit implementation, it is reachable only through
        /// IPlayerDataProvider.
        /// </summary>
        IPlayerDataProvider IPlayerDataProvider.Local => throw new System.InvalidOperationException();

        public override Task<IEnumerable<Player>> GetById(IEnumerable<string> ids, CancellationToken cancellation = default)
        {
			// An empty id set short-circuits to an already-completed task, so no request is sent.
			if (ids.IsEmpty()) return Task.FromResult(Enumerable.Empty<Player>());

			// Each page request asks for o.Take players starting at o.Skip, and GetAll joins the
			// pages into one sequence.
			return _webClient.GetAll((o) => _webClient.Sport.Players.Get(ids, o.Skip, o.Take, cancellation));
        }

        /// <summary>
        /// Only reachable through the interface and always throws; historical data ids are not
        /// served by this provider.
        /// </summary>
        Task<IEnumerable<string>> IPlayerDataProvider.GetHistoricalPlayerDataIds(string[] playerIds, CancellationToken cancellation) => throw new System.InvalidOperationException();

        public async Task<IEnumerable<HistoricalPitcherDataResult>> GetHistoricalPitcherData(int season, IEnumerable<string> pitcherIds, IEnumerable<string> expressions, Source source, bool syncToOffline, CancellationToken cancellation = default)
        {
            // pitcherIds is used only for this emptiness check; the request below is built from
            // expressions and source, and season and syncToOffline are not read.
            if (pitcherIds.IsEmpty())
            {
                return Enumerable.Empty<HistoricalPitcherDataResult>();
            }

            // Expressions are materialized to a list for the report call, which is a single
            // request without paging.
            return await _webClient.Baseball.HistoricalPlayerData.GeneratePitcherReport(expressions.ToList(), source, cancellation);
        }

        public async Task<IEnumerable<HistoricalBatterDataResult>> GetHistoricalBatterData(int season, IEnumerable<string> batterIds, IEnumerable<string> expressions, Source source, bool syncToOffline, CancellationToken cancellation = default)
        {
            // As with the pitcher version, batterIds only gates the call and the report is built
            // from expressions and source.
            if (batterIds.IsEmpty())
            {
                return Enumerable.Empty<HistoricalBatterDataResult>();
            }

            return await _webClient.Baseball.HistoricalPlayerData.GenerateBatterReport(expressions.ToList(), source, cancellation);
        }

        public async Task<TeamRosterAndPlayerSearchResult<BaseballPlayer, BaseballTeamRoster>> SearchRostersAndPlayersByPrefix(string sportId,
            string searchTerm,
            System.DateTime? endDate = null,
            int? skipRosters = null, int? takeRosters = null,
            int? skipPlayers = null, int? takePlayers = null,
            CancellationToken cancellation = default)
        {
            // endDate?.Date keeps the day and drops the time, so a value at 15:30 is sent as
            // midnight of that day; a null end date stays null.
            var response = await _webClient.Baseball.TeamRosters.SearchRostersAndPlayersByPrefix(sportId, 
                                              searchTerm,
                                              date: endDate?.Date,
                                              skipRosters: skipRosters, 
                                              takeRosters: takeRosters, 
                                              skipPlayers: skipPlayers,
                                              takePlayers: takePlayers,
                                              cancellationToken: cancellation);
            // A failed search yields empty Players and Rosters collections rather than null or an
            // exception, so callers can enumerate both without checks.
            if (response.Failed)
            {
                return new TeamRosterAndPlayerSearchResult<BaseballPlayer, BaseballTeamRoster> 
                { 
                    Players = new(), 
                    Rosters = new()
                };
            }
            return response.Result;
        }

        public async Task<IEnumerable<GameRef>> GetPlayerGames(string playerId, CancellationToken cancellation = default)
        {
            // Only skip is passed here, so the page size is whatever the endpoint uses when take
            // is left out.
            var gamePlayers = await _webClient.GetAll((o) => _webClient.Baseball.GamePlayers.GetByPlayer(playerId: playerId, o.Skip, cancellationToken: cancellation));

            // Each game-player record is projected to its game; duplicates are not removed, so a
            // player linked to one game by several records gets that game more than once.
            return gamePlayers.Select((gp) => gp.Game).ToArray();
        }

		public Task<IEnumerable<Player>> GetPlayersWithoutRoster(bool syncToOffline, CancellationToken cancellation = default)
		{
            // syncToOffline is not read; every page comes straight from the server.
            return _webClient.GetAll((o) => _webClient.Baseball.Players.GetCurrentUserTeamPlayersWithoutRoster(skip: o.Skip, cancellationToken: cancellation));
        }

        public Task<IEnumerable<Player>> GetPlayers(IEnumerable<string> playerIds, CancellationToken cancellation = default)
        {
            // Unlike GetById there is no empty check and no take, so page size is left to the
            // endpoint.
            return _webClient.GetAll((o) => _webClient.Sport.Players.Get(playerIds, o.Skip, cancellationToken: cancellation));
        }

        public async Task<Dictionary<string, IEnumerable<Player>>> GetByExternalIds(ExternalSourceType type, string[] ids, CancellationToken cancellation = default)
        {
            var result = await _webClient.Sport.Players.GetByExternalIds(type, ids, cancellation);
            // Copies the client's key/value pairs into a new Dictionary so the caller receives the
            // concrete mutable type the signature promises.
            return result.ToDictionary(r => r.Key, r => r.Value);
        }

        public async Task<IEnumerable<BaseballPlayer>> GetUserOwnedPlayers(string sportId, string ownerTeamId, bool syncToOffline = false, CancellationToken cancellation = default)
        {
            // ownerTeamId and syncToOffline are not read; all players of the sport are fetched
            // page by page.
            var result = await _webClient.GetAll((o) => _webClient.Sport.Players.GetBySport(sportId, skip: o.Skip, cancellationToken: cancellation));

            // OfType keeps only BaseballPlayer instances, silently dropping other player kinds and
            // any null entries.
            return result.OfType<BaseballPlayer>().ToArray();
        }

        public async Task<IEnumerable<EventPlayerReport<BaseballPlayer>>> GetPitcherReport(IEnumerable<string> expressions, Source source, DataFilterMode mode, CancellationToken cancellation = default)
        {
            // Returns empty when there are no expressions, when practice mode is asked of any
            // source but Local, or when source is neither Baseball nor Local. For example,
            // Baseball with PracticeOnly returns empty, Local with PracticeOnly reaches the
            // practice endpoint, and Baseball with any other mode reaches the regular one.
            if (expressions.IsEmpty() || (source != Source.Local && mode == DataFilterMode.PracticeOnly) || (source != Source.Baseball && source != Source.Local))
            {
                return System.Array.Empty<EventPlayerReport<BaseballPlayer>>();
            }

            IEnumerable<EventPlayerReport<BaseballPlayer>> result;
            if (mode == DataFilterMode.PracticeOnly)
            {
                // The token is passed both to each page request and to GetAll itself, so
                // cancellation can also stop the paging loop between pages.
                result = await _webClient.GetAll((l) => _webClient.Baseball.PracticeEventPitcherReports.GenerateReport(expressions, source, l.Skip, l.Take, cancellation), cancellation: cancellation);
            }
            else
            {
                result = await _webClient.GetAll((l) => _webClient.Baseball.EventPitcherReports.GenerateReport(expressions, source, l.Skip, l.Take, cancellation), cancellation: cancellation);
            }

            // Fake players are removed only after all pages are joined, so the count returned can
            // be lower than the sum of page sizes.
            return result.FilterOutFakePlayers();
        }

        public async Task<IEnumerable<EventPlayerReport<BaseballPlayer>>> GetBatterReport(IEnumerable<string> expressions, Source source, DataFilterMode mode, CancellationToken cancellation = default)
        {
            // Same guard as the pitcher report: empty expressions, practice mode on a non-Local
            // source, or a source other than Baseball or Local all return an empty array without a
            // request.
            if (expressions.IsEmpty() || (source != Source.Local && mode == DataFilterMode.PracticeOnly) || (source != Source.Baseball && source != Source.Local))
            {
                return System.Array.Empty<EventPlayerReport<BaseballPlayer>>();
            }

            IEnumerable<EventPlayerReport<BaseballPlayer>> result;
            if (mode == DataFilterMode.PracticeOnly)
            {
                result = await _webClient.GetAll((l) => _webClient.Baseball.PracticeEventBatterReports.GenerateReport(expressions, source, l.Skip, l.Take, cancellation), cancellation: cancellation);
            }
            else
            {
                result = await _webClient.GetAll((l) => _webClient.Baseball.EventBatterReports.GenerateReport(expressions, source, l.Skip, l.Take, cancellation), cancellation: cancellation);
            }

            return result.FilterOutFakePlayers();
        }

        public async Task<IEnumerable<EventPlayerReport<BaseballPlayer>>> GetCatcherReport(IEnumerable<string> expressions, Source source, DataFilterMode mode, CancellationToken cancellation = default)
        {
            // Same guard and practice/regular split as the pitcher and batter reports.
            if (expressions.IsEmpty() || (source != Source.Local && mode == DataFilterMode.PracticeOnly) || (source != Source.Baseball && source != Source.Local))
            {
                return System.Array.Empty<EventPlayerReport<BaseballPlayer>>();
            }

            IEnumerable<EventPlayerReport<BaseballPlayer>> result;
            if (mode == DataFilterMode.PracticeOnly)
            {
                result = await _webClient.GetAll((l) => _webClient.Baseball.PracticeEventCatcherReports.GenerateReport(expressions, source, l.Skip, l.Take, cancellation), cancellation: cancellation);
            }
            else
            {
                // Named skip and take arguments differ only in form from the other report calls;
                // the values are the same page options.
                result = await _webClient.GetAll((l) => _webClient.Baseball.EventCatcherReports.GenerateReport(expressions, source, skip: l.Skip, take: l.Take, cancellation), cancellation: cancellation);
            }

            return result.FilterOutFakePlayers();
        }

        public async Task<IEnumerable<EventPlayerReport<BaseballPlayer>>> GetBaserunnerReport(IEnumerable<string> expressions, Source source, DataFilterMode mode, CancellationToken cancellation = default)
        {
            // Same guard as the other per-role reports, applied before any request to the
            // base-runner endpoints.
            if (expressions.IsEmpty() || (source != Source.Local && mode == DataFilterMode.PracticeOnly) || (source != Source.Baseball && source != Source.Local))
            {
                return System.Array.Empty<EventPlayerReport<BaseballPlayer>>();
            }

            IEnumerable<EventPlayerReport<BaseballPlayer>> result;
            if (mode == DataFilterMode.PracticeOnly)
            {
                result = await _webClient.GetAll((l) => _webClient.Baseball.PracticeEventBaseRunnerReports.GenerateReport(expressions, source, l.Skip, l.Take, cancellation), cancellation: cancellation);
            }
            else
            {
                result = await _webClient.GetAll((l) => _webClient.Baseball.EventBaseRunnerReports.GenerateReport(expressions, source, l.Skip, l.Take, cancellation), cancellation: cancellation);
            }

            return result.FilterOutFakePlayers();
        }

        public async Task<IEnumerable<EventPlayerReport<BaseballPlayer>>> GetFielderReport(IEnumerable<string> expressions, Source source, DataFilterMode mode, CancellationToken cancellation = default)
        {
            // Same guard as the other per-role reports; the fielder endpoints are reached only for
            // Baseball or Local sources.
            if (expressions.IsEmpty() || (source != Source.Local && mode == DataFilterMode.PracticeOnly) || (source != Source.Baseball && source != Source.Local))
            {
                return System.Array.Empty<EventPlayerReport<BaseballPlayer>>();
            }

            IEnumerable<EventPlayerReport<BaseballPlayer>> result;

            if (mode == DataFilterMode.PracticeOnly)
            {
                result = await _webClient.GetAll((l) => _webClient.Baseball.PracticeEventFielderReports.GenerateReport(expressions, source, l.Skip, l.Take, cancellation), cancellation: cancellation);
            }
            else
            {
                result = await _webClient.GetAll((l) => _webClient.Baseball.EventFielderReports.GenerateReport(expressions, source, l.Skip, l.Take, cancellation), cancellation: cancellation);
            }

            return result.FilterOutFakePlayers();
        }

        public async Task<IEnumerable<EventBoxscoreReportResult>> GenerateBoxScoreReport(IEnumerable<string> expressions, Source source, DataFilterMode mode, CancellationToken cancellation = default)
        {
            // Shares the per-role reports' guard and returns an empty array for the same
            // combinations of expressions, source and mode.
            if (expressions.IsEmpty() || (source != Source.Local && mode == DataFilterMode.PracticeOnly) || (source != Source.Baseball && source != Source.Local))
            {
                return System.Array.Empty<EventBoxscoreReportResult>();
            }

            if (mode == DataFilterMode.PracticeOnly)
            {
                var practiceResults = await _webClient.Baseball.PracticeEventBoxScoreReport.GenerateReport(expressions.ToList(), source, cancellation);
            }

            // The box score endpoint takes a list and is called once without paging; its result is
            // then stripped of fake players like the per-role reports.
            var result = await _webClient.Baseball.EventBoxScoreReport.GenerateReport(expressions.ToList(), source, cancellation);

            return result.FilterOutFakePlayers();
        }

        public async Task<IEnumerable<PlayerSearchResult>> Suggest(string sportId, SuggestPlayerType playerType, Datasource dataSource, string leagueId, string seasonId,
                                                                      string teamId,
                                                                      string searchText, int take, CancellationToken cancellation = default)
        {
            // Hitter, Pitcher and All go to the search service's player suggestion, filtered by
            // sport, league, season, team and data source. Any other player type throws.
            var response = playerType switch
            {
                SuggestPlayerType.Hitter => await _webClient.Baseball.Search.SuggestPlayers(sportId, SuggestPlayerType.Hitter, dataSource, leagueId, seasonId, teamId, searchText, take, cancellation),
                SuggestPlayerType.Pitcher => await _webClient.Baseball.Search.SuggestPlayers(sportId, SuggestPlayerType.Pitcher, dataSource, leagueId, seasonId, teamId, searchText, take, cancellation),
                SuggestPlayerType.All => await _webClient.Baseball.Search.SuggestPlayers(sportId, SuggestPlayerType.All, dataSource, leagueId, seasonId, teamId, searchText, take, cancellation),
                _ => throw new System.InvalidOperationException($"The player type {playerType} is not supported in this context")
            };

            // Only the result payload of the search response is handed back to the caller.
            return response.Result;
        }

        /// <summary>
        /// Pitchers for a season and team are read page by page, passing both skip and take from
        /// GetAll's page options.
        /// </summary>
        public Task<IEnumerable<BaseballPlayer>> GetPitchers(string seasonId, string teamId, CancellationToken cancellation = default) => _webClient.GetAll((o) => _webClient.Baseball.GamePlayers.GetPitchers(seasonId, teamId, skip: o.Skip, take: o.Take, cancellationToken: cancellation)); 
        /// <summary>
        /// Same paging pattern as GetPitchers, against the batters endpoint.
        /// </summary>
        public Task<IEnumerable<BaseballPlayer>> GetBatters(string seasonId, string teamId, CancellationToken cancellation = default) => _webClient.GetAll((o) => _webClient.Baseball.GamePlayers.GetBatters(seasonId, teamId, skip: o.Skip, take: o.Take, cancellationToken: cancellation));

		/// <summary>
		/// Sends one merge command for the two players with the chosen games and sessions, and
		/// returns the id carried in the command's result. GetMergePlayersRequestStatus below looks
		/// up a status by such a request id.
		/// </summary>
		public async Task<string> MergePlayers(string oldPlayerId, string newPlayerId, IEnumerable<string> gameIds, IEnumerable<string> sessionIds, CancellationToken cancellation = default)
		{
			// Both id sequences are materialized to lists for the command, so lazy sequences are
			// enumerated once here.
			var response = await _webClient.Baseball.MergePlayerCommands.MergePlayers(oldPlayerId, newPlayerId, gameIds.ToList(), sessionIds.ToList(), cancellation);

			return response.Result.Id;
		}

		public async Task<LanvaLix.Baseball.MergePlayer.MergePlayerStatus> GetMergePlayersRequestStatus(string requestId, CancellationToken cancellation = default)
		{
			var response = await _webClient.Baseball.MergePlayerCommands.GetMergePlayerRequestStatus(requestId, cancellation);
			// Only the status is returned; the rest of the response is dropped.
			return response.Result.Status;
		}

        /// <summary>
        /// Deleting historical player data is not supported by this provider and throws when called
        /// through the interface.
        /// </summary>
        Task IPlayerDataProvider.DeleteHistoricalPlayerData(IEnumerable<string> historicalPlayerDataIds) => throw new System.InvalidOperationException();

        protected override async Task<Response<IEnumerable<string>>> InsertCore(IEnumerable<Player> players)
        {
            // One Create call is started per player, and all run at once; they get the default
            // token, so these inserts cannot be cancelled.
            var tasks = players.Select((player) => _webClient.Sport.Players.Create(player, default)).ToArray();
            // If any create faults, this await throws and no ids are returned, though other
            // creates may already have completed on the server.
            await Task.WhenAll(tasks);

            // Reading task.Result is non-blocking because every task has finished. The ids keep
            // the order of the input players because the tasks array preserves it, and Errors is
            // always an empty list.
            return new Response<IEnumerable<string>> { Result = tasks.Select(task => task.Result.Result).ToList(), Errors = new() };
        }
      
        /// <summary>
        /// The whole batch goes to the server in a single update call and its response is returned
        /// unchanged.
        /// </summary>
        protected override Task<Response> UpdateCore(IEnumerable<Player> players) => _webClient.Sport.Players.Update(players);

        /// <summary>
        /// Deletes run concurrently, one request per id; the returned task completes when all
        /// finish and faults if any of them does.
        /// </summary>
        public Task DeleteById(IEnumerable<string> playerIds) => Task.WhenAll(playerIds.Select((playerId) => _webClient.Sport.Players.Delete(playerId)));

        /// <summary>
        /// Only meaningful for offline-created players, so the web provider throws when asked
        /// through the interface.
        /// </summary>
        bool IPlayerDataProvider.IsCreatedOfflineInSameSession(string playerId) => throw new System.InvalidOperationException();

        public Task UpdateExternalIds(ExternalSourceType type, Dictionary<string, List<ExternalSourceId>> playersToUpdate, CancellationToken cancellation = default)
        {
            // Keys are kept and each List value is exposed as IEnumerable, the shape the client's
            // update call takes.
            var playerIdsPerExternalId = playersToUpdate.ToDictionary(kvp => kvp.Key, kvp => kvp.Value.AsEnumerable());
            return _webClient.Baseball.Players.UpdateExternalIds(type, playerIdsPerExternalId, cancellation);
        }

        public async Task<string[]> GetActivePlayersIds(string[] playerIds, string teamId, System.DateTime startDate, System.DateTime endDate, CancellationToken cancellation = default)
        {
            // Both dates are rebuilt at midnight from their own year, month and day, with kind
            // Unspecified and no time-zone conversion. For example, a UTC start at 18:45 becomes
            // 00:00 of that same calendar day.
            System.DateTime startDateNoTime = new System.DateTime(startDate.Year, startDate.Month, startDate.Day, 0, 0, 0, System.DateTimeKind.Unspecified);
            System.DateTime endDateNoTime = new System.DateTime(endDate.Year, endDate.Month, endDate.Day, 0, 0, 0, System.DateTimeKind.Unspecified);

            var result = await _webClient.Baseball.TeamRosters.GetActivePlayersIds(playerIds.ToList(), teamId, startDateNoTime, endDateNoTime, cancellation);

            // The client's result is copied into an array to match the method's return type.
            return result.ToArray();
        }
    }
}
