/*
 * Builds the synchronization steps that push locally recorded offline changes to the web services
 * and, for several entity kinds, write entity data back into the local permanent stores. Each
 * public factory method creates its stores and changes filter once, captures them in an async
 * delegate, and wraps that delegate with the online and offline handles in a named
 * SynchronizationChainStep. On each run the delegate reads all change records, groups them by
 * entity id, skips groups without an id, and asks the changes filter or an edit-state helper which
 * action applies: remote delete, local update or upload. After an action, most branches fetch the
 * entity's audit group, mark the change record Synced and run a completed-changes processor with
 * that audit group. The private helpers at the top build the entity for a change group, mostly
 * from the web provider.
 */
using Pelberia.Data.Local;
using Pelberia.Data.Local.Storage;
using ssc = Pelberia.Data.Composition.OfflineSupport.Synchronization;
using ablStorage = Pelberia.Data.Local.Storage.ApplicationBoundDataStorageProvider;

namespace Pelberia.Data.Composition.OfflineSupport.Synchronization;

static partial class DataSynchronizerFactory
{
    /// <summary>
    /// Finds the first change in the group whose entity carries a non-empty AssetId and loads that
    /// asset from the web provider. Returns null when no change has an asset id, or when the
    /// provider's result is empty, so callers skip the group. Example: changes whose AssetId values
    /// are null and then a1 select a1.
    /// </summary>
    private static async Task<LanvaLix.Assets.Asset?> GetAssetEntity(Queries.IDataAssetsProvider webProvider, KeyValuePair<string, Pelberia.Data.OfflineSupport.ChangeSet<LanvaLix.Assets.Asset>> changeGroup)
    {
        // Entity may be null on a change, so the selector yields null for it, and FirstOrDefault
        // passes over null and empty ids.
        string? assetId = changeGroup.Value.Select(c => c.Entity?.AssetId).FirstOrDefault(cId => !string.IsNullOrEmpty(cId));
        if (string.IsNullOrEmpty(assetId)) return null;

        // The collection expression [assetId] gives GetAll a one-element id list, and
        // FirstOrDefault yields null if nothing comes back.
        LanvaLix.Assets.Asset? asset = (await webProvider.GetAll([assetId])).FirstOrDefault();
        return asset;
    }

    /// <summary>
    /// Builds a new EditorClipEntity around clip details fetched from the web provider, using the
    /// first non-empty ClipId among the group's changes. It never returns null: when no change
    /// carries a clip id, the wrapped CustomerClip is null instead.
    /// </summary>
    private static async Task<Data.Entities.EditorClipEntity> GetClipEntity(Queries.IDataClipsProvider webProvider, KeyValuePair<string, Pelberia.Data.OfflineSupport.ChangeSet<Data.Entities.EditorClipEntity>> changeGroup)
    {
        // Only Entity is null-checked here; the Data.CustomerClip chain is read directly on each
        // non-null entity.
        string? clipId = changeGroup.Value.Select(c => c.Entity?.Data.CustomerClip.ClipId).FirstOrDefault(cId => !string.IsNullOrEmpty(cId));
        // GetClip is skipped when no clip id was found, which leaves clipDetail null.
        LanvaLix.Editor.CustomerClip? clipDetail = string.IsNullOrEmpty(clipId) ? null : await webProvider.GetClip(clipId!);

        // Only CustomerClip is set on the new EditorClip; nothing else from the change records is
        // copied in.
        return new Data.Entities.EditorClipEntity(new LanvaLix.Editor.EditorClip() { CustomerClip = clipDetail });
    }


    /// <summary>
    /// Maps each clip state's CustomerClip.Id to its Order, cast to uint, and pairs the map with
    /// the edit id. ToDictionary throws ArgumentException when two states share an Id, and an empty
    /// sequence gives an empty ClipsOrder.
    /// </summary>
    private static Data.Entities.ClipsOrderEntity GetClipsOrder(string editId, IEnumerable<CustomerClipState> editorClips)
    {
        var clipsOrder = editorClips.ToDictionary(c => c.Data.CustomerClip.Id, c => (uint)c.Data.CustomerClip.Order);
        return new Data.Entities.ClipsOrderEntity
        {
            EditId = editId,
            ClipsOrder = clipsOrder
        };
    }

    /// <summary>
    /// Looks up the generic item through GetById using the first non-empty Id among the group's
    /// changes; when none is found it returns null without a web call.
    /// </summary>
    private static async Task<LanvaLix.Editor.GenericItem?> GetGenericItemEntity(Queries.IDataGenericItemsProvider webProvider, KeyValuePair<string, Pelberia.Data.OfflineSupport.ChangeSet<LanvaLix.Editor.GenericItem>> changeGroup)
    {
        string? templateId = changeGroup.Value.Select(c => c.Entity?.Id).FirstOrDefault(tId => !string.IsNullOrEmpty(tId));
        // The ! only silences the nullable warning; the id has already been checked to be
        // non-empty.
        return string.IsNullOrEmpty(templateId) ? null : await webProvider.GetById(templateId!);
    }

    /// <summary>
    /// Same pattern as the generic-item helper, loading the text overlay through Get with the first
    /// non-empty Id in the group, or returning null without a web call.
    /// </summary>
    private static async Task<LanvaLix.Editor.TextOverlay?> GetTextOverlayEntity(Queries.IDataTextOverlaysProvider webProvider, KeyValuePair<string, Pelberia.Data.OfflineSupport.ChangeSet<LanvaLix.Editor.TextOverlay>> changeGroup)
    {
        string? templateId = changeGroup.Value.Select(c => c.Entity?.Id).FirstOrDefault(tId => !string.IsNullOrEmpty(tId));
        return string.IsNullOrEmpty(templateId) ? null : await webProvider.Get(templateId!);
    }

    /// <summary>
    /// Unlike the other helpers, this one takes the image id straight from the group key and
    /// downloads the raw bytes with GetImage. It has no empty-id check of its own, so callers skip
    /// empty keys before calling it.
    /// </summary>
    private static async Task<Data.Entities.ImageOverlayEntity> GetImageOverlayEntity(Queries.IDataTextOverlaysProvider webProvider, KeyValuePair<string, Pelberia.Data.OfflineSupport.ChangeSet<Data.Entities.ImageOverlayEntity>> changeGroup)
    {
        string id = changeGroup.Key;
        byte[] image = await webProvider.GetImage(id);
        // The entity is built from the downloaded bytes, with string.Empty passed as its first
        // argument.
        return new Data.Entities.ImageOverlayEntity(string.Empty, image);
    }


