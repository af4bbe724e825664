/*
 * Filters batches of child inserts, updates and deletes down to the aggregate roots that are
 * allowed to save, then sends them through a caller-supplied callback based on connectivity. Save
 * pairs each child or delete key with its root via GetParentId, keeps the roots that pass
 * ShouldSave, and drops children of any other root. Online, it writes to the web and then mirrors
 * to local storage only the roots the context flags for offline sync. Offline, it writes locally,
 * marks the roots ready for sync and records the changes in the change store.
 */
using Pelberia.Baseball.Model;
using Pelberia.Data.OfflineSupport;

namespace Pelberia.Baseball.Data.Provider;

public abstract class AggRootChildDataProviderBase<TChild, TDataProvider>(
    IOfflineSupportDataProviderContext context,
    TDataProvider webProvider,
    TDataProvider localProvider,
    IChangesStore<TChild> changeStore)
    : OfflineSupportDataProviderBase<TDataProvider>(context, webProvider, localProvider)
{
    /// <summary>
    /// Receives inserted children, updated children and deleted ids from offline saves; Save uses
    /// it only in the offline branch.
    /// </summary>
    protected readonly IChangesStore<TChild> _changeStore = changeStore;

    /// <summary>
    /// By default a root qualifies only with a non-empty id that the context reports as existing;
    /// the operations are ignored here but remain available to overrides.
    /// </summary>
    protected virtual bool ShouldSave(string rootId, AggregateRootType rootType, IEnumerable<ChangeType> operations)
        => !String.IsNullOrEmpty(rootId) && _context.AggregateRootExists(rootId, rootType);
    protected abstract (string, AggregateRootType) GetParentId(TChild child);

    protected async Task Save(
        IEnumerable<TChild>? childrenToInsert,
        IEnumerable<TChild>? childrenToUpdate,
        IReadOnlyDictionary<(string rootId, AggregateRootType rootType), IEnumerable<string>>? childrenToDeleteIdsByParentId,
        Func<OfflineDataMode, IEnumerable<TChild>, IEnumerable<TChild>, IReadOnlyDictionary<(string rootId, AggregateRootType rootType), IEnumerable<string>>, Task> saveCallback)
    {
        // Null batches become empty so that the pairing and grouping below work for any mix of the
        // three operations.
        childrenToInsert ??= [];
        childrenToUpdate ??= [];
        childrenToDeleteIdsByParentId ??= new Dictionary<(string rootId, AggregateRootType rootType), IEnumerable<string>>();

        // Get all aggregate roots affected by insert, update and delete operations
        IEnumerable<((string rootId, AggregateRootType rootType) root, ChangeType operation)> unsavedChildrens = childrenToInsert
            .Select(child => (GetParentId(child), ChangeType.Add))
            .Concat(childrenToUpdate.Select(child => (GetParentId(child), ChangeType.Update)))
            .Concat(childrenToDeleteIdsByParentId.Keys.Select(x => ((x.rootId, x.rootType), ChangeType.Delete)));

        // Grouping by root calls ShouldSave once per distinct root. For example, three inserts and
        // one delete under root R give one group with operations Add, Add, Add, Delete.
        var aggRootsToSave = unsavedChildrens.GroupBy(x => x.root)
            .Where(g => ShouldSave(g.Key.rootId, g.Key.rootType, g.Select(x => x.operation)))
            .Select(g => g.Key)
            .ToHashSet();

        // Filter only aggregate roots to apply operations
        childrenToInsert = childrenToInsert.Where(child => aggRootsToSave.Contains(GetParentId(child))).ToArray();
        // ToArray fixes the filtered sets so that later GetParentId lookups and both callbacks
        // enumerate the same arrays; children whose root failed ShouldSave are dropped without
        // notice.
        childrenToUpdate = childrenToUpdate.Where(child => aggRootsToSave.Contains(GetParentId(child))).ToArray();
        childrenToDeleteIdsByParentId = childrenToDeleteIdsByParentId
            .Where(x => aggRootsToSave.Contains(x.Key))
            .ToDictionary(x => x.Key, x => x.Value);

        // Online and offline are tested separately; if neither holds, nothing is written.
        if (IsOnline)
        {
            await saveCallback(OfflineDataMode.Online, childrenToInsert, childrenToUpdate, childrenToDeleteIdsByParentId);

            // Update offline references to sync.
            var offlineRoots = aggRootsToSave.Where(root => !String.IsNullOrEmpty(root.rootId) && _context.ShoudSyncToOffline(root.rootId!, root.rootType)).ToHashSet();
            // offlineRoots excludes empty ids and roots the context does not flag, so the local
            // callback gets a subset of what went to the web.
            var offlineNewRoots = childrenToInsert.Where(child => offlineRoots.Contains(GetParentId(child))).ToArray();
            var offlineChildrenToUpdate = childrenToUpdate.Where(child => offlineRoots.Contains(GetParentId(child))).ToArray();
            var offlineChildrenToDelete = childrenToDeleteIdsByParentId.Where(x => offlineRoots.Contains(x.Key)).ToDictionary(x => x.Key, x => x.Value);

            // Runs only after the web callback completes, so an exception there skips the local
            // mirror.
            await saveCallback(OfflineDataMode.Local, offlineNewRoots, offlineChildrenToUpdate, offlineChildrenToDelete);
        }
        else if (IsOffline)
        {
            await saveCallback(OfflineDataMode.Local, childrenToInsert, childrenToUpdate, childrenToDeleteIdsByParentId);

            // All four tasks start together and are awaited below. Roots are grouped by type, so
            // (A, Game) and (B, Game) become Game -> A, B. Parents of inserted children are
            // appended again without the empty-id filter. Delete ids are flattened without their
            // roots.
            var rootsToSync = (new[] { 
                _context.MarkAsReadyForSync(aggRootsToSave.Where(root => !String.IsNullOrEmpty(root.rootId)).Concat(childrenToInsert.Select(GetParentId)).GroupBy(x => x.Item2).ToDictionary(g => g.Key, g => g.Select(x => x.Item1))),
                _changeStore.RegisterAddAsync(childrenToInsert),
                _changeStore.RegisterUpdateAsync(childrenToUpdate),
                _changeStore.RegisterDeleteAsync(childrenToDeleteIdsByParentId.Values.SelectMany(v => v))
            });
            await Task.WhenAll(rootsToSync);
        }
    }

    /// <summary>
    /// Save only ever passes Online or Local, so the Offline arm is not reached from here.
    /// </summary>
    protected Task Insert(IEnumerable<TChild> children, Func<IEnumerable<TChild>, Task> insertWeb, Func<IEnumerable<TChild>, Task> insertLocal)
        => Save(children, null, null, (mode, childrenToInsert, childrenToUpdate, childrenToDelete) => mode switch
        {
            OfflineDataMode.Offline => Task.CompletedTask,
            OfflineDataMode.Online => insertWeb(childrenToInsert),
            OfflineDataMode.Local => insertLocal(childrenToInsert),
            _ => throw new NotSupportedException<OfflineDataMode>(mode)
        });

    protected Task Update(IEnumerable<TChild> children, Func<IEnumerable<TChild>, Task> updateWeb, Func<IEnumerable<TChild>, Task> updateLocal)
        => Save(null, children, null, (mode, childrenToInsert, childrenToUpdate, childrenToDelete) => mode switch
        {
            OfflineDataMode.Offline => Task.CompletedTask,
            OfflineDataMode.Online => updateWeb(childrenToUpdate),
            OfflineDataMode.Local => updateLocal(childrenToUpdate),
            _ => throw new NotSupportedException<OfflineDataMode>(mode)
        });

    /// <summary>
    /// Delete ids are keyed by parent root and filtered by ShouldSave like other changes, then
    /// flattened before reaching deleteWeb or deleteLocal.
    /// </summary>
    protected Task Delete(IReadOnlyDictionary<(string rootId, AggregateRootType rootType), IEnumerable<string>> childrensByParent, Func<IEnumerable<string>, Task> deleteWeb, Func<IEnumerable<string>, Task> deleteLocal)
        => Save(null, null, childrensByParent, (mode, childrenToInsert, childrenToUpdate, childrenToDelete) => mode switch
        {
            OfflineDataMode.Offline => Task.CompletedTask,
            OfflineDataMode.Online => deleteWeb(childrenToDelete.SelectMany(x => x.Value)),
            OfflineDataMode.Local => deleteLocal(childrenToDelete.SelectMany(x => x.Value)),
            _ => throw new NotSupportedException<OfflineDataMode>(mode)
        });

    /// <summary>
    /// Wraps one root and its child ids into a one-entry dictionary.
    /// </summary>
    protected Task Delete(string rootId, AggregateRootType rootType, IEnumerable<string> childrenIds, Func<IEnumerable<string>, Task> deleteWeb, Func<IEnumerable<string>, Task> deleteLocal)
        => Delete(new[] {(rootId, rootType)}.ToDictionary(x => x, _ => childrenIds), deleteWeb, deleteLocal);
}
