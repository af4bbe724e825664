/*
 * Builds `IDataSynchronizer` instances that push locally recorded changes for several entity kinds
 * to the web side. Each instance wraps an async delegate that reads the pending change sets,
 * grouped by entity key, through `IOffline`. If that read fails or finds nothing, the delegate
 * stops. Otherwise it hands the changes to a shared helper, which keeps the merge-eligible change
 * sets and fetches online counterparts. The helper then sends creates, edits and deletes in that
 * order, and finally purges the synced change sets from the changes store.
 */
using Pelberia.Client.Data.Composition.OfflineSupport.Helpers;
using Pelberia.Data.Commands;
using Pelberia.Data.Entities;
using Pelberia.Data.Local;
using Pelberia.Data.OfflineSupport;
using Pelberia.Data.OfflineSupport.Audit;
using Pelberia.Data.Queries;
using Pelberia.Data.Web;
using Pelberia.Data.Local.Storage;
using LanvaLix.Editor;

namespace Pelberia.Data.Composition.OfflineSupport.Synchronization;

internal static class DataSynchronizerFactory
{
    /// <summary>
    /// Watched-clip synchronizer: it passes no permanent or audit store, its counterpart fetch
    /// yields an empty array, and deletes complete without doing anything.
    /// </summary>
    public static IDataSynchronizer Create(
        IOffline offline,
        IChangesFilter<ClipWatchedEntity> changesFilter,
        IChangesStore<ClipWatchedEntity> changeStore,
        IDataCommonCommands webCommands,
        int maxRetry, 
        TimeSpan graceInteval, 
        IOnline online)
    {
        return new DataSynchronizer(async cancellation =>
        {
            // Reads every change set whose `HasChanges` flag is set; the result is a dictionary
            // keyed by entity key string.
            var attempt = await offline.TryQuery(() => changesFilter.GetAll(g => g.HasChanges));

            // When the read is unsuccessful or returns no change sets, nothing is sent online and
            // nothing is purged.
            if (!attempt.SuccessAndAnyChanges())
            {
                return;
            }

            var changes = attempt.Result;

            await BulkSyncToOnline(changes,
                null,
                changeStore,
                null,
                async changeGroup => Array.Empty<ClipWatchedEntity>(), 
                async clipWatched => await webCommands.ReportClipWatched(clipWatched.ToArray()),
                async clipWatched => await webCommands.ReportClipWatched(clipWatched.ToArray()),
                _ => Task.CompletedTask,
                online,
                offline);
        });
    }

    /// <summary>
    /// Editor-folder synchronizer: the bulk counterpart fetch asks for all folders, and the per-key
    /// fetch asks for one folder by its change-group key.
    /// </summary>
    public static IDataSynchronizer Create(
        IOffline offline,
        IChangesFilter<EditorFolder> changesFilter,
        IPermanentStore<EditorFolder> permStore,
        IChangesStore<EditorFolder> changeStore,
        IAuditStore<EditorFolder> auditStore,
        IDataEditorFoldersProvider webProvider,
        IDataEditorFoldersCommands webCommands,
        int maxRetry,
        TimeSpan graceInteval,
        IOnline online)
    {
        return new DataSynchronizer(async cancellation =>
        {
            var attempt = await offline.TryQuery(() => changesFilter.GetAll(g => g.HasChanges));

            if (!attempt.SuccessAndAnyChanges())
            {
                return;
            }

            var changes = attempt.Result;

            await BulkSyncToOnlineWithFallback(changes,
                permStore,
                changeStore,
                auditStore,
                async _ => await webProvider.GetAll(cancellation),
                async changeGroup => await webProvider.Get(changeGroup.Key, cancellation),
                async createdFolders => await webCommands.Create(createdFolders.Select(e => new EditorFolderState(e))),
                async changedFolders => await webCommands.Update(changedFolders.Select(e => new EditorFolderState(e))),
                async editKeys => await webCommands.Delete(editKeys),
                online,
                offline);
        });
    }