    /// <summary>
    /// Creates the edits step. Its delegate, unlike the others, takes an IUserContext that is
    /// passed to the web delete and upsert and to the completed-changes processors. For each edit
    /// group, the state computed by CustomerEditSynchronatorFactory decides between remote delete,
    /// doing nothing and uploading the stored edit.
    /// </summary>
    public static ssc.SynchronizationChainStep CreateEditsSynchronizer(Queries.IDataEditsProvider webProvider, Commands.IDataEditsCommands webCommands, Data.OfflineSupport.IPermanentStoreFactory permanentStoreFactory, Data.OfflineSupport.IChangesStoreFactory changesStoreFactory, Data.OfflineSupport.Audit.IAuditStoreFactory auditStoreFactory, Pelberia.Data.Web.IOnline online, IOffline offline)
    {
        // The stores and filter are created once per step and captured by the delegate, so every
        // run of this step works on the same instances.
        var permStore = permanentStoreFactory.CreateCustomerEditStore();
        var changeStore = changesStoreFactory.CreateCustomerEditChangeStore();
        var changesFilter = ChangesFilterFactory.CreateCustomerEditChangesFilter(changeStore);
        var auditStore = auditStoreFactory.CreateCustomerEditAuditStore();

        // The user context arrives as a parameter each time the step runs, not when the step is
        // built.
        Func<IUserContext, CancellationToken, Task> syncEdits = async (userContext, cancellationToken) =>
        {
            // Get all customer edit records from the changes database
            var changeRecords = await changeStore.GetAll(cancellationToken);
            // Group them by edit id
            var changeGroups = changeRecords.GroupBy(c => c.Data.Entity?.Id).ToList();

            // GroupBy accepts a null key, so every record whose entity is null or has no Id lands
            // in a single null-key group, which the check below drops. ToList runs the grouping
            // once, before the loop starts writing to the same change store.
            foreach (var changeGroup in changeGroups)
            {
                // Get the edit id
                string? editId = changeGroup.Key;
                if (string.IsNullOrEmpty(editId))
                {
                    // The edit id is mandatory in the remote endpoint. Skip this edit.
                    continue;
                }

                // Compute customer edit for this group and check if there's any change to each part (edit entity, selected clips, editor clips)
                var customerEditState = await CustomerEditSynchronatorFactory.GetGroupCustomerEditState(changeGroup, webProvider, permStore, changeStore, changesFilter, cancellationToken);

                // Check if it's marked for deletion
                bool markedForDeletion = customerEditState.GetElementsToDelete().Any();
                // True when any part of the computed edit state is flagged to be copied from local
                // storage to the server.
                bool shouldCopyLocalCustomerEdit = customerEditState.GetElementsToCopyFromLocal().Any();
                // An editor clip counts as unsynced when its flag is anything other than Synced.
                // The entry under the properties key is included whatever its flag is, so whenever
                // that entry exists the do-nothing branch below is not taken. Where is lazy and is
                // evaluated at the Any call.
                var unSyncedEditorClips = customerEditState.EditorClips.Where(c => c.Key == MasterStateKeys.PropertiesStateKey || c.Value != CustomerClipStateFlags.Synced);

                // Deletion takes precedence over any pending upload: after the remote delete and
                // audit processing the loop moves on without an upsert.
                if (markedForDeletion)
                {
                    // Guid.Parse throws FormatException when the edit id is not a GUID. The
                    // exception leaves the delegate, so the remaining groups are not processed in
                    // this run.
                    var timestamp = await webCommands.Delete(Guid.Parse(editId), userContext, cancellationToken);
                    var auditGroup = await auditStore.GetAndDelete(editId, cancellationToken);
                    // The processor receives the edit's audit group and the edit id, and its type
                    // argument names the delete command result.
                    await HasChangesProcessorFactory.GetCompletedChangesProcessor<Data.Entities.DeleteCustomerEditCommandResult>(authenticationData: userContext, dataProvider: webProvider, loggedInfo: auditGroup, editId: editId).ProcessChanges(cancellationToken);
                    continue;
                }
                else if (!shouldCopyLocalCustomerEdit && !unSyncedEditorClips.Any())
                {
                    // Nothing to do: no edit data changes, no clips changes and no editor clips changes to sync
                    continue;
                }

                // If we get here, it means we need to update the edit at the remote endpoint
                var editToSync = await permStore.Get(MasterStateKeys.PropertiesStateKey, cancellationToken);
                // The stored edit is read under the fixed properties key, not under editId.
                if (editToSync == null)
                {
                    // With no stored edit to upload, nothing is written, so the group's change
                    // records stay as they are and the edit comes up again on the next run.
                    continue;
                }

                // The upload happens before the change store is updated. If Upsert throws, the
                // record is never flagged Synced and the edit is attempted again on a later run.
                var uploadResult = await webCommands.Upsert(editToSync, userContext, cancellationToken);

                // The flag written is Synced with the EditDataDirty and Errors bits cleared, by
                // ANDing with their complements; if Synced shares no bits with them, the value is
                // simply Synced. The record is keyed by the properties key and stamped with the
                // edit's UpdatedAt, not with the current time.
                await changeStore.Upsert(MasterStateKeys.PropertiesStateKey, editToSync.UpdatedAt, CustomerEditStateFlags.Synced & ~CustomerEditStateFlags.EditDataDirty & ~CustomerEditStateFlags.Errors, cancellationToken);

                // The audit group is looked up by the id inside the computed edit state, while the
                // processor below is given the group's editId.
                var auditGroup2 = await auditStore.GetAndDelete(customerEditState.EditData.EditData.Id, cancellationToken);
                var proc = HasChangesProcessorFactory.GetCompletedChangesProcessor<Data.Entities.UpsertCustomerEditCommandResult>(authenticationData: userContext, dataProvider: webProvider, loggedInfo: auditGroup2, editId: editId);
                await proc.ProcessChanges(cancellationToken);
            }
        };

        // The name string labels the step, and the online and offline handles are passed straight
        // to it with the delegate.
        return new ssc.SynchronizationChainStep("Edits.Synchronizer", syncEdits, online, offline);
    }

    /// <summary>
    /// Creates the generic-items step. Its delegate has no user context and passes null
    /// authentication data to its processors. For each item group the filter's actions are checked
    /// in order (local delete, local entity update, then server upsert), and only the first
    /// matching branch runs.
    /// </summary>
    public static ssc.SynchronizationChainStep CreateGenericItemSynchronizer(Queries.IDataGenericItemsProvider webProvider, Commands.IDataGenericItemsCommands webCommands, Data.OfflineSupport.IPermanentStoreFactory permanentStoreFactory, Data.OfflineSupport.IChangesStoreFactory changesStoreFactory, Data.OfflineSupport.Audit.IAuditStoreFactory auditStoreFactory, Pelberia.Data.Web.IOnline online, IOffline offline)
    {
        var permStore = permanentStoreFactory.CreateGenericItemsStore();
        var changeStore = changesStoreFactory.CreateGenericItemChangesStore();
        var changesFilter = ChangesFilterFactory.CreateGenericItemChangesFilter(changeStore);
        var auditStore = auditStoreFactory.CreateGenericItemAuditStore();

        Func<CancellationToken, Task> syncItems = async cancellationToken =>
        {
            // Reads every pending generic-item change record for this run.
            var changeRecords = await changeStore.GetAll(cancellationToken);
            // we store entity and delete changes in the same change: first delete
            // Group them by item id
            var changeGroups = changeRecords.GroupBy(c => c.Data.Entity?.Id).ToList();

            foreach (var changeGroup in changeGroups)
            {
                string? itemId = changeGroup.Key;
                if (string.IsNullOrEmpty(itemId))
                {
                    continue; //shouldn't happen
                }

                // One timestamp is taken per group, so the filter and the Synced record written
                // for this group use the same moment. DateTime.Now gives local time.
                DateTime timestamp = DateTime.Now;
                // The filter is given the fixed properties key as its edit id for every item
                // group, not the item id.
                ChangeDatabaseActions changeActions = await changesFilter.ComputeNeededActionsFor(changeGroup, editId: MasterStateKeys.PropertiesStateKey, actualTimestamp: timestamp, cancellationToken);

                // Check if it's marked for deletion
                bool markedForDeletion = changeActions.ChangesToLocal.HasFlag(LocalChanges.Delete);
                // HasFlag is true only when all bits of LocalChanges.Delete are set in the local
                // actions.
                if (markedForDeletion)
                {
                    // The remote delete is called without the cancellation token.
                    await webCommands.Delete(itemId);
                    var auditGroup = await auditStore.GetAndDelete(itemId, cancellationToken);
                    // Null authentication data is passed because this delegate receives no user
                    // context.
                    await HasChangesProcessorFactory.GetCompletedChangesProcessor<bool>(authenticationData: null, dataProvider: webProvider, loggedInfo: auditGroup, editId: MasterStateKeys.PropertiesStateKey).ProcessChanges(cancellationToken);
                }
                else if (changeActions.ChangesToLocal.HasFlag(LocalChanges.UpdateEntity))
                {
                    // The item is read again from the web provider and written into the permanent
                    // store. If no id is found or the provider returns nothing, the group is
                    // skipped and its records are left unmarked.
                    var generic = await GetGenericItemEntity(webProvider, changeGroup);
                    if (generic == null) continue;
                    await permStore.Upsert(itemId, generic);
                    // The audit result is discarded here, and no completed-changes processor runs
                    // on this branch.
                    await auditStore.GetAndDelete(itemId, cancellationToken);
                    // The record is marked Synced only after the local write, so a failing
                    // permanent-store Upsert leaves the group pending.
                    await changeStore.Upsert(itemId, timestamp, CustomerEditStateFlags.Synced, cancellationToken);
                    continue;
                }
                else if (changeActions.ChangesToServer.HasFlag(ServerChanges.Upsert))
                {
                    // For the upload, the item content also comes from the web provider through
                    // GetGenericItemEntity, not from the permanent store.
                    var generic = await GetGenericItemEntity(webProvider, changeGroup);
                    if (generic == null) continue;

                    // Upsert is keyed by the group key, which equals itemId here.
                    await webCommands.Upsert(changeGroup.Key, generic);

                    var auditGroup = await auditStore.GetAndDelete(changeGroup.Key, cancellationToken);
                    // The order is upload, audit retrieval, Synced mark, then processor. An
                    // exception at any step leaves the later steps undone for this group and ends
                    // the run.
                    await changeStore.Upsert(changeGroup.Key, timestamp, CustomerEditStateFlags.Synced, cancellationToken);
                    var proc = HasChangesProcessorFactory.GetCompletedChangesProcessor<bool>(authenticationData: null, dataProvider: webProvider, loggedInfo: auditGroup, editId: MasterStateKeys.PropertiesStateKey);
                    await proc.ProcessChanges(cancellationToken);
                }
            }
        };

        return new ssc.SynchronizationChainStep("GenericItems.Synchronizer", syncItems, online, offline);
    }

