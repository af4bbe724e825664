/*
 * Routes practice-session reads and writes between a web provider and a local provider through the
 * offline-support base class, which also receives a changes store. Each query gives the base three
 * things: a call to apply to a provider, a condition lambda, and an optional callback that
 * receives the web results. GetByIds uses that callback to copy sessions into the permanent store.
 * Inserts, updates and deletes pass matching web and local methods to the base, while Undelete
 * works online only.
 */
using Pelberia.Baseball.Model;
using Pelberia.Data.OfflineSupport;
using LanvaLix.Baseball.Practice;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Pelberia.Baseball.Data.Provider;

public class PracticeSessionsDataProvider : AggRootChildDataProviderBase<PracticeSession, IPracticeSessionDataProvider>, IPracticeSessionDataProvider
{
    /// <summary>
    /// Permanent store that GetByIds refreshes with sessions returned from the web; no other member
    /// of this class touches it.
    /// </summary>
    private readonly IPermanentStore<PracticeSession> _store;

    protected internal PracticeSessionsDataProvider(IOfflineSupportDataProviderContext context,
        IPracticeSessionDataProvider webPracticeSessions, 
        IPracticeSessionDataProvider localPracticeSessions,
        IPermanentStore<PracticeSession> store,
        IChangesStore<PracticeSession> changesStore) : base(context, webPracticeSessions, localPracticeSessions, changesStore)
    {
        _store = store;
    }

    /// <summary>
    /// Hides the base Web property with a public one of the same provider type, so callers can
    /// reach the web provider directly.
    /// </summary>
    public new IPracticeSessionDataProvider Web => base.Web;

    /// <summary>
    /// A practice session is its own aggregate root, so its parent key is the session's own Id
    /// paired with the PracticeSession root type.
    /// </summary>
    protected override (string, AggregateRootType) GetParentId(PracticeSession child) => (child.Id, AggregateRootType.PracticeSession);

    /// <summary>
    /// Answers true for every root and any set of change types.
    /// </summary>
    protected override bool ShouldSave(string rootId, AggregateRootType rootType, IEnumerable<ChangeType> operations) => true;

    public Task<IEnumerable<PracticeSession>> GetByIds(string[] practiceSessionIds,
        bool? syncOffline = null,
        CancellationToken cancellation = default)
    {
        // The condition handed to the base holds only when the context reports that all requested
        // ids are synced to offline.
        return Query(p => p.GetByIds(practiceSessionIds, syncOffline, cancellation),
            () => _context.AllSessionsSyncedToOffline(practiceSessionIds),
            async webSessions =>
            {
                // The syncOffline flag chooses what gets stored: true refreshes the store with all
                // web sessions, null keeps only those the context marks for offline sync, and
                // false skips the store. For example, with null and three returned sessions of
                // which one is marked, only that one is refreshed.
                if(syncOffline == true)
                    await _store.RefreshAsync(webSessions);
                else if(syncOffline == null)
                    await _store.RefreshAsync(webSessions.Where(session => _context.ShoudSyncToOffline(session.Id, AggregateRootType.PracticeSession)));
            },
            cancellation);
    }

    public Task<IEnumerable<PracticeSession>> GetAll(CancellationToken cancellation = default)
    {
        return Query(p => p.GetAll(cancellation), 
            () => true, 
            null,
            cancellation);
    }


    public Task<IEnumerable<PracticeSession>> SearchForDuplicatePracticeSessions(PracticeSession session, CancellationToken cancellation = default)
    {
        return Query(p => p.SearchForDuplicatePracticeSessions(session, cancellation),
            () => false,
            null,
            cancellation);
    }

    public virtual Task Insert(IEnumerable<PracticeSession> sessions) => Insert(sessions, Web.Insert, Local.Insert);

    public virtual Task Update(IEnumerable<PracticeSession> sessions) => Update(sessions, Web.Update, Local.Update);

    /// <summary>
    /// Each id becomes a key of (id, PracticeSession) mapped to a one-item sequence holding that
    /// id, so a repeated id makes ToDictionary throw ArgumentException. The web delete is called
    /// with false and the local delete with true for the changes-store flag.
    /// </summary>
    public virtual Task DeleteById(IEnumerable<string> sessionIds, bool cleanChangesStore)
        => Delete(
            sessionIds.ToDictionary(sessionId => (sessionId, AggregateRootType.PracticeSession), gameId => new[] { gameId }.AsEnumerable()),
            x => Web.DeleteById(x, false),
            x => Local.DeleteById(x, true));

    public Task Undelete(IEnumerable<string> gameIds) => ExecuteOnlineOnly(() => Web.Undelete(gameIds));

    public bool IsCreatedOfflineInSameSession(string gameId)
    {
        // This can only be answered while offline, by the local provider; when online it throws
        // InvalidOperationException.
        if (IsOffline)
        {
            return Local.IsCreatedOfflineInSameSession(gameId);
        }
        else
            throw new InvalidOperationException();
    }
}
