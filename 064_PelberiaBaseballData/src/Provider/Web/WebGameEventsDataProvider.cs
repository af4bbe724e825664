/*
 * Reads, writes and deletes baseball game events through the web client's consolidated-events
 * endpoints, and exports a game's events as JSON through an external filter endpoint. Paged reads
 * go through GetAll, which supplies the skip offset for each page, and every event read by id or
 * by game has its EventNumInGame made non-negative before it is returned. Writes go through Save,
 * which fills missing ids and then sends deletes, updates and inserts in one request. If that
 * request fails on a connection error while inserting, the base class decides whether the insert
 * landed. The base Insert and update entry points throw, so callers must use the overloads that
 * take noQaMode.
 */
using Humanizer;
using Pelberia.Api.Commands.Baseball;
using Pelberia.Client;
using Pelberia.Common.Wrappers;
using Pelberia.Data.OfflineSupport;
using LanvaLix;
using LanvaLix.Baseball.Consolidated;
using LanvaLix.Baseball.Consolidated.Reports;
using LanvaLix.Baseball.Consolidated.Source;
using LanvaLix.Operations;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading;
using System.Threading.Tasks;
using IHttpClientFactory = Pelberia.Common.Wrappers.IHttpClientFactory;

namespace Pelberia.Baseball.Data.Provider.Web
{
    internal sealed partial class WebGameEventsDataProvider : WebEventsExportDataProviderBase<BaseballEventEntity>, IGameEventDataProvider
    {
        /// <summary>
        /// GetGameEventsAsJson passes this path and filter field to the base export helper, so the
        /// requested game id is sent as the gameIds filter value.
        /// </summary>
        private const string ExternalApiEventsFilter = "/external/api/events/filter";
        private const string GameIdsFilterField = "gameIds";

        internal WebGameEventsDataProvider(
            Client.ISynergyClient webClient,
            IdFactory idFactory,
            IHttpClientFactory httpClientFactory)
            : base(
                  webClient,
                  idFactory,
                  httpClientFactory)
        {
        }

        /// <summary>
        /// There is no local counterpart here: reading Local always throws.
        /// </summary>
        IGameEventDataProvider IGameEventDataProvider.Local
        {
            get
            {
                throw new InvalidOperationException();
            }
        }

        /// <summary>
        /// An empty id list returns at once without any server request. Otherwise GetAll calls Get
        /// once per page, passing that page's skip offset.
        /// </summary>
        public override async Task<IEnumerable<BaseballEventEntity>> GetById(IEnumerable<string> ids, CancellationToken cancellation = default)
        {
            if (ids.IsEmpty())
            {
                return Enumerable.Empty<BaseballEventEntity>();
            }

            var result = await _webClient.GetAll(
                o => _webClient.Baseball.ConsolidatedEvents.Get(ids, o.Skip, cancellationToken: cancellation),
                statusCallback: null,
                options: null,
                cancellation);

            // This changes the returned entities in place rather than copying them.
            EnsurePositiveEventNums(result);
            return result;
        }

        public async Task<IEnumerable<BaseballEventEntity>> GetByGame(
            string gameId,
            Datasource source,
            bool ignoreUserScopes = false,
            CancellationToken cancellation = default)
        {
            // ignoreUserScopes picks the public endpoint; otherwise the user-scoped endpoint is
            // used. Both are paged the same way.
            var result = ignoreUserScopes
                ? await _webClient.GetAll(
                    o => _webClient.Baseball.ConsolidatedEvents.GetPublicByGame(
                        gameId,
                        source,
                        skip: o.Skip,
                        cancellationToken: cancellation),
                    statusCallback: null,
                    options: null,
                    cancellation)
                : await _webClient.GetAll(
                    o => _webClient.Baseball.ConsolidatedEvents.GetByGame(
                        gameId,
                        source,
                        skip: o.Skip,
                        cancellationToken: cancellation),
                    statusCallback: null,
                    options: null,
                    cancellation);

            EnsurePositiveEventNums(result);
            return result;
        }

        /// <summary>
        /// Math.Abs turns -12 into 12 and leaves 0 and positive numbers unchanged. For int.MinValue
        /// it throws OverflowException.
        /// </summary>
        private static void EnsurePositiveEventNums(IEnumerable<BaseballEventEntity> events)
        {
            foreach (var e in events)
            {
                e.EventNumInGame = System.Math.Abs(e.EventNumInGame);
            }
        }

        /// <summary>
        /// Builds no query itself. It forwards this provider's endpoint path and filter field to
        /// the shared base helper, which returns the JSON together with the raw event count.
        /// </summary>
        public Task<(string Json, int TotalRawEvents)> GetGameEventsAsJson(
            string baseUrl,
            string gameId,
            Datasource datasource,
            string accessToken,
            bool isBaseball,
            CancellationToken cancellation = default)
        {
            return GetEventsAsJsonFromExternalFilterAsync(
                baseUrl,
                ExternalApiEventsFilter,
                GameIdsFilterField,
                gameId,
                datasource,
                accessToken,
                isBaseball,
                cancellation);
        }