    /// <summary>
    /// Creates the clips step. Remote deletes return a boolean confirmation, and failing deletes
    /// are handled within limits: maxRetry caps the number of change records for a clip, and
    /// graceInterval caps the age of its newest record, before a failure stops ending the run.
    /// Uploads register the clip and can take on a server-assigned clip id.
    /// </summary>
    public static ssc.SynchronizationChainStep CreateClipsSynchronizer(Queries.IDataClipsProvider webProvider, Commands.IDataClipsCommands webCommands, Data.OfflineSupport.IPermanentStoreFactory permanentStoreFactory, Data.OfflineSupport.IChangesStoreFactory changesStoreFactory, Data.OfflineSupport.Audit.IAuditStoreFactory auditStoreFactory, Pelberia.Data.Web.IOnline online, IOffline offline)
    {
        // Thirty change records for one clip is the count limit used by the catch block below.
        var maxRetry = 30;
        // Fifteen minutes since the clip's newest change record is the time limit used together
        // with maxRetry.
        var graceInterval = TimeSpan.FromMinutes(15);

        var permStore = permanentStoreFactory.CreateEditorClipStore();
        var changesStore = changesStoreFactory.CreateEditorClipChangeStore();
        var changesFilter = ChangesFilterFactory.CreateEditorClipChangesFilter(changesStore);
        var auditStore = auditStoreFactory.CreateEditorClipAuditStore();

        Func<CancellationToken, Task> syncClips = async cancellationToken =>
        {
            // Reads every pending editor-clip change record for this run.
            var changeRecords = await changesStore.GetAll(cancellationToken);
            // Group them by clip id
            var changeGroups = changeRecords.GroupBy(c => c.Data.Entity?.Data.CustomerClip?.ClipId).ToList();

            // Groups are keyed by the ClipId inside each change entity's CustomerClip. The
            // null-conditional operators send records without an entity or clip into the null-key
            // group, which is skipped.
            foreach (var changeGroup in changeGroups)
            {
                string? clipId = changeGroup.Key;
                if (string.IsNullOrEmpty(clipId)) continue; // shouldn't happen

                // The clip is fetched from the web provider before any action is chosen, so every
                // group with an id, deletes included, triggers a GetClip call.
                var clipEntity = await GetClipEntity(webProvider, changeGroup);
                if (clipEntity == null) continue; // shouldn't happen

                // The edit id comes from the fetched clip, not from the change record, and is
                // passed to the filter below.
                var editId = clipEntity.Data.CustomerClip!.EditId;

                DateTime timestamp = DateTime.Now;
                // Unlike most steps in this file, the filter here receives the clip's own edit id
                // instead of the fixed properties key.
                ChangeDatabaseActions changeActions = await changesFilter.ComputeNeededActionsFor(changeGroup, editId: editId, actualTimestamp: timestamp, cancellationToken);

                // Check if it's marked for deletion
                bool markedForDeletion = changeActions.ChangesToLocal.HasFlag(LocalChanges.Delete);
                if (markedForDeletion)
                {
                    try
                    {
                        // A false result means the server did not confirm the delete; that case is
                        // handled after the if block.
                        var isDeletedSuccessfully = await webCommands.Delete(clipId, cancellationToken).ConfigureAwait(false);
                        // Only a confirmed delete removes the local copy and finishes the audit
                        // group.
                        if (isDeletedSuccessfully)
                        {
                            // Delete from permanent store
                            await permStore.Delete(clipId, cancellationToken);

                            // Remove all associated audit records and changes
                            var auditGroup = await auditStore.GetAndDelete(changeGroup.Key, cancellationToken);
                            // On this delete branch the processor also uses
                            // UpsertEditorClipCommandResult as its type argument, with the fixed
                            // properties key as the edit id.
                            await HasChangesProcessorFactory
                                .GetCompletedChangesProcessor<Data.Entities.UpsertEditorClipCommandResult>(
                                    authenticationData: null,
                                    dataProvider: webProvider,
                                    loggedInfo: auditGroup,
                                    editId: MasterStateKeys.PropertiesStateKey)
                                .ProcessChanges(cancellationToken).ConfigureAwait(false);
                            continue;
                        }

                        // An unconfirmed delete writes a ClipDelete audit record through the
                        // change store and keeps the record flagged Deleted with the Synced bit
                        // cleared, so the delete is attempted again on the next run.
                        await changesStore.WriteAuditRecord(clipId, OfflineActivity.ClipDelete, timestamp);
                        // The flag value is Deleted ANDed with the complement of Synced, that is,
                        // Deleted with any bit it shares with Synced removed.
                        await changesStore.Upsert(clipId, timestamp, CustomerClipStateFlags.Deleted & ~CustomerClipStateFlags.Synced, cancellationToken).ConfigureAwait(false);
                        continue;
                    }
                    catch (Exception)
                    {
                        // The group's newest record sets the start of the grace interval. GroupBy
                        // never creates an empty group, so a record is always found here.
                        var lastEntry = changeGroup.OrderByDescending(g => g.Timestamp).FirstOrDefault();
                        // Example: a newest record at 10:00 and a timestamp of 10:05 give a delta
                        // of 5 minutes.
                        TimeSpan delta = timestamp.Subtract(lastEntry!.Timestamp);
                        // Within the retry count and grace interval the failure ends the whole step
                        // for this run. Past them, this group is skipped so the other clips still sync.
                        if (changeGroup.Count() < maxRetry && delta < graceInterval)
                        {
                            // Example: 4 records and a 5-minute delta are under 30 and 15 minutes,
                            // so the exception is rethrown. With 30 records, or with a 20-minute
                            // delta, control falls through and this clip is skipped.
                            throw;
                        }

                        // Skipping writes nothing, so the group's records stay unchanged and the
                        // delete is attempted again on the next run.
                        continue;
                    }
                }
                else if (changeActions.ChangesToLocal.HasFlag(LocalChanges.UpdateEntity))
                {
                    // check if clip is absent from the web server (has been skipped)
                    if (clipEntity.Data.CustomerClip.DeliverySummaryState == Data.Entities.ClipDeliverySummaryState.Skipped.Value)
                    {
                        // Remove all associated audit records and changes
                        await auditStore.GetAndDelete(clipId, cancellationToken);
                        // Deleting the change records means the skipped clip is not picked up
                        // again, and the permanent store is left as it is.
                        await changesStore.Delete(clipId);
                        continue;
                    }

                    // Otherwise the web copy of the clip replaces the local entry under the same
                    // clip id.
                    await permStore.Upsert(clipId, clipEntity);
                    await auditStore.GetAndDelete(clipId, cancellationToken);
                    await changesStore.Upsert(clipId, timestamp, CustomerClipStateFlags.Synced, cancellationToken);
                    continue;
                }
                else if (changeActions.ChangesToServer.HasFlag(ServerChanges.Upsert))
                {
                    // Register sends the clip under its edit and returns the clip id and delivery
                    // state held by the server.
                    var registerResult = await webCommands.Register(editId, clipEntity.Data.CustomerClip!);

                    // update clip ID to the server-provided ID
                    if (registerResult.ClipId != clipId)
                    {
                        // The entity is changed in place, so the store write below carries the
                        // server id.
                        clipEntity.Data.CustomerClip!.ClipId = registerResult.ClipId;
                    }

                    clipEntity.Data.CustomerClip.DeliverySummaryState = registerResult.State;
                    // The permanent entry is written under the server id, while the audit and
                    // change records below stay keyed by the original group key. When the two ids
                    // differ, the entry under the old id is not removed here.
                    await permStore.Upsert(registerResult.ClipId, clipEntity);

                    var auditGroup = await auditStore.GetAndDelete(changeGroup.Key, cancellationToken);
                    await changesStore.Upsert(changeGroup.Key, timestamp, CustomerClipStateFlags.Synced, cancellationToken);

                    var proc = HasChangesProcessorFactory.GetCompletedChangesProcessor<Data.Entities.UpsertEditorClipCommandResult>(authenticationData: null, dataProvider: webProvider, loggedInfo: auditGroup, editId: MasterStateKeys.PropertiesStateKey);
                    // The processor runs last, after the change record has been marked Synced.
                    await proc.ProcessChanges(cancellationToken);
                }
            }
        };

        return new ssc.SynchronizationChainStep("Clips.Synchronizer", syncClips, online, offline);
    }

    /// <summary>
    /// Creates the assets step. It follows the generic-items sequence of local delete, local update
    /// and server upsert, and it parses asset ids as GUIDs for the remote delete.
    /// </summary>
    public static ssc.SynchronizationChainStep CreateAssetsSynchronizer(Queries.IDataAssetsProvider webProvider, Commands.IDataAssetsCommands webCommands, Data.OfflineSupport.IPermanentStoreFactory permanentStoreFactory, Data.OfflineSupport.IChangesStoreFactory changesStoreFactory, Data.OfflineSupport.Audit.IAuditStoreFactory auditStoreFactory, Pelberia.Data.Web.IOnline online, IOffline offline)
    {
        var permStore = permanentStoreFactory.CreateAssetStore();
        var changesStore = changesStoreFactory.CreateAssetChangesStore();
        var changesFilter = ChangesFilterFactory.CreateAssetChangesFilter(changesStore);
        var auditStore = auditStoreFactory.CreateAssetAuditStore();

        Func<CancellationToken, Task> syncAssets = async cancellationToken =>
        {
            // GetAll is called here without the cancellation token.
            var changeRecords = await changesStore.GetAll();
            // we store entity and delete changes in the same change: first delete
            // Group them by asset id
            var changeGroups = changeRecords.GroupBy(c => c.Data.Entity?.AssetId).ToList();

            // Groups are keyed by the AssetId in each change's entity.
            foreach (var changeGroup in changeGroups)
            {
                string? assetId = changeGroup.Key;
                if (string.IsNullOrEmpty(assetId))
                {
                    continue; //shouldn't happen
                }

                DateTime timestamp = DateTime.Now;
                // As in the generic-items step, the filter receives the fixed properties key
                // instead of the asset id.
                ChangeDatabaseActions changeActions = await changesFilter.ComputeNeededActionsFor(changeGroup, editId: MasterStateKeys.PropertiesStateKey, actualTimestamp: timestamp, cancellationToken);

                bool markedForDeletion = changeActions.ChangesToLocal.HasFlag(LocalChanges.Delete);
                if (markedForDeletion)
                {
                    // Guid.Parse throws FormatException for a non-GUID asset id, which ends the
                    // run before this group's audit group is handled.
                    await webCommands.Delete(Guid.Parse(assetId));
                    var auditGroup = await auditStore.GetAndDelete(changeGroup.Key, cancellationToken);
                    await HasChangesProcessorFactory.GetCompletedChangesProcessor<bool>(authenticationData: null, dataProvider: webProvider, loggedInfo: auditGroup, editId: MasterStateKeys.PropertiesStateKey).ProcessChanges(cancellationToken);
                }
                else if (changeActions.ChangesToLocal.HasFlag(LocalChanges.UpdateEntity))
                {
                    // The local copy is refreshed from the web provider; a null asset skips the
                    // group without marking it.
                    var asset = await GetAssetEntity(webProvider, changeGroup);
                    if (asset == null) continue;
                    await permStore.Upsert(assetId, asset);
                    await auditStore.GetAndDelete(changeGroup.Key, cancellationToken);
                    await changesStore.Upsert(assetId, timestamp, CustomerEditStateFlags.Synced, cancellationToken);
                    continue;
                }
                else if (changeActions.ChangesToServer.HasFlag(ServerChanges.Upsert))
                {
                    // For the upload, the asset is also taken from the web provider through
                    // GetAssetEntity.
                    var asset = await GetAssetEntity(webProvider, changeGroup);
                    if (asset == null) continue;

                    await webCommands.Upsert(changeGroup.Key, asset);

                    var auditGroup = await auditStore.GetAndDelete(changeGroup.Key, cancellationToken);
                    // The Synced mark comes after the upload, so a throwing Upsert leaves the
                    // group pending for the next run.
                    await changesStore.Upsert(changeGroup.Key, timestamp, CustomerEditStateFlags.Synced, cancellationToken);
                    var proc = HasChangesProcessorFactory.GetCompletedChangesProcessor<bool>(authenticationData: null, dataProvider: webProvider, loggedInfo: auditGroup, editId: MasterStateKeys.PropertiesStateKey);
                    await proc.ProcessChanges(cancellationToken);
                }
            }
        };

        return new ssc.SynchronizationChainStep("Assets.Synchronizer", syncAssets, online, offline);
    }

