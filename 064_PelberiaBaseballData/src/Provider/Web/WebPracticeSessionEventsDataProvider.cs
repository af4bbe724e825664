/*
 * Reads, writes and deletes practice session events through the web client, and has no Local
 * counterpart. Reads page through results with GetAll, and event numbers are made positive before
 * they are returned. Inserts go through the base class insert flow, and mixed batches go through
 * one SavePracticeSessionEvents call. If that call fails on a connection error, the session's
 * events are fetched again and matched by event number and legacy index, so the server's ids can
 * be copied onto the client entities. JSON export, asset ids, substitutions and multi-session
 * reports are also served here.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using LiteDB;
using Pelberia.Api.Commands;
using Pelberia.Api.Commands.Baseball;
using Pelberia.Baseball.Data.Provider.Local;
using Pelberia.Client;
using Pelberia.Common.Wrappers;
using Pelberia.Data.OfflineSupport;
using LanvaLix;
using LanvaLix.Baseball.Consolidated;
using LanvaLix.Baseball.Consolidated.Reports;
using LanvaLix.Baseball.Consolidated.Source;
using LanvaLix.Baseball.Practice;
using IHttpClientFactory = Pelberia.Common.Wrappers.IHttpClientFactory;

namespace Pelberia.Baseball.Data.Provider.Web
{
    internal sealed class WebPracticeSessionEventsDataProvider : WebEventsExportDataProviderBase<PracticeEventEntity>, IPracticeSessionEventDataProvider
    {
        /// <summary>
        /// Endpoint path and filter field handed to the base JSON export helper; the session id is
        /// sent under this field name.
        /// </summary>
        private const string ExternalApiPracticeEventsFilter = "/external/api/practice/events/filter";
        private const string PracticeSessionIdsFilterField = "practiceSessionIds";

        internal WebPracticeSessionEventsDataProvider(IPelberiaClient webClient, IdFactory idFactory, IHttpClientFactory httpClientFactory)
            : base(webClient, idFactory, httpClientFactory)
        {
        }
        
        /// <summary>
        /// Explicit interface member: any caller asking this provider for its Local provider gets
        /// InvalidOperationException.
        /// </summary>
        IPracticeSessionEventDataProvider IPracticeSessionEventDataProvider.Local => throw new InvalidOperationException();

        public override async Task<IEnumerable<PracticeEventEntity>> GetById(IEnumerable<string> ids, CancellationToken cancellation = default)
        {
            // An empty id list returns at once without a request.
            if (ids.IsEmpty()) return Enumerable.Empty<PracticeEventEntity>();
            // GetAll calls the loader once per page, using o.Skip as the offset; the two nulls
            // mean no progress callback and no extra options.
            IEnumerable<PracticeEventEntity> result = await _webClient.GetAll<PracticeEventEntity>(
                                                          o => _webClient.Baseball.PracticeEvents.Get(ids, o.Skip, cancellationToken: cancellation), null, null, cancellation);
            // Entities are changed in place before they are returned.
            EnsurePositiveEventNums(result);
            return result;
        }

        public async Task<IEnumerable<PracticeEventEntity>> GetBySession(string sessionId, Datasource source, CancellationToken cancellation = default)
        {
            if (sessionId.IsEmpty()) return Enumerable.Empty<PracticeEventEntity>();
            IEnumerable<PracticeEventEntity> result = await _webClient.GetAll<PracticeEventEntity>(
                                                          o => _webClient.Baseball.PracticeEvents.GetByPracticeSession(sessionId, source, skip: o.Skip, cancellationToken: cancellation), null, null, cancellation);
            EnsurePositiveEventNums(result);
            return result;
        }

        /// <summary>
        /// Turns negative event numbers positive, e.g. -7 becomes 7; an EventNumInGame of
        /// int.MinValue makes Math.Abs throw OverflowException.
        /// </summary>
        private static void EnsurePositiveEventNums(IEnumerable<PracticeEventEntity> events)
        {
            foreach (PracticeEventEntity e in events) e.EventNumInGame = Math.Abs(e.EventNumInGame);
        }

        /// <summary>
        /// Gets the events of a practice session as JSON.
        /// </summary>
        /// <param name="baseUrl">The api base url</param>
        /// <param name="sessionId">The session id</param>
        /// <param name="datasource">The datasource</param>
        /// <param name="accessToken">The access token</param>
        /// <param name="isBaseball">True for baseball, false for softball</param>
        /// <param name="cancellation">The cancellation token</param>
        /// <returns>A tuple with the article and the amount of events in it</returns>
        public Task<(string Json, int TotalRawEvents)> GetPracticeSessionEventsAsJson(string baseUrl, string sessionId, Datasource datasource, string accessToken, bool isBaseball, CancellationToken cancellation = default)
        {
            return GetEventsAsJsonFromExternalFilterAsync(baseUrl, ExternalApiPracticeEventsFilter, PracticeSessionIdsFilterField, sessionId, datasource, accessToken, isBaseball, cancellation);
        }

        public async Task<IEnumerable<string>> GetEventAssets(IEnumerable<string> sessionIds, Source source, Datasource datasource, bool asLoggedOnly = false, CancellationToken cancellation = default)
        {
            if (sessionIds.IsEmpty()) return Enumerable.Empty<string>();
            // The list is taken as the server returns it; Distinct then keeps one copy of each id.
            var result = await _webClient.Baseball.PracticeEventAssets.GetAssetIds(sessionIds, source, asLoggedOnly, cancellation);
            /*
             * Due to the way the pelberia api export the events we could get duplicated ids, so we take the distinct ones.
             */
            return result.Distinct();
        }

        protected override void FillMissingIds(PracticeEventEntity entity)
        {
            // The base fills its ids first; EventId is then generated on the client only when it
            // is null or empty, so an existing EventId is kept.
            base.FillMissingIds(entity);
            if (string.IsNullOrEmpty(entity.EventId))
                entity.EventId = _idFactory.CreateId();
        }
        
        protected override Task<Response<IEnumerable<string>>> InsertCore(IEnumerable<PracticeEventEntity> events) => _webClient.Baseball.PracticeEvents.Create(events);

        /// <summary>
        /// The base flow gets the create call and a check that is true when any entity still has no
        /// EventId.
        /// </summary>
        public override Task Insert(IEnumerable<PracticeEventEntity> entities) => Insert(entities,
            () => _webClient.Baseball.PracticeEvents.Create(entities),
            () => entities.Any(e => string.IsNullOrEmpty(e.EventId))); // Practice events rely on the session id + source + event num as unique key. The id is also filled on the client side

        /// <summary>
        /// Recovery after a failed insert: events are grouped by (session id, datasource), each
        /// group's server events are fetched, and they are matched on (EventNumInGame,
        /// LegacyEntityIndexInGame). It returns true for empty input. It returns false at the first
        /// event with no match, and events matched before that keep the server ids already copied.
        /// </summary>
        protected override async Task<bool> TryGetByUniqueKeyAfterInsertFail(IEnumerable<PracticeEventEntity> entities)
        {
            if (entities.IsEmpty()) return true;
            Dictionary<(string, Datasource), PracticeEventEntity[]> eventsToCreateBySessionId = entities //
                .GroupBy(e => (e.Session.Id, e.Datasource)) //
                .ToDictionary(g => g.Key, g => g.ToArray());
            // Every GetBySession task is started before the single await, so the per-session
            // requests overlap.
            Dictionary<(string, Datasource), Task<IEnumerable<PracticeEventEntity>>> onlineEventsBySessionId = eventsToCreateBySessionId.Keys //
                .ToDictionary(x => x, x => GetBySession(x.Item1, x.Item2));
            await Task.WhenAll(onlineEventsBySessionId.Values);
            foreach (KeyValuePair<(string, Datasource), PracticeEventEntity[]> sessionEventsToCreate in eventsToCreateBySessionId)
            {
                // The task has finished by now, so Result does not block. Server numbers were made
                // positive by GetBySession. Duplicate (num, index) pairs from the server make
                // ToDictionary throw ArgumentException.
                Dictionary<(int, int), PracticeEventEntity>
                    onlineSessionEventsByEventNum = onlineEventsBySessionId[sessionEventsToCreate.Key].Result
                        .ToDictionary(e => (e.EventNumInGame, e.LegacyEntityIndexInGame));
                // Example: client events (3,0) and (4,0) in one group, server holds only (3,0):
                // the first gets the server ids, then false is returned.
                foreach (PracticeEventEntity eventToCreate in sessionEventsToCreate.Value)
                    if (onlineSessionEventsByEventNum.TryGetValue((eventToCreate.EventNumInGame, eventToCreate.LegacyEntityIndexInGame), out PracticeEventEntity onlineEvent))
                        UpdateInsertedFromServer(eventToCreate, onlineEvent);
                    else
                        return false;
            }
            return true;
        }

        protected override void UpdateInsertedFromServer(PracticeEventEntity insertedEntity, PracticeEventEntity serverEntity)
        {
            // Only Id and EventId are copied; other fields of the client entity stay as they were.
            insertedEntity.Id = serverEntity.Id;
            insertedEntity.EventId = serverEntity.EventId;
        }

        protected override async Task<Response> UpdateCore(IEnumerable<PracticeEventEntity> entities)
        {
            // Updates are sent through Save with nothing to insert or delete, and an empty
            // Response is returned.
            await Save(Enumerable.Empty<PracticeEventEntity>(), entities, new Dictionary<string, IEnumerable<string>>());
            return new();
        }
        
        public Task DeleteById(IEnumerable<string> eventIds)
        {
            // An empty list skips the request.
            if (eventIds.IsEmpty()) return Task.CompletedTask;
            return _webClient.Baseball.PracticeEvents.Delete(eventIds);
        }

        public Task DeleteBySessionAndSource(string sessionId, Datasource source, bool? cleanChangeStore = null) => _webClient.Baseball.PracticeEvents.DeleteBySessionAndSource(sessionId, source);

        /// <summary>
        /// The game-id keys only group the ids; every value list is flattened into one DeleteById
        /// call.
        /// </summary>
        public Task Delete(IReadOnlyDictionary<string, IEnumerable<string>> eventIdsByGameId) => DeleteById(eventIdsByGameId.SelectMany(x => x.Value));

        public Task Undelete(IEnumerable<string> eventIds)
        {
            // An empty list returns without calling Restore.
            if (eventIds.IsEmpty()) return Task.CompletedTask;
            return _webClient.Baseball.PracticeEvents.Restore(eventIds);
        }

        public Task<IEnumerable<PracticeEventEntity>> GetSubstitutions(string[] sessionIds, Datasource source, CancellationToken cancellation = default)
        {
            if (sessionIds.IsEmpty())
                return Task.FromResult(Enumerable.Empty<PracticeEventEntity>());
            // Only a page loader is passed here, with no progress callback or options.
            return _webClient.GetAll<PracticeEventEntity>(o => _webClient.Baseball.PracticeEvents.GetSubstitutions(sessionIds, source, o.Skip, cancellationToken: cancellation));
        }

        public async Task Save(IEnumerable<PracticeEventEntity> eventsToInsert, IEnumerable<PracticeEventEntity> eventsToUpdate, IReadOnlyDictionary<string, IEnumerable<string>> eventsToDeleteBySessionId)
        {
            // The base overload fills missing ids and returns a flag; when it is false, the ids
            // returned by the server are ignored below.
            bool relyOnServerGeneratedIds = FillMissingIds(eventsToInsert);
            List<string> insertedIds;
            try
            {
                // One request carries the flattened delete ids, the updates and the inserts
                // together.
                insertedIds = await _webClient.Baseball.PracticeEvents.SavePracticeSessionEvents(eventsToDeleteBySessionId.SelectMany(x => x.Value),
                    eventsToUpdate, eventsToInsert);
            }
            catch (Exception ex) when (eventsToInsert.Any() && ex.IsConnectionFailed())
            {
                // This is reached only for connection failures with something to insert; if the
                // check finds the inserts on the server, Save returns quietly, otherwise the
                // original exception is rethrown.
                if (await CheckAfterInsertFail(relyOnServerGeneratedIds, eventsToInsert))
                    return;
                throw;
            }

            if (!relyOnServerGeneratedIds) return;
            // Server ids are assigned to the inserted events, and the base then refreshes them
            // from the server.
            FillIds(eventsToInsert, insertedIds);
            await UpdateInsertedFromServer(eventsToInsert);
        }

        public Task<IEnumerable<PracticeEventReportResult>> GenerateMultiSessionReport(IEnumerable<string> expressions, Source source, IEnumerable<EventType> eventTypes,
            Action<GetAllLoadProgress> statusCallback, CancellationToken cancellation = default)
        {
            // No expressions means no request and an empty result.
            if (expressions.IsEmpty()) return Task.FromResult(Enumerable.Empty<PracticeEventReportResult>());

            // ContinueOnCapturedContext is false, so paging continuations do not return to the
            // caller's context.
            GetAllOptions options = new GetAllOptions { ContinueOnCapturedContext = false };
            // The expressions and event types are copied into a list and an array on every page
            // call; o.Take sets the page size and statusCallback receives progress.
            return _webClient.GetAll<PracticeEventReportResult>(o =>
                _webClient.Baseball.MultiSessionReports.GenerateReport(expressions.ToList(), source, eventTypes.ToArray(), o.Skip, o.Take, cancellation),
                statusCallback, options, cancellation);
        }
    }
}