        /// <summary>
        /// Empty input short-circuits to an empty result. Distinct drops asset ids that the server
        /// returns more than once, for example an asset shared by two of the requested games.
        /// </summary>
        public async Task<IEnumerable<string>> GetEventAssets(
            IEnumerable<string> gameIds,
            LanvaLix.Source source,
            Datasource datasource,
            bool asLoggedOnly = false,
            CancellationToken cancellation = default)
        {
            if (gameIds.IsEmpty())
            {
                return Enumerable.Empty<string>();
            }

            var result = await _webClient.Baseball.EventsAssets.GetAssetIds(gameIds, source, asLoggedOnly, cancellation);
            return result.Distinct();
        }

        /// <summary>
        /// Each page request rebuilds the expression list and event-type array and passes skip and
        /// take from GetAll. statusCallback receives the load progress, and continuations do not
        /// resume on the captured context.
        /// </summary>
        public Task<IEnumerable<EventReportResult>> GenerateMultiGameReport(
            IEnumerable<string> expressions,
            LanvaLix.Source source,
            IEnumerable<EventType> eventTypes,
            Action<GetAllLoadProgress> statusCallback,
            CancellationToken cancellation = default)
        {
            if (expressions.IsEmpty())
            {
                return Task.FromResult(Enumerable.Empty<EventReportResult>());
            }

            return _webClient.GetAll(
                o => _webClient.Baseball.MultiGameReports.GenerateReport(
                    expressions.ToList(),
                    source,
                    eventTypes.ToArray(),
                    o.Skip,
                    o.Take,
                    cancellation),
                statusCallback,
                new GetAllOptions
                {
                    ContinueOnCapturedContext = false
                },
                cancellation: cancellation);
        }

        /// <summary>
        /// The base ids are filled first. EventId is generated only when it is null or empty, so an
        /// existing EventId is kept.
        /// </summary>
        protected override void FillMissingIds(BaseballEventEntity entity)
        {
            base.FillMissingIds(entity);

            if (string.IsNullOrEmpty(entity.EventId))
            {
                entity.EventId = _idFactory.CreateId();
            }
        }

        #region Insert

        /// <summary>
        /// Throws so that no insert can bypass the noQaMode overload.
        /// </summary>
        protected override Task<LanvaLix.Response<IEnumerable<string>>> InsertCore(IEnumerable<BaseballEventEntity> entities)
        {
            throw new InvalidOperationException();
        }

        public override Task Insert(
            IEnumerable<BaseballEventEntity> entities)
        {
            throw new InvalidOperationException("Use Insert with noQaMode instead.");
        }

        /// <summary>
        /// The readAfterInsert delegate returns true while any event still lacks an EventId. It is
        /// evaluated only when invoked, so it sees EventIds as they stand at that moment.
        /// </summary>
        public Task Insert(
            IEnumerable<BaseballEventEntity> events,
            bool noQaMode)
        {
            return Insert(
                events,
                () => _webClient.Baseball.ConsolidatedEvents.Create(
                    events,
                    noQaMode),
                readAfterInsert: () => events.Any(e => string.IsNullOrEmpty(e.EventId)));
        }
        #endregion

        #region Save

        /// <summary>
        /// Groups the pending events by (game id, datasource) and fetches each group's server
        /// events concurrently. It then matches on (EventNumInGame, LegacyEntityIndexInGame). For
        /// example, with pending events numbered 3 and 4 and only 3 on the server, event 3 gets the
        /// server ids and the method returns false at event 4. Ids copied before the miss stay
        /// applied.
        /// </summary>
        protected override async Task<bool> TryGetByUniqueKeyAfterInsertFail(IEnumerable<BaseballEventEntity> entities)
        {
            if (entities.IsEmpty()) return true;

            var eventsToCreateByGameId = entities
                .GroupBy(e => (e.Game.Id, e.Datasource))
                .ToDictionary(g => g.Key, g => g.ToArray());

            var onlineEventsByGameId = eventsToCreateByGameId
                .Keys
                .ToDictionary(
                    x => x,
                    x => GetByGame(x.Id, x.Datasource));

            // Every fetch has completed before .Result is read below, so reading Result does not
            // block.
            await Task.WhenAll(onlineEventsByGameId.Values);

            foreach (var gameEventsToCreate in eventsToCreateByGameId)
            {
                // ToDictionary throws ArgumentException if the server returns two events with the
                // same number and index.
                var onlineGameEventsByEventNum = onlineEventsByGameId[gameEventsToCreate.Key]
                    .Result
                    .ToDictionary(e => (e.EventNumInGame, e.LegacyEntityIndexInGame));

                foreach (var eventToCreate in gameEventsToCreate.Value)
                {
                    if (onlineGameEventsByEventNum.TryGetValue(
                        (eventToCreate.EventNumInGame, eventToCreate.LegacyEntityIndexInGame),
                        out var onlineEvent))
                    {
                        UpdateInsertedFromServer(eventToCreate, onlineEvent);
                    }
                    else
                    {
                        return false;
                    }
                }
            }

            return true;
        }