    /// <summary>
    /// Creates the step that uploads each edit's clip order. Groups are keyed by EditId. A local
    /// delete only finishes the audit group, with no web call, and an upsert sends the stored order
    /// through SetOrder.
    /// </summary>
    public static ssc.SynchronizationChainStep CreateClipsOrderSynchronizer(Queries.IDataClipsProvider webProvider, Commands.IDataClipsCommands webCommands, Data.OfflineSupport.IPermanentStoreFactory permanentStoreFactory, Data.OfflineSupport.IChangesStoreFactory changesStoreFactory, Data.OfflineSupport.Audit.IAuditStoreFactory auditStoreFactory, Pelberia.Data.Web.IOnline online, IOffline offline)
    {
        var permStore = permanentStoreFactory.CreateClipsOrderStore();
        var changesStore = changesStoreFactory.CreateClipsOrderChangesStore();
        var changesFilter = ChangesFilterFactory.CreateClipsOrderChangesFilter(changesStore);
        var auditStore = auditStoreFactory.CreateClipsOrderAuditStore();

        Func<CancellationToken, Task> syncEditorClips = async cancellationToken =>
        {
            // Get all customer edit records from the changes database
            var changeRecords = await changesStore.GetAll();
            // Group them by edit id
            var changeGroups = changeRecords.GroupBy(c => c.Data.Entity?.EditId).ToList();

            foreach (var changeGroup in changeGroups)
            {
                // Get the edit id
                string? editId = changeGroup.Key;
                if (string.IsNullOrEmpty(editId)) continue;

                // The current time is passed directly, so the Synced record written further down
                // carries a second, later DateTime.Now.
                ChangeDatabaseActions changeActions = await changesFilter.ComputeNeededActionsFor(changeGroup, editId: MasterStateKeys.PropertiesStateKey, actualTimestamp: DateTime.Now, cancellationToken);

                bool markedForDeletion = changeActions.ChangesToLocal.HasFlag(LocalChanges.Delete);
                if (markedForDeletion)
                {
                    // No remote call is made for a delete here, and the audit group is processed
                    // with the real edit id.
                    var auditGroup = await auditStore.GetAndDelete(editId, cancellationToken);
                    await HasChangesProcessorFactory.GetCompletedChangesProcessor<bool>(authenticationData: null, dataProvider: webProvider, loggedInfo: auditGroup, editId: editId).ProcessChanges(cancellationToken);
                }
                else if (changeActions.ChangesToServer.HasFlag(ServerChanges.Upsert))
                {
                    // The stored order is read under the edit id. When none exists, nothing is
                    // uploaded or marked, and the group stays pending.
                    var clipsOrder = await permStore.Get(editId, cancellationToken);
                    if (clipsOrder != null)
                    {
                        // Guid.Parse throws FormatException for a non-GUID edit id, which ends the
                        // run.
                        await webCommands.SetOrder(Guid.Parse(editId), clipsOrder);

                        var auditGroup = await auditStore.GetAndDelete(editId, cancellationToken);
                        await changesStore.Upsert(editId, DateTime.Now, CustomerEditStateFlags.Synced, cancellationToken);
                        var proc = HasChangesProcessorFactory.GetCompletedChangesProcessor<bool>(authenticationData: null, dataProvider: webProvider, loggedInfo: auditGroup, editId: editId);
                        await proc.ProcessChanges(cancellationToken);
                    }
                }
            }
        };

        return new ssc.SynchronizationChainStep("Clips.Order.Synchronizer", syncEditorClips, online, offline);
    }


    /// <summary>
    /// Creates the local-capture-events step. Groups are keyed by the entity's EditId. A delete
    /// calls the web delete with that id, and an upsert uploads the CaptureEvent of the entry
    /// stored under the fixed properties key.
    /// </summary>
    public static ssc.SynchronizationChainStep CreateLocalCaptureEventsSynchronizer(Queries.IDataLocalCaptureEventsProvider webProvider, Commands.IDataLocalCaptureEventsCommands webCommands, Data.OfflineSupport.IPermanentStoreFactory permanentStoreFactory, Data.OfflineSupport.IChangesStoreFactory changesStoreFactory, Data.OfflineSupport.Audit.IAuditStoreFactory auditStoreFactory, Pelberia.Data.Web.IOnline online, IOffline offline)
    {
        var permStore = permanentStoreFactory.CreateLocalCaptureEventStore();
        var changeStore = changesStoreFactory.CreateLocalCaptureEventChangesStore();
        var changesFilter = ChangesFilterFactory.CreateLocalCaptureEventChangesFilter(changeStore);
        var auditStore = auditStoreFactory.CreateLocalCaptureEventAuditStore();

        Func<CancellationToken, Task> syncEvents = async cancellationToken =>
        {
            // Get all customer edit records from the changes database
            var changeRecords = await changeStore.GetAll(cancellationToken);
            // Group them by edit id
            var changeGroups = changeRecords.GroupBy(c => c.Data.Entity?.EditId).ToList();

            foreach (var changeGroup in changeGroups)
            {
                // Get the edit id
                string? editId = changeGroup.Key;
                if (string.IsNullOrEmpty(editId))
                {
                    // The edit id is mandatory in the remote endpoint. Skip this edit.
                    continue;
                }

                DateTime timestamp = DateTime.Now;
                // The filter receives the fixed properties key, not the group's edit id.
                ChangeDatabaseActions changeActions = await changesFilter.ComputeNeededActionsFor(changeGroup, editId: MasterStateKeys.PropertiesStateKey, actualTimestamp: timestamp, cancellationToken);

                // Check if it's marked for deletion
                bool markedForDeletion = changeActions.ChangesToLocal.HasFlag(LocalChanges.Delete);
                if (markedForDeletion)
                {
                    // The remote delete uses the group's edit id as the identifier.
                    await webCommands.Delete(editId, cancellationToken);
                    var auditGroup = await auditStore.GetAndDelete(editId, cancellationToken);
                    await HasChangesProcessorFactory.GetCompletedChangesProcessor<bool>(authenticationData: null, dataProvider: webProvider, loggedInfo: auditGroup, editId: MasterStateKeys.PropertiesStateKey).ProcessChanges(cancellationToken);
                }
                else if (changeActions.ChangesToServer.HasFlag(ServerChanges.Upsert))
                {
                    // The event to upload is read under the properties key, not under editId.
                    var eventToSync = await permStore.Get(MasterStateKeys.PropertiesStateKey, cancellationToken);
                    if (eventToSync == null) continue;

                    // Only the CaptureEvent part of the stored entry is sent, keyed by the group's
                    // edit id.
                    await webCommands.Upsert(editId, eventToSync.CaptureEvent);

                    var auditGroup = await auditStore.GetAndDelete(changeGroup.Key, cancellationToken);
                    // The Synced record is written under the properties key, while the audit group
                    // above is looked up by the group key.
                    await changeStore.Upsert(MasterStateKeys.PropertiesStateKey, timestamp, CustomerEditStateFlags.Synced, cancellationToken);

                    var proc = HasChangesProcessorFactory.GetCompletedChangesProcessor<bool>(authenticationData: null, dataProvider: webProvider, loggedInfo: auditGroup, editId: MasterStateKeys.PropertiesStateKey);
                    await proc.ProcessChanges(cancellationToken);
                }
            }
        };

        return new ssc.SynchronizationChainStep("Edits.Synchronizer", syncEvents, online, offline);
    }

