/*
 * Serves practice events from the offline store on top of the generic child-data provider, using
 * its _store and _idFactory. Id and session lookups query the store and call UpdateUtcDates on the
 * result before returning it. GetEventAssets flattens each event's video tracks into distinct
 * asset ids. Save applies deletes, then updates, then inserts, awaiting each before the next. The
 * JSON export and multi-session report do no store work and return empty results, and undelete
 * throws.
 */
using Pelberia.Data.OfflineSupport;
using LanvaLix;
using LanvaLix.Baseball.Consolidated.Reports;
using LanvaLix.Baseball.Consolidated.Source;
using LanvaLix.Baseball.Practice;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;


namespace Pelberia.Baseball.Data.Provider.Local
{
    using BaseProvider = LocalAggRootChildDataProvider<PracticeEventEntity>;

    internal sealed class LocalPracticeSessionEventsDataProvider
        : BaseProvider, IPracticeSessionEventDataProvider
    {
        internal LocalPracticeSessionEventsDataProvider(
            IPermanentStore<PracticeEventEntity> store,
            IChangesStore<PracticeEventEntity> changeStore,
            IdFactory idFactory)
            : base(store, changeStore, idFactory)
        {
        }

        IPracticeSessionEventDataProvider IPracticeSessionEventDataProvider.Local => this;

        public async Task<IEnumerable<PracticeEventEntity>> GetById(
            IEnumerable<string> ids, CancellationToken cancellation = default)
        {
            if (ids.IsEmpty())
            {
                return Enumerable.Empty<PracticeEventEntity>();
            }
            IEnumerable<PracticeEventEntity>? result =
                await _store.QueryAsync(e => ids.Contains(e.Id), cancellation);

            // UpdateUtcDates is applied here and in GetBySession, so both lookups return the
            // sequence only after that step.
            result.UpdateUtcDates();
            return result;
        }

        public async Task<IEnumerable<PracticeEventEntity>> GetBySession(string sessionId, Datasource source,
            CancellationToken cancellation = default)
        {
            // No empty check is needed here because a single session id and a datasource must both
            // match.
            IEnumerable<PracticeEventEntity>? result = await
                _store.QueryAsync(a => a.Session.Id == sessionId && a.Datasource == source, cancellation);
            result.UpdateUtcDates();
            return result;
        }

        public Task<(string, int)> GetPracticeSessionEventsAsJson(
            string baseUrl, string sessionId, Datasource datasource,
            string accessToken, bool isBaseball, CancellationToken cancellation = default)
        {
            // baseUrl, accessToken and the other arguments are unused, and the result is always an
            // empty string with a count of 0.
            return Task.FromResult((string.Empty, 0));
        }

        public async Task<IEnumerable<string>> GetEventAssets(IEnumerable<string> sessionIds,
            Source source, Datasource datasource, bool asLoggedOnly = false,
            CancellationToken cancellation = default)
        {
            if (sessionIds.IsEmpty())
            {
                return Enumerable.Empty<string>();
            }
            // Session is tested for null before Session.Id is read, so events without a session
            // are skipped instead of throwing.
            IEnumerable<PracticeEventEntity>? events = await _store.QueryAsync(
                e => e.Datasource == datasource && e.Session != null && sessionIds.Contains(e.Session.Id),
                cancellation);
            // Example: an event has one as-logged track whose segments carry asset ids "a" and
            // "a", and a second track with "b". With asLoggedOnly true the result is ["a"], with
            // false it is ["a","b"]. Null groups, tracks, segments and null or empty ids are
            // dropped along the way.
            return events
                .Select(e => e.VideoGroup)
                .SelectMany(g => g?.VideoTracks ?? Enumerable.Empty<VideoTrack>())
                .Where(t => !asLoggedOnly || t?.IsAsLogged() == true)
                .SelectMany(t => t?.Segments ?? Enumerable.Empty<VideoTrackSegment>())
                .Select(s => s?.Video?.AngleVideoId)
                .Where(assetId => !string.IsNullOrEmpty(assetId))
                .Distinct();
        }

        protected override void Prepare(IEnumerable<PracticeEventEntity> events)
        {
            base.Prepare(events);
            foreach (PracticeEventEntity? e in events)
            {
                // EventId is filled only when it is missing or empty, after the base preparation
                // has run, so an existing EventId is kept.
                if (string.IsNullOrEmpty(e.EventId))
                {
                    e.EventId = _idFactory.CreateId();
                }
            }
        }

        public Task DeleteBySessionAndSource(
            string sessionId, Datasource source, bool? cleanChangeStore = null)
        {
            // A null cleanChangeStore becomes false, and the single session id is wrapped in an
            // array for DeleteByParent.
            return DeleteByParent(new[] { sessionId }, cleanChangeStore.GetValueOrDefault(),
                () => GetBySession(sessionId, source), e => e.Session.Id == sessionId && e.Datasource == source);
        }

        /// <summary>
        /// The dictionary keys are ignored, and every id list is flattened into one DeleteById
        /// call.
        /// </summary>
        public Task Delete(IReadOnlyDictionary<string, IEnumerable<string>> eventIdsByGameId)

            => DeleteById(eventIdsByGameId.SelectMany(x => x.Value));

        /// <summary>
        /// Calling this through the interface always throws InvalidOperationException.
        /// </summary>
        Task IPracticeSessionEventDataProvider.Undelete(IEnumerable<string> eventIds)
            => throw new InvalidOperationException();

        public Task<IEnumerable<PracticeEventEntity>> GetSubstitutions(
            string[] sessionIds, Datasource source,
            CancellationToken cancellation = default)
        {
            // Substitutions without an ActionPlayer or without a session are excluded.
            return _store.QueryAsync(e => e.EventType == EventType.Substitution &&
                e.ActionPlayer != null && e.Session != null && sessionIds.Contains(e.Session.Id) && e.Datasource == source, cancellation);
        }

        public async Task Save(IEnumerable<PracticeEventEntity> eventsToInsert,
            IEnumerable<PracticeEventEntity> eventsToUpdate,
            IReadOnlyDictionary<string, IEnumerable<string>> eventsToDeleteBySessionId)
        {
            await Delete(eventsToDeleteBySessionId);
            await Update(eventsToUpdate);
            await Insert(eventsToInsert);
        }

        public Task<IEnumerable<PracticeEventReportResult>> GenerateMultiSessionReport(
            IEnumerable<string> expressions,
            Source source,
            IEnumerable<EventType> eventTypes,
            Action<Client.GetAllLoadProgress>? statusCallback,
            CancellationToken cancellation = default)
        {
            // statusCallback is never invoked, and the result is always empty.
            return Task.FromResult(Enumerable.Empty<PracticeEventReportResult>());
        }
    }
}
