/*
 * Pushes locally recorded change sets to the online service, either one entity at a time or in
 * bulk with a per-entity fallback. For each change group, a seed factory fetches the current
 * online copy. The group's changes are then merged onto that copy, or onto the entity's last local
 * state when there is none, and the result is committed online. After a successful commit, the
 * permanent offline store is updated and the change set is dropped. A group whose online query
 * fails with any status other than NotFound is skipped, so its changes stay stored. All store
 * writes go through IOffline.TryCommand and all online calls through IOnline, and most of them
 * carry an AuditContext describing the sync step.
 */
using Pelberia.Data.Local;
using Pelberia.Data.OfflineSupport;
using Pelberia.Data.OfflineSupport.Audit;
using Pelberia.Data.Utils;
using Pelberia.Data.Web;
using System;
using System.Collections.Generic;
using System.Net;
using System.Threading.Tasks;


namespace Pelberia.Data.Composition.OfflineSupport.Synchronization;

internal static partial class DataSynchronizerFactory
{

    /// <summary>
    /// Syncs each group through a single commit delegate, whatever kind of change the group holds,
    /// and its online query carries no audit context. A failed commit that does not set
    /// DropLocalChanges leaves the change set untouched and does not mark it failed.
    /// </summary>
    private static async Task SyncToOnline<T>(IDictionary<string, ChangeSet<T>> changesGroups,
                                             IPermanentStore<T> permanentStore,
                                             IChangesStore<T> changesStore,
                                             IAuditStore<T> auditStore,
                                             Func<KeyValuePair<string, ChangeSet<T>>, Task<T>> seedEntityFactory,
                                             Func<T, Task> commitEntityChangesOnline,
                                             IOnline online,
                                             IOffline offline)
    {

        foreach (var changeGroup in changesGroups)
        {

            // NotFound counts as "entity absent online" and processing continues; any other
            // unsuccessful query skips the group.
            var onlineResult = await online.TryQuery(() => seedEntityFactory(changeGroup));

            if (!onlineResult.Success && onlineResult.HttpStatus != HttpStatusCode.NotFound)
                continue;

            var changedEntity = onlineResult.Result;

            //if we have local created entities but the same entity already exist online, then the user himself already synced changes, so we can drop the changeset;
            if (changedEntity != null && changeGroup.Value.IsCreated)
            {

                // Dropping a change set is audited as a Delete on Transient storage, because what
                // is removed is the pending changes, not the entity.
                await offline.TryCommand(() => changesStore.DropChanges(changeGroup.Value),
                                            new AuditContext<T>(OperationMode.Sync, OperationType.Delete, StorageType.Transient, auditStore, [changeGroup.Key]));


                Logger.Warning("Dropping change set for <{EntityType}> id:{EntityId} - Already existing entity online",
                         typeof(T),
                         changeGroup.Key);

                continue;
            }



            // ApplyChanges receives the online copy, which can be null after a NotFound, together
            // with the group's pending changes.
            changedEntity = MergingStrategies.ApplyChanges(changedEntity, changeGroup.Value);

            // The outcome of this commit decides both the permanent-store refresh and whether the
            // change set is dropped.
            var onlineSuccess = await online.TryCommand(() => commitEntityChangesOnline(changedEntity),
                                                        new AuditContext<T>(OperationMode.Sync, OperationType.Update, StorageType.Transient, auditStore, [changedEntity]));

            //makes the online version permanent, but only if we found some online copy
            if (onlineResult.Success && onlineSuccess.Success)
                await offline.TryCommand(() =>
                                         {
                                             // Refresh is synchronous, so it is wrapped to return
                                             // a completed task. It runs only when both the query
                                             // and the commit succeeded, so after a NotFound the
                                             // committed entity is not written to the permanent
                                             // store here.
                                             permanentStore.Refresh([changedEntity]);
                                             return Task.CompletedTask;
                                         },
                                         new AuditContext<T>(OperationMode.Sync, OperationType.Update, StorageType.Offline, auditStore, [changedEntity]));


            //clears the changed data, since it was already synced or no longer exists online
            if (onlineSuccess.Success || onlineSuccess.DropLocalChanges)
                await offline.TryCommand(() => changesStore.DropChanges(changeGroup.Value),
                                            new AuditContext<T>(OperationMode.Sync, OperationType.Delete, StorageType.Transient, auditStore, [changeGroup.Key]));

        }
    }