    /// <summary>
    /// Creates the slides step. It follows the local-capture-events step: it groups by EditId,
    /// deletes remotely by edit id, and uploads the Slide of the entry stored under the properties
    /// key through UpsertSlide.
    /// </summary>
    public static ssc.SynchronizationChainStep CreateSlidesSynchronizer(Queries.IDataClipsProvider webProvider, Commands.IDataClipsCommands webCommands, Data.OfflineSupport.IPermanentStoreFactory permanentStoreFactory, Data.OfflineSupport.IChangesStoreFactory changesStoreFactory, Data.OfflineSupport.Audit.IAuditStoreFactory auditStoreFactory, Pelberia.Data.Web.IOnline online, IOffline offline)
    {
        var permStore = permanentStoreFactory.CreateSlideDataStore();
        var changeStore = changesStoreFactory.CreateSlideDataChangesStore();
        var changesFilter = ChangesFilterFactory.CreateSlideDataChangesFilter(changeStore);
        var auditStore = auditStoreFactory.CreateSlideDataAuditStore();

        Func<CancellationToken, Task> syncSlides = async cancellationToken =>
        {
            // Get all customer edit records from the changes database
            var changeRecords = await changeStore.GetAll(cancellationToken);
            // Group them by edit id
            var changeGroups = changeRecords.GroupBy(c => c.Data.Entity?.EditId).ToList();

            foreach (var changeGroup in changeGroups)
            {
                // Get the edit id
                string? editId = changeGroup.Key;
                if (string.IsNullOrEmpty(editId))
                {
                    // The edit id is mandatory in the remote endpoint. Skip this edit.
                    continue;
                }

                DateTime timestamp = DateTime.Now;
                // The filter receives the fixed properties key, not the group's edit id.
                ChangeDatabaseActions changeActions = await changesFilter.ComputeNeededActionsFor(changeGroup, editId: MasterStateKeys.PropertiesStateKey, actualTimestamp: timestamp, cancellationToken);

                // Check if it's marked for deletion
                bool markedForDeletion = changeActions.ChangesToLocal.HasFlag(LocalChanges.Delete);
                if (markedForDeletion)
                {
                    await webCommands.Delete(editId, cancellationToken);
                    var auditGroup = await auditStore.GetAndDelete(editId, cancellationToken);
                    await HasChangesProcessorFactory.GetCompletedChangesProcessor<bool>(authenticationData: null, dataProvider: webProvider, loggedInfo: auditGroup, editId: MasterStateKeys.PropertiesStateKey).ProcessChanges(cancellationToken);
                }
                else if (changeActions.ChangesToServer.HasFlag(ServerChanges.Upsert))
                {
                    // The slide to upload is read under the properties key; a missing entry skips
                    // the group without marking it.
                    var slideToSync = await permStore.Get(MasterStateKeys.PropertiesStateKey, cancellationToken);
                    if (slideToSync == null) continue;

                    // The ! on Slide only silences the nullable warning; a null Slide is passed on
                    // unchanged.
                    await webCommands.UpsertSlide(editId, slideToSync.Slide!);

                    var auditGroup = await auditStore.GetAndDelete(changeGroup.Key, cancellationToken);
                    // As in the capture-events step, the Synced record goes under the properties
                    // key, while the audit lookup above uses the group key.
                    await changeStore.Upsert(MasterStateKeys.PropertiesStateKey, timestamp, CustomerEditStateFlags.Synced, cancellationToken);

                    var proc = HasChangesProcessorFactory.GetCompletedChangesProcessor<bool>(authenticationData: null, dataProvider: webProvider, loggedInfo: auditGroup, editId: MasterStateKeys.PropertiesStateKey);
                    await proc.ProcessChanges(cancellationToken);
                }
            }
        };

        return new ssc.SynchronizationChainStep("Slides.Synchronizer", syncSlides, online, offline);
    }

    /// <summary>
    /// Creates the application-data step. Unlike the others, it loops over each record of an edit
    /// group and asks the filter again, for the whole group, on every pass. A delete, or a missing
    /// stored entry, ends the group with break, while the upsert branch may run once per record,
    /// using that record's ApplicationId, PublicCode and EditId.
    /// </summary>
    public static ssc.SynchronizationChainStep CreateAppDataSynchronizer(Queries.IDataApplicationStorageProvider webProvider, Commands.IDataApplicationStorageCommands webCommands, Data.OfflineSupport.IPermanentStoreFactory permanentStoreFactory, Data.OfflineSupport.IChangesStoreFactory changesStoreFactory, Data.OfflineSupport.Audit.IAuditStoreFactory auditStoreFactory, Pelberia.Data.Web.IOnline online, IOffline offline)
    {
        var permStore = permanentStoreFactory.CreateApplicationDataStore();
        var changeStore = changesStoreFactory.CreateApplicationDataChangesStore();
        var changesFilter = ChangesFilterFactory.CreateApplicationDataChangesFilter(changeStore);
        var auditStore = auditStoreFactory.CreateApplicationDataAuditStore();

        Func<CancellationToken, Task> syncAppData = async cancellationToken =>
        {
            // Get all edit data records from the changes database
            var changeRecords = await changeStore.GetAll(cancellationToken);
            // Group them by edit id
            var changeGroups = changeRecords.GroupBy(c => c.Data.Entity?.EditId).ToList();

            foreach (var changeGroup in changeGroups)
            {
                // Get the edit id
                string? editId = changeGroup.Key;
                if (string.IsNullOrEmpty(editId)) continue; //out of sync, should never happen


                // Each record of the group gets its own pass; the identifying fields for the web
                // calls come from the current record.
                foreach (var item in changeGroup)
                {
                    DateTime timestamp = DateTime.Now;
                    // The arguments do not depend on item, so each pass asks the filter about the
                    // same group, only with a fresh timestamp.
                    ChangeDatabaseActions changeActions = await changesFilter.ComputeNeededActionsFor(changeGroup, editId: MasterStateKeys.PropertiesStateKey, actualTimestamp: timestamp, cancellationToken);

                    // Check if it's marked for deletion
                    bool markedForDeletion = changeActions.ChangesToLocal.HasFlag(LocalChanges.Delete);
                    if (markedForDeletion)
                    {
                        // The delete passes the edit id, the default public code of
                        // ApplicationBoundDataStorageProvider and the record's ApplicationId
                        // parsed as a GUID. Guid.Parse throws FormatException for a non-GUID id.
                        await webCommands.Delete(editId, publicCode: ablStorage.DefaultPublicCode, Guid.Parse(item.Entity!.ApplicationId), cancellationToken);
                        var auditGroup = await auditStore.GetAndDelete(editId, cancellationToken);
                        await HasChangesProcessorFactory.GetCompletedChangesProcessor<bool>(authenticationData: null, dataProvider: webProvider, loggedInfo: auditGroup, editId: MasterStateKeys.PropertiesStateKey).ProcessChanges(cancellationToken);
                        // `break` ends only this group, whose items all get the same decision, so
                        // the remaining groups are still processed in this run.
                        break;
                    }
                    else if (changeActions.ChangesToServer.HasFlag(ServerChanges.Upsert))
                    {
                        // The payload is read under the properties key and is the same for every
                        // record of the group.
                        var dataToSync = await permStore.Get(MasterStateKeys.PropertiesStateKey, cancellationToken);
                        // `break` ends only this group when the stored data is missing.
                        if (dataToSync == null) break; //shoudn't happen

                        // The upload object combines the current record's ApplicationId,
                        // PublicCode and EditId with the stored Data.
                        var data = new ApplicationBoundData()
                        {
                            ApplicationId = item.Entity!.ApplicationId,
                            PublicCode = item.Entity!.PublicCode,
                            EditId = item.Entity!.EditId,
                            Data = dataToSync.Data
                        };

                        await webCommands.Upsert(data);

                        // The audit group is looked up by the group's edit id on each upsert pass.
                        var auditGroup = await auditStore.GetAndDelete(editId, cancellationToken);
                        // The Synced record is written under the properties key after each upload.
                        await changeStore.Upsert(MasterStateKeys.PropertiesStateKey, timestamp, CustomerEditStateFlags.Synced, cancellationToken);

                        var proc = HasChangesProcessorFactory.GetCompletedChangesProcessor<bool>(authenticationData: null, dataProvider: webProvider, loggedInfo: auditGroup, editId: MasterStateKeys.PropertiesStateKey);
                        await proc.ProcessChanges(cancellationToken);
                    }
                }
            }
        };

        return new ssc.SynchronizationChainStep("AppData.Synchronizer", syncAppData, online, offline);
    }
    /// <summary>
    /// Creates the text-overlay step. Groups are keyed by overlay Id. A local update refreshes the
    /// permanent copy from the web provider, while an upload sends the entry read from the
    /// permanent store under the overlay id.
    /// </summary>
    public static ssc.SynchronizationChainStep CreateTextOverlaySynchronizer(Queries.IDataTextOverlaysProvider webProvider, Commands.ITextOverlaysCommands webCommands, Data.OfflineSupport.IPermanentStoreFactory permanentStoreFactory, Data.OfflineSupport.IChangesStoreFactory changesStoreFactory, Data.OfflineSupport.Audit.IAuditStoreFactory auditStoreFactory, Pelberia.Data.Web.IOnline online, IOffline offline)
    {
        var permStore = permanentStoreFactory.CreateTextOverlayStore();
        var changeStore = changesStoreFactory.CreateTextOverlayChangesStore();
        var changesFilter = ChangesFilterFactory.CreateTextOverlayChangesFilter(changeStore);
        var auditStore = auditStoreFactory.CreateTextOverlayAuditStore();

        Func<CancellationToken, Task> syncOverlays = async cancellationToken =>
        {
            // Get all textOverlay data records from the changes database
            var changeRecords = await changeStore.GetAll(cancellationToken);
            // Group them by OverlayId
            var changeGroups = changeRecords.GroupBy(c => c.Data.Entity?.Id).ToList();

            foreach (var changeGroup in changeGroups)
            {
                // Get the ID
                string? id = changeGroup.Key;
                if (string.IsNullOrEmpty(id)) continue; //out of sync, should never happen


                DateTime timestamp = DateTime.Now;
                // The filter receives the fixed properties key, not the overlay id.
                ChangeDatabaseActions changeActions = await changesFilter.ComputeNeededActionsFor(changeGroup, editId: MasterStateKeys.PropertiesStateKey, actualTimestamp: timestamp, cancellationToken);

                // Check if it's marked for deletion
                bool markedForDeletion = changeActions.ChangesToLocal.HasFlag(LocalChanges.Delete);
                if (markedForDeletion)
                {
                    // Guid.Parse throws FormatException for a non-GUID overlay id, which ends the
                    // run.
                    await webCommands.Delete(Guid.Parse(id), cancellationToken);
                    var auditGroup = await auditStore.GetAndDelete(id, cancellationToken);
                    await HasChangesProcessorFactory.GetCompletedChangesProcessor<bool>(authenticationData: null, dataProvider: webProvider, loggedInfo: auditGroup, editId: MasterStateKeys.PropertiesStateKey).ProcessChanges(cancellationToken);
                }
                else if (changeActions.ChangesToLocal.HasFlag(LocalChanges.UpdateEntity))
                {
                    // Here the overlay is downloaded; if none comes back, the group is skipped
                    // without being marked.
                    var overlay = await GetTextOverlayEntity(webProvider, changeGroup);
                    if (overlay == null) continue;
                    await permStore.Upsert(id, overlay);
                    await auditStore.GetAndDelete(id, cancellationToken);
                    await changeStore.Upsert(id, timestamp, CustomerEditStateFlags.Synced, cancellationToken);
                    continue;
                }
                else if (changeActions.ChangesToServer.HasFlag(ServerChanges.Upsert))
                {
                    // Unlike the assets and generic-items steps, the upload source here is the
                    // local permanent store.
                    var overlayEntity = await permStore.Get(id, cancellationToken);
                    if (overlayEntity == null) continue; //shoudn't happen

                    await webCommands.Upsert(overlayEntity);

                    var auditGroup = await auditStore.GetAndDelete(changeGroup.Key, cancellationToken);
                    // The record is marked Synced under the group key only after the upload
                    // returns.
                    await changeStore.Upsert(changeGroup.Key, timestamp, CustomerEditStateFlags.Synced, cancellationToken);

                    var proc = HasChangesProcessorFactory.GetCompletedChangesProcessor<bool>(authenticationData: null, dataProvider: webProvider, loggedInfo: auditGroup, editId: MasterStateKeys.PropertiesStateKey);
                    await proc.ProcessChanges(cancellationToken);
                }
            }
        };

        return new ssc.SynchronizationChainStep("TextOverlay.Synchronizer", syncOverlays, online, offline);
    }