    public static IDataSynchronizer CreateChatMessagesSynchronizer(
        IOffline offline,
        IChangesFilter<ChatMessage> changesFilter,
        IPermanentStore<ChatMessage> permStore,
        IChangesStore<ChatMessage> changeStore,
        IAuditStore<ChatMessage> auditStore,
        IDataChatMessagesProvider webProvider,
        IDataChatMessagesCommands webCommands,
        int maxRetry,
        TimeSpan graceInteval,
        IOnline online)
    {
        return new DataSynchronizer(async cancellation =>
        {
            var attempt = await offline.TryQuery(() => changesFilter.GetAll(g => g.HasChanges));

            if (!attempt.SuccessAndAnyChanges())
            {
                return;
            }

            // `keys` is taken from the full result before the merge-eligibility filter runs. For
            // example, with changes for keys a, b and c where only a is eligible, the bulk fetch
            // still requests a, b and c.
            var keys = attempt.Result.Keys;
            var changes = attempt.Result;

            await BulkSyncToOnlineWithFallback(changes,
                permStore,
                changeStore,
                auditStore,
                async _ => await webProvider.Get(keys.ToArray(), cancellation), 
                async changeGroup => await webProvider.Get(changeGroup.Key, cancellation),
                async chatMessages => await webCommands.Create(chatMessages),
                async chatMessages =>
                {
                    // Update finishes before `MarkAsRead` starts, and both calls receive the same
                    // batch of edited messages.
                    await webCommands.Update(chatMessages);
                    await webCommands.MarkAsRead(chatMessages);
                },
                async chatMessageIds => await webCommands.Delete(chatMessageIds),
                online,
                offline);
        });
    }

    /// <summary>
    /// Generic-item synchronizer: counterparts are fetched one key at a time through
    /// `GetGenericItemEntity`, and the command delegates take a single entity or key.
    /// </summary>
    public static IDataSynchronizer Create(
        IOffline offline,
        ChangesFilter<GenericItem> changesFilter,
        IPermanentStore<GenericItem> permStore,
        IChangesStore<GenericItem> changeStore,
        IAuditStore<GenericItem> auditStore,
        IDataGenericItemsProvider webProvider,
        IDataGenericItemsCommands webCommands,
        int maxRetry,
        TimeSpan graceInteval,
        IOnline online)
    {
        return new DataSynchronizer(async cancellation =>
        {
            var attempt = await offline.TryQuery(() => changesFilter.GetAll(g => g.HasChanges));

            if (!attempt.SuccessAndAnyChanges())
            {
                return;
            }

            var changes = attempt.Result;

            await SyncToOnline(changes,
                permStore,
                changeStore,
                auditStore,
                async changeGroup => await GetGenericItemEntity(webProvider, changeGroup),
                async entity => await webCommands.Create(entity),
                async entity => await webCommands.Update(entity),
                async entityKey => await webCommands.Delete(entityKey),
                online,
                offline);
        });
    }

    /// <summary>
    /// Drives one batch: it filters to merge-eligible change sets, fetches counterparts, sends
    /// creates, edits and deletes, then purges the synced change sets.
    /// </summary>
    private static async Task BulkSyncToOnline<TEntity>(
        IDictionary<string, ChangeSet<TEntity>> changes,
        IPermanentStore<TEntity> permStore,
        IChangesStore<TEntity> changesStore,
        IAuditStore<TEntity> auditStore,
        Func<IEnumerable<KeyValuePair<string, ChangeSet<TEntity>>>, Task<IEnumerable<TEntity>>> getOnlineCounterparts,
        Func<IEnumerable<TEntity>, Task> performCreate,
        Func<IEnumerable<TEntity>, Task> performUpdate,
        Func<IEnumerable<string>, Task> performDelete,
        IOnline online,
        IOffline offline)
        where TEntity : class, IEntityState
    {
        // `Where` is deferred, so `IsMergeEligible` is re-evaluated each time `syncChanges` is
        // enumerated: by the counterpart fetch, by `ToDictionary` and by the purge.
        var syncChanges = changes.Where(g => g.Value.IsMergeEligible());

        var onlineCounterparts = await getOnlineCounterparts(syncChanges);

        // The eligible sets are materialized once so the three send steps work from the same
        // dictionary.
        var eligibleChanges = syncChanges.ToDictionary(g => g.Key, g => g.Value);
        // Creates, edits and deletes run in sequence, and each step is awaited before the next
        // begins.
        await SyncLocalCreated(eligibleChanges, performCreate);
        await SyncLocalEdits(eligibleChanges, performUpdate);
        await SyncLocalDeletes(eligibleChanges, performDelete);

        // The purge runs only after all three send steps finish without throwing. If any step
        // throws, the change sets stay in the store.
        await PurgeSyncChges(changesStore, syncChanges);
    }