    /// <summary>
    /// Chooses a create, update or delete commit per group from the change set flags. A group that
    /// is both created and deleted is dropped without contacting the server. A created group whose
    /// entity already exists online is dropped. A deleted or update-only group whose entity is
    /// missing online is dropped. Every other group is committed, and a failure that does not set
    /// DropLocalChanges marks the change set failed.
    /// </summary>
    private static async Task SyncToOnline<T>(IDictionary<string, ChangeSet<T>> changesGroups,
                                              IPermanentStore<T> permanentStore,
                                              IChangesStore<T> changesStore,
                                              IAuditStore<T> auditStore,
                                              Func<KeyValuePair<string, ChangeSet<T>>, Task<T>> seedEntityFactory,
                                              Func<T, Task> commitEntityCreateOnline,
                                              Func<T, Task> commitEntityUpdateOnline,
                                              Func<string, Task> commitEntityDeleteOnline,
                                              IOnline online,
                                              IOffline offline)
    {

        foreach (var changeGroup in changesGroups)
        {


            // Update is the default; the created and deleted branches below replace both the
            // delegate and the audit type.
            Func<T, Task> commitOnline = commitEntityUpdateOnline;
            var auditOperationType = OperationType.Update;

            //ignore temporary changes
            if (changeGroup.Value.IsCreated && changeGroup.Value.IsDeleted)
            {

                // An entity created and deleted locally never reached the server, so its changes
                // are discarded without any online call.
                await offline.TryCommand(() => changesStore.DropChanges(changeGroup.Value), 
                                            new AuditContext<T>(OperationMode.Sync, OperationType.Delete, StorageType.Transient, auditStore, [changeGroup.Key]));

                continue;
            }



            // The lookup is audited as a Check against Online storage, keyed by the group key.
            var onlineResult = await online.TryQuery(() => seedEntityFactory(changeGroup),
                                                     new AuditContext<T>(OperationMode.Sync, OperationType.Check, StorageType.Online, auditStore, [changeGroup.Key]));

            // Any failure other than NotFound leaves the change set stored and untouched for this
            // run.
            if (!onlineResult.Success && onlineResult.HttpStatus != HttpStatusCode.NotFound)
                continue;

            var changedEntity = onlineResult.Result;


            if (changeGroup.Value.IsCreated)
            {
                //if we have local created entities but the same entity already exist online, then the user himself already synced changes, so we can drop the changeset;
                if (changedEntity != null)
                {

                    await offline.TryCommand(() => changesStore.DropChanges(changeGroup.Value),
                                             new AuditContext<T>(OperationMode.Sync, OperationType.Delete, StorageType.Transient, auditStore, [changeGroup.Key]));

                    Logger.Warning("Dropping change set for <{EntityType}> id:{EntityId} - Already existing entity online",
                         typeof(T),
                         changeGroup.Key);

                    continue;
                }

                // Only a created group with no online copy reaches this point, and it switches to
                // the create commit.
                commitOnline = commitEntityCreateOnline;
                auditOperationType = OperationType.Add;

            }

            if (changeGroup.Value.IsDeleted || changeGroup.Value.HasUpdatesOnly)
            {
                //if we have local deleted entities but the same entity no longer exist online,
                //then the user himself already deleted it, so we can drop the changeset;
                //in case of updates the same solution; if we previously deleted the remote entity
                //then we can safely discard the changes
                if (changedEntity == null)
                {

                    await offline.TryCommand(() => changesStore.DropChanges(changeGroup.Value),
                                             new AuditContext<T>(OperationMode.Sync, OperationType.Delete, StorageType.Transient, auditStore, [changeGroup.Key]));

                    Logger.Warning("Dropping change set for <{EntityType}> id:{EntityId} - Entity not found online",
                          typeof(T),
                          changeGroup.Key);

                    continue;
                }

            }

 
            

            // A created entity has no online copy, so its last local state is sent; otherwise the
            // changes are merged onto the fresh online copy, so fields changed remotely but not
            // locally keep their online values.
            changedEntity = changedEntity != null ? MergingStrategies.ApplyChanges(changedEntity, changeGroup.Value) : changeGroup.Value.GetEntityLastState();

            // This context records the full entity; the delete case below replaces it with one
            // keyed only by the group key.
            var syncAuditContext = new AuditContext<T>(OperationMode.Sync, auditOperationType, StorageType.Online, auditStore, [changedEntity]);

            if (changeGroup.Value.IsDeleted)
            {
                // The delete delegate ignores the entity argument and passes the group key, so the
                // merged entity computed above goes unused for deletes.
                commitOnline = _ => commitEntityDeleteOnline(changeGroup.Key);
                auditOperationType = OperationType.Delete;
                syncAuditContext = new AuditContext<T>(OperationMode.Sync, auditOperationType, StorageType.Online, auditStore, [changeGroup.Key]);
            }


            // Commits through the delegate and audit context chosen above.
            var onlineSuccess = await online.TryCommand(() => commitOnline(changedEntity), syncAuditContext);


            //informs off-line store about finalized state
            if (onlineSuccess.Success)
            {
                if (changeGroup.Value.IsDeleted)
                {
                    await offline.TryCommand(() =>
                                             {
                                                 // A successful online delete removes the entity from
                                                 // the permanent store by key rather than refreshing
                                                 // it.
                                                 permanentStore.Remove([changeGroup.Key]);
                                                 return Task.CompletedTask;
                                             },
                                             new AuditContext<T>(OperationMode.Sync, OperationType.Delete, StorageType.Offline, auditStore, [changeGroup.Key]));
                }
                else
                {
                     // The permanent store takes the entity exactly as committed, audited with Add
                     // or Update to match the online operation.
                     await offline.TryCommand(() =>
                                              {
                                                  permanentStore.Refresh([changedEntity]);
                                                  return Task.CompletedTask;
                                              },
                                              new AuditContext<T>(OperationMode.Sync, auditOperationType, StorageType.Offline, auditStore, [changedEntity]));
                }

            }


            //clears the changed data, since it was already synced or no longer exists online
            if (onlineSuccess.Success || onlineSuccess.DropLocalChanges)
            {

                // DropLocalChanges lets a failed commit still discard the changes, as in the
                // NotFound cases handled above.
                await offline.TryCommand(() => changesStore.DropChanges(changeGroup.Value),
                                         new AuditContext<T>(OperationMode.Sync, OperationType.Delete, StorageType.Transient, auditStore, [changeGroup.Key]));

                Logger.Information("Successfully synced single <{EntityType}> record, id: {id}",
                           typeof(T),
                           changeGroup.Key);


            }
            else
            {

                // Marking the change set failed has no audit context, unlike the other store
                // commands here.
                await offline.TryCommand(() =>
                                         {
                                             changesStore.SetChangesFailed(changeGroup.Value);
                                             return Task.CompletedTask;
                                         });


                // Logs the group's RetriedCount as read from the change set after SetChangesFailed
                // has run.
                Logger.Warning("Setting changeset failed <{EntityType}> id:{EntityId}, RetriedCount: {RetriedCount}",
                                             typeof(T),
                                             changeGroup.Key,
                                             changeGroup.Value.RetriedCount);
            }
        }
    }