    /// <summary>
    /// Creates the tagging-templates step. Groups are keyed by template Id. A local update loads
    /// the template through GetTaggingTemplateEntity from the web provider, while an upload loads
    /// it through the same helper from the permanent store, sends it with UpsertEventTag and, if
    /// the server returns a different id, stores a copy under that id.
    /// </summary>
    public static ssc.SynchronizationChainStep CreateTaggingTemplatesSynchronizer(Queries.IDataEventTagsProvider webProvider, Commands.IEventTagsCommands webCommands, Data.OfflineSupport.IPermanentStoreFactory permanentStoreFactory, Data.OfflineSupport.IChangesStoreFactory changesStoreFactory, Data.OfflineSupport.Audit.IAuditStoreFactory auditStoreFactory, Pelberia.Data.Web.IOnline online, IOffline offline)
    {
        var permStore = permanentStoreFactory.CreateTaggingTemplateStore();
        var changeStore = changesStoreFactory.CreateTaggingTemplateChangesStore();
        var changesFilter = ChangesFilterFactory.CreateTaggingTemplateChangesFilter(changeStore);
        var auditStore = auditStoreFactory.CreateTaggingTemplateAuditStore();

        Func<CancellationToken, Task> syncTemplates = async cancellationToken =>
        {
            // Get all customer edit records from the changes database
            var changeRecords = await changeStore.GetAll(cancellationToken);
            // Group them by edit id
            var changeGroups = changeRecords.GroupBy(c => c.Data.Entity?.Id).ToList();

            foreach (var changeGroup in changeGroups)
            {
                // Get the edit id
                string? templateId = changeGroup.Key;
                if (string.IsNullOrEmpty(templateId)) continue;

                DateTime timestamp = DateTime.Now;
                // The filter receives the fixed properties key, not the template id.
                ChangeDatabaseActions changeActions = await changesFilter.ComputeNeededActionsFor(changeGroup, editId: MasterStateKeys.PropertiesStateKey, actualTimestamp: timestamp, cancellationToken);

                // Check if it's marked for deletion
                bool markedForDeletion = changeActions.ChangesToLocal.HasFlag(LocalChanges.Delete);
                if (markedForDeletion)
                {
                    // DeleteEventTag receives the group's template id.
                    await webCommands.DeleteEventTag(templateId, cancellationToken);
                    var auditGroup = await auditStore.GetAndDelete(templateId, cancellationToken);
                    await HasChangesProcessorFactory.GetCompletedChangesProcessor<bool>(authenticationData: null, dataProvider: webProvider, loggedInfo: auditGroup, editId: MasterStateKeys.PropertiesStateKey).ProcessChanges(cancellationToken);
                }
                else if (changeActions.ChangesToLocal.HasFlag(LocalChanges.UpdateEntity))
                {
                    // A null template skips the group without writing to any store.
                    var templateToDownload = await GetTaggingTemplateEntity(webProvider, changeGroup);
                    if (templateToDownload == null) continue;
                    await permStore.Upsert(templateId, templateToDownload);
                    await auditStore.GetAndDelete(templateId, cancellationToken);
                    await changeStore.Upsert(templateId, timestamp, CustomerEditStateFlags.Synced, cancellationToken);
                    continue;
                }
                else if (changeActions.ChangesToServer.HasFlag(ServerChanges.Upsert))
                {
                    // Same helper as in the download branch, this time given the permanent store
                    // instead of the web provider.
                    var templateToSync = await GetTaggingTemplateEntity(permStore, changeGroup);
                    if (templateToSync == null) continue;

                    // The returned id is compared with the group key to detect a server-assigned
                    // id.
                    var updateId = await webCommands.UpsertEventTag(templateToSync, cancellationToken);
                    if (updateId != changeGroup.Key)
                    {
                        // The with expression makes a copy that carries the new Id, and the copy
                        // is stored under that id. The entry under the old id is not removed here,
                        // and the audit and change records stay keyed by the old id.
                        templateToSync = templateToSync with { Id = updateId };
                        await permStore.Upsert(updateId, templateToSync);
                    }

                    var auditGroup = await auditStore.GetAndDelete(changeGroup.Key, cancellationToken);
                    await changeStore.Upsert(changeGroup.Key, timestamp, CustomerEditStateFlags.Synced, cancellationToken);

                    var proc = HasChangesProcessorFactory.GetCompletedChangesProcessor<bool>(authenticationData: null, dataProvider: webProvider, loggedInfo: auditGroup, editId: MasterStateKeys.PropertiesStateKey);
                    await proc.ProcessChanges(cancellationToken);
                }
            }
        };

        return new ssc.SynchronizationChainStep("TaggingTemplates.Synchronizer", syncTemplates, online, offline);
    }