    /// <summary>
    /// Same flow as `BulkSyncToOnline`, but this overload also accepts a single-counterpart fetch
    /// delegate.
    /// </summary>
    private static async Task BulkSyncToOnlineWithFallback<TEntity>(
        IDictionary<string, ChangeSet<TEntity>> changes,
        IPermanentStore<TEntity> permStore,
        IChangesStore<TEntity> changesStore,
        IAuditStore<TEntity> auditStore,
        Func<IEnumerable<KeyValuePair<string, ChangeSet<TEntity>>>, Task<IEnumerable<TEntity>>> getOnlineCounterparts,
        Func<KeyValuePair<string, ChangeSet<TEntity>>, Task<TEntity>> getOnlineCounterpart,
        Func<IEnumerable<TEntity>, Task> performCreate,
        Func<IEnumerable<TEntity>, Task> performUpdate,
        Func<IEnumerable<string>, Task> performDelete,
        IOnline online,
        IOffline offline)
        where TEntity : class, IEntityState
    {
        var syncChanges = changes.Where(g => g.Value.IsMergeEligible());

        var onlineCounterparts = await getOnlineCounterparts(syncChanges);

        var eligibleChanges = syncChanges.ToDictionary(g => g.Key, g => g.Value);
        await SyncLocalCreated(eligibleChanges, performCreate);
        await SyncLocalEdits(eligibleChanges, performUpdate);
        await SyncLocalDeletes(eligibleChanges, performDelete);

        await PurgeSyncChges(changesStore, syncChanges);
    }

    private static async Task SyncToOnline<TEntity>(
        IDictionary<string, ChangeSet<TEntity>> changes,
        IPermanentStore<TEntity> permStore,
        IChangesStore<TEntity> changesStore,
        IAuditStore<TEntity> auditStore,
        Func<KeyValuePair<string, ChangeSet<TEntity>>, Task<TEntity>> getOnlineCounterpart,
        Func<TEntity, Task> performCreate,
        Func<TEntity, Task> performUpdate,
        Func<string, Task> performDelete,
        IOnline online,
        IOffline offline)
        where TEntity : class, IEntityState
    {
        var syncChanges = changes.Where(g => g.Value.IsMergeEligible());

        // One counterpart request is started for each eligible change set, and all of them run
        // concurrently under `Task.WhenAll`.
        var onlineCounterparts = await Task.WhenAll(
            syncChanges.Select(async change => await getOnlineCounterpart(change)));

        var eligibleChanges = syncChanges.ToDictionary(g => g.Key, g => g.Value);
        await SyncLocalCreated(eligibleChanges, performCreate);
        await SyncLocalEdits(eligibleChanges, performUpdate);
        await SyncLocalDeletes(eligibleChanges, performDelete);

        await PurgeSyncChges(changesStore, syncChanges);
    }

    private static async Task PurgeSyncChges<TEntity>(IChangesStore<TEntity> changesStore, IEnumerable<KeyValuePair<string, ChangeSet<TEntity>>> changes) where TEntity : class, IEntityState
    {
        // One `Purge` call is started for each change set, and all of them are in flight together
        // before the combined task is awaited.
        await Task.WhenAll(
            changes.Select(
                async g => await changesStore.Purge(g.Value)));
    }

    private static async Task<GenericItem> GetGenericItemEntity(IDataGenericItemsProvider webProvider, KeyValuePair<string, ChangeSet<GenericItem>> changeGroup)
    {
        // The item and its content are fetched one after the other, and only the item is returned.
        var genericItem = await webProvider.Get(changeGroup.Key);
        var content = await webProvider.GetContent(changeGroup.Key);

        return genericItem;
    }

    private static async Task SyncLocalCreated<TEntity>(
        IDictionary<string, ChangeSet<TEntity>> changes, 
        Func<IEnumerable<TEntity>, Task> performCreate)
        where TEntity : class, IEntityState
    {
        // Flattens the `CreatedChanges` of every change set into one batch. For example, sets
        // holding 2 and 1 created entries produce a single call with 3 entities.
        var created = changes.Values.SelectMany(g => g.CreatedChanges.Select(c => c.Value)).ToArray();

        // With an empty batch the delegate is not called, so no empty create request is sent.
        if (created is { Length: > 0 })
        {
            await performCreate(created);
        }
    }

    private static async Task SyncLocalEdits<TEntity>(
        IDictionary<string, ChangeSet<TEntity>> changes,
        Func<IEnumerable<TEntity>, Task> performUpdate)
        where TEntity : class, IEntityState
    {
        // Builds the edit batch the same way from `EditChanges`, across all change sets.
        var edits = changes.Values.SelectMany(g => g.EditChanges.Select(c => c.Value)).ToArray();

        if (edits is { Length: > 0 })
        {
            await performUpdate(edits);
        }
    }

    private static async Task SyncLocalDeletes<TEntity>(
        IDictionary<string, ChangeSet<TEntity>> changes,
        Func<IEnumerable<string>, Task> performDelete)
        where TEntity : class, IEntityState
    {
        // Deletions are sent as keys, one key per deleted entry, so a set with two deleted entries
        // contributes its key twice.
        var deletedKeys = changes.Values.SelectMany(g => g.DeletedChanges.Select(c => g.Key)).ToArray();

        // The delete delegate is skipped when no change set has deleted entries.
        if (deletedKeys is { Length: > 0 })
        {
            await performDelete(deletedKeys);
        }
    }
}
