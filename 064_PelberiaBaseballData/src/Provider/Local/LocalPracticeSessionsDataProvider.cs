/*
 * Serves practice sessions from the permanent store and change store inherited from
 * LocalDataProviderBase. Both reads pass the queried sessions to the time zones provider's
 * UpdateUtcDates before returning them. Deletion removes sessions from the store and, on request,
 * also drops their recorded changes from the change store. Duplicate search throws
 * NotSupportedException.
 */
using Pelberia.Baseball.Data;
using Pelberia.Common;
using Pelberia.Data;
using Pelberia.Data.OfflineSupport;
using LanvaLix;
using LanvaLix.Baseball.Practice;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Pelberia.Baseball.Data.Provider.Local
{
    internal sealed class LocalPracticeSessionsDataProvider : LocalDataProviderBase<PracticeSession>, IPracticeSessionDataProvider
    {
        private readonly ITimeZonesProvider _timeZonesProvider;

        internal LocalPracticeSessionsDataProvider(IPermanentStore<PracticeSession> store,
                                                   IChangesStore<PracticeSession> changeStore,
                                                   IdFactory idFactory,
                                                   ITimeZonesProvider timeZonesProvider)
            : base(store, changeStore, idFactory)
        {
            _timeZonesProvider = timeZonesProvider;
        }

        /// <summary>
        /// The local view of this provider is the provider itself.
        /// </summary>
        IPracticeSessionDataProvider IPracticeSessionDataProvider.Local => this;

        public async Task<IEnumerable<PracticeSession>> GetByIds(string[] practiceSessionIds, bool? syncOffline = default, CancellationToken cancellation = default)
        {
            // An empty id array returns an empty result without querying the store.
            if (practiceSessionIds.IsEmpty())
            {
                return [];
            }

            var result = await _store.QueryAsync(s => practiceSessionIds.Contains(s.Id), cancellation);
            // UpdateUtcDates receives the queried sessions before they are returned, and GetAll
            // does the same, so both reads hand out sessions only after that call.
            _timeZonesProvider.UpdateUtcDates(result);
            return result;
        }

        public async Task<IEnumerable<PracticeSession>> GetAll(CancellationToken cancellation = default)
        {
            var result = await _store.QueryAsync(null, cancellation);
            _timeZonesProvider.UpdateUtcDates(result);
            return result;
        }

        public Task<IEnumerable<PracticeSession>> SearchForDuplicatePracticeSessions(PracticeSession session, CancellationToken cancellation = default) => throw new NotSupportedException();

        public Task DeleteById(IEnumerable<string> sessionIds, bool cleanChangesStore)
        {
            // An empty id set returns at once, so neither store is touched.
            if (sessionIds.IsEmpty()) { return Task.CompletedTask; }

            // Both removals run before the completed task is returned, so the work is already done
            // when the caller gets the task.
            _store.Remove(sessionIds);
            if (cleanChangesStore)
            {
                // A change is dropped when its entity's id or its ChangedEntityId is among the
                // ids. The null check lets changes with no entity attached still be matched by
                // ChangedEntityId alone.
                _changeStore.DropChanges(ch => (ch.Entity != null && sessionIds.Contains(ch.Entity.Id)) || sessionIds.Contains(ch.ChangedEntityId));
            }

            return Task.CompletedTask;
        }
    }
}