    /// <summary>
    /// Creates the event-tags step, which takes an extra idFactory to rewrite a tag when the server
    /// assigns a new id. Its delete check and upsert check are independent ifs, so one group can be
    /// deleted remotely and then uploaded in the same pass. An upsert is triggered by either the
    /// Upsert or the UpsertBinary server flag.
    /// </summary>
    public static ssc.SynchronizationChainStep CreateEventTagsSynchronizer(Queries.IDataEventTagsProvider webProvider, Commands.IEventTagsCommands webCommands, Data.OfflineSupport.IPermanentStoreFactory permanentStoreFactory, Data.OfflineSupport.IChangesStoreFactory changesStoreFactory, Data.OfflineSupport.Audit.IAuditStoreFactory auditStoreFactory, Pelberia.Data.Web.IOnline online, IOffline offline, Data.OfflineSupport.IdFactory idFactory)
    {
        var permStore = permanentStoreFactory.CreateEventTagStore();
        var changeStore = changesStoreFactory.CreateEventTagChangesStore();
        var changesFilter = ChangesFilterFactory.CreateEventTagChangesFilter(changeStore);
        var auditStore = auditStoreFactory.CreateEventTagAuditStore();

        Func<CancellationToken, Task> syncTags = async cancellationToken =>
        {
            // Get all customer edit records from the changes database
            var changeRecords = await changeStore.GetAll(cancellationToken);
            // Group them by edit id
            var changeGroups = changeRecords.GroupBy(c => c.Data.Entity?.Id).ToList();

            foreach (var changeGroup in changeGroups)
            {
                // Get the edit id
                string? templateId = changeGroup.Key;
                if (string.IsNullOrEmpty(templateId))
                {
                    // The edit id is mandatory in the remote endpoint. Skip this edit.
                    continue;
                }

                DateTime timestamp = DateTime.Now;
                // The filter receives the fixed properties key, not the tag id.
                ChangeDatabaseActions changeActions = await changesFilter.ComputeNeededActionsFor(changeGroup, editId: MasterStateKeys.PropertiesStateKey, actualTimestamp: timestamp, cancellationToken);

                // Check if it's marked for deletion
                bool markedForDeletion = changeActions.ChangesToLocal.HasFlag(LocalChanges.Delete);
                if (markedForDeletion)
                {
                    // DeleteEvent is called with the group's id.
                    await webCommands.DeleteEvent(templateId, cancellationToken);
                    var auditGroup = await auditStore.GetAndDelete(templateId, cancellationToken);
                    await HasChangesProcessorFactory.GetCompletedChangesProcessor<bool>(authenticationData: null, dataProvider: webProvider, loggedInfo: auditGroup, editId: MasterStateKeys.PropertiesStateKey).ProcessChanges(cancellationToken);
                }

                // No continue follows the delete above, so this check also runs for a group that
                // has just been deleted.
                bool shouldUpdateEntity = changeActions.ChangesToServer.HasFlag(ServerChanges.Upsert) || changeActions.ChangesToServer.HasFlag(ServerChanges.UpsertBinary);
                if (shouldUpdateEntity)
                {
                    // The tag to upload is loaded through GetEventTagEntity with the web provider;
                    // a null result skips the group.
                    var tagToSync = await GetEventTagEntity(webProvider, changeGroup);
                    if (tagToSync == null) continue;

                    var updateId = await webCommands.UpsertEvent(tagToSync, cancellationToken);
                    if (updateId != changeGroup.Key)
                    {
                        // idFactory.UpdateEventTag produces the tag under the new id, and the
                        // result is stored under that id. The audit and change records stay keyed
                        // by the old id.
                        tagToSync = await idFactory.UpdateEventTag(tagToSync, updateId);
                        await permStore.Upsert(updateId, tagToSync);
                    }

                    var auditGroup = await auditStore.GetAndDelete(changeGroup.Key, cancellationToken);
                    await changeStore.Upsert(changeGroup.Key, timestamp, CustomerEditStateFlags.Synced, cancellationToken);

                    var proc = HasChangesProcessorFactory.GetCompletedChangesProcessor<bool>(authenticationData: null, dataProvider: webProvider, loggedInfo: auditGroup, editId: MasterStateKeys.PropertiesStateKey);
                    await proc.ProcessChanges(cancellationToken);
                }
            }
        };

        return new ssc.SynchronizationChainStep("TaggingTemplates.Synchronizer", syncTags, online, offline);
    }

    /// <summary>
    /// Creates the image-overlay step. Groups are keyed by ImageId. A local update downloads the
    /// image bytes into the permanent store, and an upload sends the stored Data bytes through
    /// UpsertImage.
    /// </summary>
    public static ssc.SynchronizationChainStep CreateImageOverlaySynchronizer(Queries.IDataTextOverlaysProvider webProvider, Commands.ITextOverlaysCommands webCommands, Data.OfflineSupport.IPermanentStoreFactory permanentStoreFactory, Data.OfflineSupport.IChangesStoreFactory changesStoreFactory, Data.OfflineSupport.Audit.IAuditStoreFactory auditStoreFactory, Pelberia.Data.Web.IOnline online, IOffline offline)
    {
        var permStore = permanentStoreFactory.CreateImageOverlayStore();
        var changeStore = changesStoreFactory.CreateImageOverlayChangesStore();
        var changesFilter = ChangesFilterFactory.CreateImageOverlayChangesFilter(changeStore);
        var auditStore = auditStoreFactory.CreateImageOverlayAuditStore();

        Func<CancellationToken, Task> syncImages = async cancellationToken =>
        {
            var changeRecords = await changeStore.GetAll(cancellationToken);
            // Group them by imageId
            var changeGroups = changeRecords.GroupBy(c => c.Data.Entity?.ImageId).ToList();

            foreach (var changeGroup in changeGroups)
            {
                // Get the imageId
                string? imageId = changeGroup.Key;
                if (string.IsNullOrEmpty(imageId))
                {
                    // The edit id is mandatory in the remote endpoint. Skip this edit.
                    continue;
                }

                DateTime timestamp = DateTime.Now;
                // The filter receives the fixed properties key, not the image id.
                ChangeDatabaseActions changeActions = await changesFilter.ComputeNeededActionsFor(changeGroup, editId: MasterStateKeys.PropertiesStateKey, actualTimestamp: timestamp, cancellationToken);

                // Check if it's marked for deletion
                bool markedForDeletion = changeActions.ChangesToLocal.HasFlag(LocalChanges.Delete);
                if (markedForDeletion)
                {
                    await webCommands.DeleteImage(imageId, cancellationToken);
                    var auditGroup = await auditStore.GetAndDelete(imageId, cancellationToken);
                    await HasChangesProcessorFactory.GetCompletedChangesProcessor<bool>(authenticationData: null, dataProvider: webProvider, loggedInfo: auditGroup, editId: MasterStateKeys.PropertiesStateKey).ProcessChanges(cancellationToken);
                }
                else if (changeActions.ChangesToLocal.HasFlag(LocalChanges.UpdateEntity))
                {
                    // GetImageOverlayEntity never returns null, so this branch needs no null check
                    // before the store write.
                    var overlay = await GetImageOverlayEntity(webProvider, changeGroup);
                    await permStore.Upsert(imageId, overlay);
                    await auditStore.GetAndDelete(imageId, cancellationToken);
                    await changeStore.Upsert(imageId, timestamp, CustomerEditStateFlags.Synced, cancellationToken);
                    continue;
                }
                else if (changeActions.ChangesToServer.HasFlag(ServerChanges.Upsert))
                {
                    // The bytes to upload come from the permanent store; a missing entry skips the
                    // group without marking it.
                    var overlayEntity = await permStore.Get(imageId, cancellationToken);
                    if (overlayEntity == null) continue; //shoudn't happen

                    // The image id and the stored bytes are sent with the cancellation token.
                    await webCommands.UpsertImage(imageId, overlayEntity.Data, cancellationToken);

                    var auditGroup = await auditStore.GetAndDelete(changeGroup.Key, cancellationToken);
                    await changeStore.Upsert(changeGroup.Key, timestamp, CustomerEditStateFlags.Synced, cancellationToken);

                    var proc = HasChangesProcessorFactory.GetCompletedChangesProcessor<bool>(authenticationData: null, dataProvider: webProvider, loggedInfo: auditGroup, editId: MasterStateKeys.PropertiesStateKey);
                    await proc.ProcessChanges(cancellationToken);
                }
            }
        };

        return new ssc.SynchronizationChainStep("TextOverlay.Images.Synchronizer", syncImages, online, offline);
    }

    /// <summary>
    /// Creates the step that reports watched clips. It has no permanent or audit store. It flattens
    /// each group's record values into clip details and, when the server actions call for an upsert
    /// with no delete, sends the clip revisions through SetClipsViewed and rewrites the group as
    /// Synced clip selections.
    /// </summary>
    public static ssc.SynchronizationChainStep CreateClipWatchedSynchronizer(Commands.IDataCommonCommands webCommands, Data.OfflineSupport.IChangesStoreFactory changesStoreFactory, Pelberia.Data.Web.IOnline online, IOffline offline)
    {
        var changeStore = changesStoreFactory.CreateClipWatchedChangesStore();
        var changesFilter = ChangesFilterFactory.CreateClipWatchedFilter(changeStore);

        Func<CancellationToken, Task> syncClipWatched = async cancellationToken =>
        {
            var changeRecords = await changeStore.GetAll();
            // Records here carry a Key and a Value collection. Grouping by Key and flattening
            // every Value gathers all changes for one key.
            var changeGroups = changeRecords.GroupBy(c => c.Key).ToList();

            foreach (var changeGroup in changeGroups)
            {
                // All changes for the key, from every record in the group, are collected before
                // any decision is made.
                var clipDetails = changeGroup.SelectMany(c => c.Value).Select(c => c.Data.Entity!).ToList();

                DateTime timestamp = DateTime.Now;
                ChangeDatabaseActions changeActions = await changesFilter.ComputeNeededActionsFor(changeGroup, editId: MasterStateKeys.PropertiesStateKey, actualTimestamp: timestamp, cancellationToken);

                // This step reads the delete flag from the server actions instead of the local
                // ones, and a delete flag only suppresses the upload.
                bool markedForDeletion = changeActions.ChangesToServer.HasFlag(ServerChanges.Delete);
                if (!markedForDeletion && changeActions.ChangesToServer.HasFlag(ServerChanges.Upsert))
                {
                    // Each clip contributes its ClipId and Rev; Select does not merge repeated
                    // clips, so they are sent as they are.
                    var revisions = clipDetails.Select(c => new ClipRevision() { ClipId = c.Data.CustomerClip.ClipId, Rev = c.Rev }).ToList();

                    await webCommands.SetClipsViewed(revisions);

                    // The rewritten selections keep Id, Rev and ClipId and set Order and Rotate to
                    // 0.
                    var clips = clipDetails.Select(c => new ClipSelection() { Id = c.Id, Rev = c.Rev, ClipId = c.Data.CustomerClip.ClipId, Order = 0, Rotate = 0 }).ToList();

                    // This change-store overload stores the selection list together with the key,
                    // time and Synced flag.
                    await changeStore.Upsert(changeGroup.Key, clips, timestamp, CustomerClipStateFlags.Synced, cancellationToken);
                }
            }
        };

        return new ssc.SynchronizationChainStep("ClipWatched.Synchronizer", syncClipWatched, online, offline);
    }

