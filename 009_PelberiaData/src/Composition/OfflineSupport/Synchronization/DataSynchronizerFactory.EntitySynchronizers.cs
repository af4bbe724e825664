/*
 * Builds the synchronizer delegates for editor clips, assets, clips order, local capture events
 * and slide data, each of which runs only when invoked with a cancellation token. Every delegate
 * first reads pending change groups from the local changes filter through offline.TryQuery and
 * returns early unless that read succeeds with changes. It then passes the groups to a shared sync
 * helper, along with callbacks that read the server's current state and push creates, updates and
 * deletes through the web commands. Editor clips also take a retry limit and a grace interval,
 * drop expired changes before reading, and sync in batches per edit.
 */
using Pelberia.Client.Data.Composition.OfflineSupport.Helpers;
using Pelberia.Data;
using Pelberia.Data.Commands;
using Pelberia.Data.Entities;
using Pelberia.Data.Local;
using Pelberia.Data.OfflineSupport;
using Pelberia.Data.OfflineSupport.Audit;
using Pelberia.Data.Queries;
using Pelberia.Data.Utils;
using Pelberia.Data.Web;
using LanvaLix.Assets;
using LanvaLix.Editor;

namespace Pelberia.Data.Composition.OfflineSupport.Synchronization
{
    using Asset = LanvaLix.Assets.Asset;

    internal static partial class DataSynchronizerFactory
    {
        /// <summary>
        /// maxRetry is used twice in the returned delegate: once to drop expired changes and once,
        /// together with graceInterval, to pick the retryable groups.
        /// </summary>
        public static DataSynchronizer<EditorClipEntity> CreateEditorClipSynchronizer(IDataClipsProvider webProvider,
            IDataClipsCommands webCommands,
            IOnline online,
            IOffline offline,
            IChangesFilter<EditorClipEntity> changesFilter,
            IPermanentStore<EditorClipEntity> permStore,
            IChangesStore<EditorClipEntity> changesStore,
            IAuditStore<EditorClipEntity> auditStore,
            int maxRetry,
            TimeSpan graceInterval)
            => async cancellation =>
            {
                // Awaited before the query below, so the query reads the changes store only after
                // this step has finished.
                await DropExpiredChanges(changesFilter, changesStore, offline, maxRetry);

                // Unlike the other synchronizers, the filter keeps a group only if it has changes
                // and also passes CanRetry for the given retry limit and grace interval.
                var editChangesSetResult = await offline.TryQuery(
                    () => changesFilter.GetAll(g => g.HasChanges && g.CanRetry(maxRetry, graceInterval)));
                // When this check fails, the delegate ends before any web provider or command is
                // called.
                if (!editChangesSetResult.SuccessAndAnyChanges())
                {
                    return;
                }

                // Each group is tagged with the first non-empty edit id among its changes, read
                // through CustomerClip.Edit.Id, where any missing link gives null. For example, a
                // group whose changes carry ids null and "e1" is tagged "e1", while one with only
                // an empty id is tagged null. Groups tagged null are grouped together under a null
                // key.
                var grouped = editChangesSetResult.Result.Select(h => new
                    {
                        EditId = h.Value?.Select(c => c.Entity?.CustomerClip?.Edit?.Id).FirstOrDefault(key => !string.IsNullOrEmpty(key)),
                        ChangesGroup = h
                    })
                    .GroupBy((g) => g.EditId);
                // Edits are synced one after another, and each bulk sync is awaited before the
                // next edit starts.
                foreach (var editClipChanges in grouped)
                {
                    // Rebuilds a key/value dictionary from only this edit's change groups, so the
                    // bulk sync sees one edit at a time.
                    var changeSet = editClipChanges.Select(h => h.ChangesGroup).ToDictionary();
                    // The first callback loads every server clip of the edit, and the second loads
                    // the single clip named by a change group's key and wraps it in an EditorClip.
                    // Both return empty or null when the edit id is null or empty, so groups
                    // without an edit have no server state to compare against.
                    await BulkSyncToOnlineWithFallback(changeSet, permStore, changesStore, auditStore,
                        async _ => string.IsNullOrEmpty(editClipChanges.Key)
                            ? Enumerable.Empty<EditorClipEntity>()
                            : (await webProvider.GetClips(editClipChanges.Key, cancellation)).Select(clip => new EditorClipEntity(clip.Data)),
                        async changeGroup => string.IsNullOrEmpty(editClipChanges.Key) ? null : (await webProvider.GetClip(changeGroup.Key, cancellation)) switch
                        {
                            null => null,
                            CustomerClip c => new EditorClipEntity(new EditorClip()
                            {
                                CustomerClip = c
                            }),
                        },
                        async createdClips =>
                        {
                            // Each entity is turned into a model by ToModel and wrapped in a
                            // CustomerClipState, and all of them go to the server in one Create
                            // call.
                            await webCommands.Create(createdClips.Select(e => new CustomerClipState(e.ToModel())));
                        },
                        async changedClips =>
                        {
                            await webCommands.Update(changedClips.Select(e => new CustomerClipState(e.ToModel())));
                        },
                        async deletedClipIds =>
                        {
                            // Deleted clips are sent as one collection of ids.
                            await webCommands.Delete(deletedClipIds);
                        },
                        online,
                        offline);
                }
            };

