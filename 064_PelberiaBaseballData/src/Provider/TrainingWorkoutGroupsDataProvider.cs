/*
 * Routes practice-session workout-group reads and writes through a base class that holds a web
 * provider, a local provider and a change store. Reads by session give the base Query a check that
 * all requested sessions are synced offline, plus a step that writes eligible web results into the
 * permanent store. Reads by id give neither. Inserts, updates and deletes pass both web and local
 * delegates, tied to each group's session through GetParentId. Undelete runs online only.
 */
using JetBrains.Annotations;
using Pelberia.Baseball.Model;
using Pelberia.Data.OfflineSupport;
using LanvaLix.Baseball.Practice;

namespace Pelberia.Baseball.Data.Provider;

internal sealed class TrainingWorkoutGroupsDataProvider
    : AggRootChildDataProviderBase<TrainingWorkoutGroup, ITrainingWorkoutGroupDataProvider>,
        ITrainingWorkoutGroupDataProvider
{
    /// <summary>
    /// Permanent offline store that only GetBySession writes to, with web results.
    /// </summary>
    private readonly IPermanentStore<TrainingWorkoutGroup> _store;

    internal TrainingWorkoutGroupsDataProvider(
        IOfflineSupportDataProviderContext context,
        ITrainingWorkoutGroupDataProvider webProvider,
        ITrainingWorkoutGroupDataProvider localProvider,
        [NotNull] IPermanentStore<TrainingWorkoutGroup> store,
        [NotNull] IChangesStore<TrainingWorkoutGroup> changesStore)
        : base(context, webProvider, localProvider, changesStore)
    {
        _store = store;
    }

    protected override (string, AggregateRootType) GetParentId(
        TrainingWorkoutGroup child)
    {
        // Each group's parent aggregate is its practice session, so changes to a group are grouped
        // under that session's id.
        return (child.Session.Id, AggregateRootType.PracticeSession);
    }

    public Task<IEnumerable<TrainingWorkoutGroup>> GetBySession(
        IEnumerable<string> sessionIds, CancellationToken cancellation = default)
    {
        return Query(
            p => p.GetBySession(sessionIds, cancellation),
            () => _context.AllSessionsSyncedToOffline(sessionIds),
            webGroups =>
                _store.RefreshAsync(
                    webGroups.Where(
                        g => _context.ShoudSyncToOffline(
                            g.Session.Id, AggregateRootType.PracticeSession))),
            cancellation,
            nameof(GetBySession));
    }

    public Task<IEnumerable<TrainingWorkoutGroup>> GetById(
        IEnumerable<string> ids, CancellationToken cancellation = default)
    {
        return Query(
            p => p.GetById(ids, cancellation),
            () => false,
            null,
            cancellation,
            nameof(GetById));
    }

    public Task Insert(
        IEnumerable<TrainingWorkoutGroup> groups)
    {
        return Insert(groups, Web.Insert, Local.Insert);
    }

    public Task Update(
        IEnumerable<TrainingWorkoutGroup> groups)
    {
        return Update(groups, Web.Update, Local.Update);
    }

    /// <summary>
    /// Explicit interface implementation, callable only through ITrainingWorkoutGroupDataProvider;
    /// unlike Delete it passes null as the second delegate to Execute.
    /// </summary>
    Task ITrainingWorkoutGroupDataProvider.DeleteById(
        IEnumerable<string> groupIds)
    {
        return Execute(
            p => p.DeleteById(groupIds),
            null,
            nameof(ITrainingWorkoutGroupDataProvider.DeleteById));
    }

    public async Task DeleteBySession(
        IEnumerable<string> sessionIds, bool cleanChangeStore)
    {
        if (cleanChangeStore)
        {
            await Execute(
                p => p.DeleteBySession(sessionIds, cleanChangeStore),
                null,
                nameof(DeleteBySession));
        }
        else
        {
            var groups =
                await GetBySession(sessionIds);
            // Example: groups g1 and g2 in session s1 and g3 in s2 become {s1: [g1, g2], s2:
            // [g3]}; sessions with no groups get no entry.
            await Delete(
                groups
                    .GroupBy(g => g.Session.Id)
                    .ToDictionary(
                        g => g.Key,
                        g => g.Select(gr => gr.Id)));
        }
    }

    public Task Delete(
        IReadOnlyDictionary<string, IEnumerable<string>>
            groupIdsBySessionId)
    {
        // Each session key becomes a (sessionId, PracticeSession) pair, matching the parent
        // identity that GetParentId produces for the same groups.
        return Delete(
            groupIdsBySessionId.ToDictionary(
                x => (x.Key, AggregateRootType.PracticeSession),
                x => x.Value), Web.DeleteById, Local.DeleteById);
    }

    public Task Undelete(IEnumerable<string> groupIds)
    {
        // Undelete is exclusively supported in the online mode.
        return
            ExecuteOnlineOnly(
                () => Web.Undelete(groupIds),
                nameof(Undelete));
    }
}