    /// <summary>
    /// Creates the editor-folders step. A delete is attempted remotely and locally inside a try; on
    /// failure an EditorFolderDelete audit record is written and the exception is rethrown, which
    /// ends the run. Otherwise a local update stores the folder carried by the change record, and
    /// every other group ends with audit processing and a Synced mark, whether or not an upload
    /// happened.
    /// </summary>
    public static ssc.SynchronizationChainStep CreateEditorFoldersSynchronizer(Queries.IDataEditorFoldersProvider webProvider, Commands.IDataEditorFoldersCommands webCommands, Data.OfflineSupport.IPermanentStoreFactory permanentStoreFactory, Data.OfflineSupport.IChangesStoreFactory changesStoreFactory, Data.OfflineSupport.Audit.IAuditStoreFactory auditStoreFactory, Pelberia.Data.Web.IOnline online, IOffline offline)
    {
        var permStore = permanentStoreFactory.CreateEditorFolderStore();
        var changeStore = changesStoreFactory.CreateEditorFolderChangeStore();
        var changesFilter = ChangesFilterFactory.CreateEditorFolderChangesFilter(changeStore);
        var auditStore = auditStoreFactory.CreateEditorFolderAuditStore();

        Func<CancellationToken, Task> syncFolders = async cancellationToken =>
        {
            var changeRecords = await changeStore.GetAll();
            // Groups are keyed by the record Key, not by an entity property.
            var changeGroups = changeRecords.GroupBy(c => c.Key).ToList();

            foreach (var changeGroup in changeGroups)
            {
                string? folderId = changeGroup.Key;
                if (string.IsNullOrEmpty(folderId)) continue; // shouldn't happen

                DateTime timestamp = DateTime.Now;
                ChangeDatabaseActions changeActions = await changesFilter.ComputeNeededActionsFor(changeGroup, editId: MasterStateKeys.PropertiesStateKey, actualTimestamp: timestamp, cancellationToken);

                // Check if it's marked for deletion
                bool markedForDeletion = changeActions.ChangesToLocal.HasFlag(LocalChanges.Delete);
                if (markedForDeletion)
                {
                    try
                    {
                        // The local entry is removed only after the remote delete returns, so a
                        // throwing web call leaves the folder in the permanent store.
                        await webCommands.DeleteEditorFolder(folderId);
                        await permStore.Delete(folderId);
                        var auditGroup = await auditStore.GetAndDelete(folderId, cancellationToken);
                        await HasChangesProcessorFactory.GetCompletedChangesProcessor<bool>(authenticationData: null, dataProvider: webProvider, loggedInfo: auditGroup, editId: MasterStateKeys.PropertiesStateKey).ProcessChanges(cancellationToken);
                    }
                    catch (Exception)
                    {
                        // The failure is recorded in the audit store with a fresh time before the
                        // rethrow, which stops the loop, so later groups wait for the next run.
                        await auditStore.WriteAuditRecord(folderId, OfflineActivity.UserAction, DateTime.Now, OfflineActivity.EditorFolderDelete);
                        throw;
                    }

                    continue;
                }

                if (changeActions.ChangesToLocal.HasFlag(LocalChanges.UpdateEntity))
                {
                    // The folder comes from the first change record that carries one, not from the
                    // web provider.
                    var folder = changeGroup.Select(c => c.Data.Entity?.Folder).FirstOrDefault(f => f != null);
                    if (folder == null) continue;
                    await permStore.Upsert(folderId, new Data.Entities.EditorFolderEntity(folder));
                    await auditStore.GetAndDelete(folderId, cancellationToken);
                    await changeStore.Upsert(folderId, timestamp, CustomerEditStateFlags.Synced, cancellationToken);
                    continue;
                }

                // This is a separate if, not an else-if, so groups flagged for neither action
                // still reach the audit and Synced steps below.
                if (changeActions.ChangesToServer.HasFlag(ServerChanges.Upsert))
                {
                    var folderEntity = await permStore.Get(folderId, cancellationToken);
                    if (folderEntity == null) continue; //shouldnt happen
                    await webCommands.UpsertEditorFolder(folderEntity.GetWebObject());
                }

                // Reached by every group that was neither deleted nor updated locally; it marks
                // the group Synced even when no upload was flagged.
                var auditProc = await auditStore.GetAndDelete(folderId, cancellationToken);
                await changeStore.Upsert(folderId, timestamp, CustomerEditStateFlags.Synced, cancellationToken);
                var proc = HasChangesProcessorFactory.GetCompletedChangesProcessor<bool>(authenticationData: null, dataProvider: webProvider, loggedInfo: auditProc, editId: MasterStateKeys.PropertiesStateKey);
                await proc.ProcessChanges(cancellationToken);
            }
        };

        return new ssc.SynchronizationChainStep("EditorFolders.Synchronizer", syncFolders, online, offline);
    }


    /// <summary>
    /// Creates the chat-message step, built like the editor-folders step: a guarded remote delete
    /// that writes an audit record and rethrows on failure, a local update from the message carried
    /// by a change record, an optional SendMessage upload, and then audit processing and a Synced
    /// mark for every group that reaches the end.
    /// </summary>
    public static ssc.SynchronizationChainStep CreateChatMessageSynchronizer(Queries.IDataChatMessagesProvider webProvider, Commands.IDataChatMessagesCommands webCommands, Data.OfflineSupport.IPermanentStoreFactory permanentStoreFactory, Data.OfflineSupport.IChangesStoreFactory changesStoreFactory, Data.OfflineSupport.Audit.IAuditStoreFactory auditStoreFactory, Pelberia.Data.Web.IOnline online, IOffline offline)
    {
        var permStore = permanentStoreFactory.CreateChatMessageStore();
        var changeStore = changesStoreFactory.CreateChatMessageChangesStore();
        var changesFilter = ChangesFilterFactory.CreateChatMessageChangesFilter(changeStore);
        var auditStore = auditStoreFactory.CreateChatMessageAuditStore();

        Func<CancellationToken, Task> syncChatMessages = async cancellationToken =>
        {
            var changeRecords = await changeStore.GetAll();
            // Groups are keyed by the record Key, as in the editor-folders step.
            var changeGroups = changeRecords.GroupBy(c => c.Key).ToList();

            foreach (var changeGroup in changeGroups)
            {
                // Get the change group
                string? entityId = changeGroup.Key;
                if (string.IsNullOrEmpty(entityId)) continue; // shouldn't happen

                DateTime timestamp = DateTime.Now;
                ChangeDatabaseActions changeActions = await changesFilter.ComputeNeededActionsFor(changeGroup, editId: MasterStateKeys.PropertiesStateKey, actualTimestamp: timestamp, cancellationToken);

                // Check if it's marked for deletion
                bool markedForDeletion = changeActions.ChangesToLocal.HasFlag(LocalChanges.Delete);
                if (markedForDeletion)
                {
                    try
                    {
                        await webCommands.DeleteMessage(entityId);
                        // Unlike the folders step, the change records are deleted right after the
                        // remote delete, before the permanent entry.
                        await changeStore.Delete(entityId);
                        await permStore.Delete(entityId);
                        var auditGroup = await auditStore.GetAndDelete(entityId, cancellationToken);

                        await HasChangesProcessorFactory.GetCompletedChangesProcessor<bool>(authenticationData: null, dataProvider: webProvider, loggedInfo: auditGroup, editId: MasterStateKeys.PropertiesStateKey).ProcessChanges(cancellationToken);
                    }
                    catch (Exception)
                    {
                        // ChatMessageDelete is recorded with a fresh time, then the exception
                        // propagates and ends the run.
                        await auditStore.WriteAuditRecord(entityId, OfflineActivity.UserAction, DateTime.Now, OfflineActivity.ChatMessageDelete);
                        throw;
                    }

                    continue;
                }

                if (changeActions.ChangesToLocal.HasFlag(LocalChanges.UpdateEntity))
                {
                    // The message is taken from the first change record that carries one.
                    var changeEntity = changeGroup.Select(c => c.Data.Entity?.ChatMessage).FirstOrDefault(f => f != null);
                    if (changeEntity == null) continue;
                    await permStore.Upsert(entityId, new Data.Entities.ChatMessageEntity(changeEntity));
                    await auditStore.GetAndDelete(entityId, cancellationToken);
                    await changeStore.Upsert(entityId, timestamp, CustomerEditStateFlags.Synced, cancellationToken);
                    continue;
                }

                // A separate if again, so groups with no upload flag still fall through to the
                // Synced mark.
                if (changeActions.ChangesToServer.HasFlag(ServerChanges.Upsert))
                {
                    var messageEntity = await permStore.Get(entityId, cancellationToken);
                    if (messageEntity == null) continue; //shouldnt happen
                    // The web object built from the stored entity is sent through SendMessage.
                    await webCommands.SendMessage(messageEntity.GetWebObject());
                }

                // Reached by every group that was neither deleted nor updated locally, including
                // groups without an upload flag.
                var auditProc = await auditStore.GetAndDelete(entityId, cancellationToken);
                await changeStore.Upsert(entityId, timestamp, CustomerEditStateFlags.Synced, cancellationToken);
                var proc = HasChangesProcessorFactory.GetCompletedChangesProcessor<bool>(authenticationData: null, dataProvider: webProvider, loggedInfo: auditProc, editId: MasterStateKeys.PropertiesStateKey);
                await proc.ProcessChanges(cancellationToken);
            }
        };

        return new ssc.SynchronizationChainStep("ChatMessages.Synchronizer", syncChatMessages, online, offline);
    }
}