        /// <summary>
        /// Selects every group with changes, with no expiry step and no retry filter, and syncs
        /// them all in a single call.
        /// </summary>
        public static DataSynchronizer<Asset> CreateAssetsSynchronizer(
            IDataAssetsProvider webProvider,
            IDataAssetsCommands webCommands,
            IOnline online,
            IOffline offline,
            IChangesFilter<Asset> changesFilter,
            IPermanentStore<Asset> permStore,
            IChangesStore<Asset> changesStore,
            IAuditStore<Asset> auditStore)
            => async cancellation =>
            {
                var changesSetResult = await offline.TryQuery(() => changesFilter.GetAll(g => g.HasChanges));
                if (!changesSetResult.SuccessAndAnyChanges())
                {
                    return;
                }

                // Added and changed assets go to the web commands as they are, and deletions go by
                // id.
                await SyncToOnline(changesSetResult.Result, permStore, changesStore, auditStore,
                    changeGroup => GetAssetEntity(webProvider, changeGroup),
                    async addedEntity => { await webCommands.Create(addedEntity); },
                    async changedentity => { await webCommands.Update(changedentity); },
                    async id => { await webCommands.Delete(id); },
                    online,
                    offline);
            };

        /// <summary>
        /// Clip order has no create or delete path: only a reorder callback is given to the sync
        /// helper.
        /// </summary>
        public static DataSynchronizer<ClipsOrderEntity> CreateClipsOrderSynchronizer(IDataClipsProvider webProvider,
            IDataClipsCommands webCommands,
            IOnline online,
            IOffline offline,
            IChangesFilter<ClipsOrderEntity> changesFilter,
            IPermanentStore<ClipsOrderEntity> permStore,
            IChangesStore<ClipsOrderEntity> changesStore,
            IAuditStore<ClipsOrderEntity> auditStore)
            => async cancellation =>
            {
                var changesSetResult = await offline.TryQuery(() => changesFilter.GetAll(g => g.HasChanges));
                if (!changesSetResult.SuccessAndAnyChanges())
                {
                    return;
                }

                await SyncToOnline(changesSetResult.Result, permStore, changesStore, auditStore,
                    async changeGroup =>
                    {
                        // The group key serves as the edit id, both for fetching that edit's clips
                        // and for building the server-side order that the helper compares against.
                        var id = changeGroup.Key;
                        var clips = await webProvider.GetClips(changeGroup.Key, cancellation);
                        return GetClipsOrder(id, clips);
                    },
                    async changedEntity =>
                    {
                        // Sends the whole clip order of the edit in one Reorder call.
                        await webCommands.Reorder(changedEntity.EditId, changedEntity.ClipsOrder);
                    },
                    online,
                    offline);
            };

        public static DataSynchronizer<LocalCaptureEvent> CreateLocalCaptureEventSynchronizer(IDataLocalCaptureEventsProvider webProvider,
            IDataLocalCaptureEventsCommands webCommands,
            IOnline online,
            IOffline offline,
            IChangesFilter<LocalCaptureEvent> changesFilter,
            IPermanentStore<LocalCaptureEvent> permStore,
            IChangesStore<LocalCaptureEvent> changeStore,
            IAuditStore<LocalCaptureEvent> auditStore)
            => async cancellation =>
            {
                // Selects every group with changes, with no retry or expiry handling.
                var changesSetResult = await offline.TryQuery(() => changesFilter.GetAll(g => g.HasChanges));
                if (!changesSetResult.SuccessAndAnyChanges())
                {
                    return;
                }

                // The server state is the Data of the fetched event, or null when Get returns
                // nothing.
                await SyncToOnline(changesSetResult.Result, permStore, changeStore, auditStore,
                    async changeGroup =>
                         (await webProvider.Get(changeGroup.Key))?.Data,
                    async addedEntity =>
                    {
                        await webCommands.Create(addedEntity);
                    },
                    async changedEntity =>
                    {
                        await webCommands.Update(changedEntity);
                    },
                    deletedKey => Task.CompletedTask,
                    online,
                    offline);
            };

        public static DataSynchronizer<SlideDataEntity> CreateSlideDataSynchronizer(IDataClipsCommands webCommands,
            IOnline online,
            IOffline offline,
            IChangesFilter<SlideDataEntity> changesFilter,
            IPermanentStore<SlideDataEntity> permStore,
            IChangesStore<SlideDataEntity> changeStore,
            IAuditStore<SlideDataEntity> auditStore)
            => async cancellation =>
            {
                var changesSetResult = await offline.TryQuery(() => changesFilter.GetAll(g => g.HasChanges));
                if (!changesSetResult.SuccessAndAnyChanges())
                {
                    return;
                }

                // The fetch callback always yields null, and the add, change and delete callbacks
                // each return a completed task. None of these callbacks calls the server, so
                // anything further done with these changes is up to SyncToOnline.
                await SyncToOnline(changesSetResult.Result, permStore, changeStore, auditStore,
                    changeGroup => Task.FromResult<SlideDataEntity>(null),
                    addedEntity =>
                    {
                        return Task.CompletedTask;
                    },
                    changedEntity =>
                    {
                        return Task.CompletedTask;
                    },
                    deletedEntity =>
                    {
                        return Task.CompletedTask;
                    },
                    online,
                    offline);
            };
    }
}