    /// <summary>
    /// Tries one bulk sync for all groups and, when it reports failure, runs the per-entity
    /// overload over the same groups.
    /// </summary>
    private static async Task BulkSyncToOnlineWithFallback<T>(IDictionary<string, ChangeSet<T>> changesGroups,
                                                        IPermanentStore<T> permanentStore,
                                                        IChangesStore<T> changesStore,
                                                        IAuditStore<T> auditStore,
                                                        Func<IEnumerable<KeyValuePair<string, ChangeSet<T>>>, Task<IEnumerable<T>>> seedEntitiesFactory,
                                                        Func<KeyValuePair<string, ChangeSet<T>>, Task<T>> seedEntityFactory,
                                                        Func<IEnumerable<T>, Task> commitEntitiesCreateOnline,
                                                        Func<IEnumerable<T>, Task> commitEntitiesUpdateOnline,
                                                        Func<IEnumerable<string>, Task> commitEntitiesDeleteOnline,
                                                        IOnline online,
                                                        IOffline offline)
    {

        // BulkSyncToOnline returns false to request the fallback. The single-entity delegates wrap
        // each entity or key in a one-element collection, so the bulk commit functions are reused
        // one item at a time.
        if (!await BulkSyncToOnline(changesGroups,
                                permanentStore,
                                changesStore,
                                auditStore,
                                seedEntitiesFactory,
                                commitEntitiesCreateOnline,
                                commitEntitiesUpdateOnline,
                                commitEntitiesDeleteOnline,
                                online,
                                offline))
        {
            //bulk sync failed, fallback to a single entity sync mechanism
            await SyncToOnline(changesGroups,
                             permanentStore,
                             changesStore,
                             auditStore,
                             seedEntityFactory,
                             e => commitEntitiesCreateOnline([e]),
                             e => commitEntitiesUpdateOnline([e]),
                             e => commitEntitiesDeleteOnline([e]),
                             online,
                             offline);
        }

    }




}