        public async Task Save(
            IEnumerable<BaseballEventEntity> eventsToInsert,
            IEnumerable<BaseballEventEntity> eventsToUpdate,
            IReadOnlyDictionary<string, IEnumerable<string>> eventsToDeleteByGameId,
            bool noQaMode,
            LoggingPhase phase = LoggingPhase.Unknown)
        {
            // This flag decides both the recovery path on failure and whether ids returned by the
            // server are applied after a successful save.
            bool relyOnServerGeneratedIds = FillMissingIds(eventsToInsert);
            List<string> insertedIds;
            try
            {
                // Delete ids from all games are flattened into one list. Deletes, updates and
                // inserts then go in a single request.
                insertedIds = await _webClient.Baseball.ConsolidatedEvents.SaveGameEvents(
                    eventsToDeleteByGameId.SelectMany(x => x.Value), eventsToUpdate, eventsToInsert, noQaMode);
            }
            catch (Exception ex) when (eventsToInsert.Any() && ex.IsConnectionFailed())
            {
                // Only connection failures that happen while there are inserts reach this point;
                // other exceptions propagate unchanged. A confirmed insert ends the save quietly.
                // Otherwise the bare throw rethrows the original exception with its stack.
                if (await CheckAfterInsertFail(relyOnServerGeneratedIds, eventsToInsert))
                    return;
                throw;
            }

            // When the flag is false, the ids returned by the server are ignored.
            if (!relyOnServerGeneratedIds) return;
            // Assigns the returned ids to the inserted entities, then refreshes those entities
            // from the server.
            FillIds(eventsToInsert, insertedIds);
            await UpdateInsertedFromServer(eventsToInsert);
        }

        /// <summary>
        /// Only Id and EventId are copied from the server entity. All other local fields are left
        /// as they were.
        /// </summary>
        protected override void UpdateInsertedFromServer(
            BaseballEventEntity insertedEntity,
            BaseballEventEntity serverEntity)
        {
            insertedEntity.Id = serverEntity.Id;
            insertedEntity.EventId = serverEntity.EventId;
        }

        #endregion Insert

        #region Update

        protected override Task<LanvaLix.Response> UpdateCore(IEnumerable<BaseballEventEntity> entities)
        {
            throw new InvalidOperationException();
        }

        /// <summary>
        /// This is Save with no inserts and no deletes, so the connection-failure recovery there
        /// never runs for an update.
        /// </summary>
        public Task Update(
            IEnumerable<BaseballEventEntity> events,
            bool noQaMode,
            LoggingPhase phase = LoggingPhase.Unknown)
        {
            return Save(
                eventsToInsert: Enumerable.Empty<BaseballEventEntity>(),
                events,
                eventsToDeleteByGameId: new Dictionary<string, IEnumerable<string>>(),
                noQaMode,
                phase);
        }

        #endregion Update

        #region Delete

        /// <summary>
        /// Sends one Delete request per id, all at once. Duplicate ids are sent twice, and the
        /// returned task faults if any request fails.
        /// </summary>
        public Task DeleteById(IEnumerable<string> eventIds, bool noQaMode)
        {
            if (eventIds.IsEmpty()) return Task.CompletedTask;
            return Task.WhenAll(eventIds.Select(eventId => _webClient.Baseball.ConsolidatedEvents.Delete(eventId, noQaMode)));
        }

        public Task DeleteByGameAndSource(string gameId, Datasource source, bool? cleanChangeStore = null)
        {
            return _webClient.Baseball.ConsolidatedEvents.DeleteByGameAndSource(gameId, source);
        }

        public Task Delete(
            IReadOnlyDictionary<string, IEnumerable<string>> eventIdsByGameId,
            bool noQaMode)
        {
            // The game grouping is discarded and all ids are deleted individually through
            // DeleteById.
            return DeleteById(eventIdsByGameId.SelectMany(x => x.Value), noQaMode);
        }

        public Task Undelete(IEnumerable<string> eventIds)
        {
            // All ids go to the server in one Restore call. An empty list sends nothing.
            if (eventIds.IsEmpty()) return Task.CompletedTask;
            return _webClient.Baseball.ConsolidatedEvents.Restore(eventIds);
        }
        #endregion Delete
    }
}
