/*
 * Pushes one batch of offline change sets for an entity type to the online side, then reconciles
 * local storage. One online query supplies the current online entities, which are used to check
 * the create and update groups. Groups are split by their created, deleted and updates-only flags.
 * For each split, the online commit runs through online.TryCommand. On success the permanent store
 * is refreshed or pruned, and on success or DropLocalChanges the change sets are dropped from the
 * changes store. Every step passes an AuditContext to the online or offline wrapper.
 */
using Pelberia.Client.Data.Comparers;
using Pelberia.Data.Local;
using Pelberia.Data.OfflineSupport;
using Pelberia.Data.OfflineSupport.Audit;
using Pelberia.Data.Utils;
using Pelberia.Data.Web;
using LanvaLix;

namespace Pelberia.Data.Composition.OfflineSupport.Synchronization
{
    internal static partial class DataSynchronizerFactory
    {
        /// <summary>
        /// Returns false at once if the online query fails. Otherwise it returns true only when the
        /// processed tally equals the number of change groups. The categories run in a fixed order:
        /// created-then-deleted, created, updates-only, deleted. The code moves on to each later
        /// category whatever the earlier onlineSuccess reported.
        /// </summary>
        private static async Task<bool> BulkSyncToOnline<T>(IDictionary<string, ChangeSet<T>> changesGroups,
            IPermanentStore<T>? permanentStore, IChangesStore<T> changesStore, IAuditStore<T> auditStore,
            Func<IEnumerable<KeyValuePair<string, ChangeSet<T>>>, Task<IEnumerable<T>>> seedEntitiesFactory,
            Func<IEnumerable<T>, Task> commitEntitiesCreateOnline,
            Func<IEnumerable<T>, Task> commitEntitiesUpdateOnline,
            Func<IEnumerable<string>, Task> commitEntitiesDeleteOnline, IOnline online, IOffline offline)
        {
            // Tally compared with changesGroups.Count at the end. It grows by group or entity
            // counts for handled groups, but by individual change counts for invalid ones.
            int processedCounter = 0;
            // A single online query covers the whole batch. The factory gets a snapshot array of
            // all key/change-set pairs, and the result is reused by both the create and the update
            // checks.
            AttemptResult<IEnumerable<T>> onlineResult = await online.TryQuery(async () =>
            {
                return await seedEntitiesFactory(changesGroups.ToArray()).ConfigureAwait(false);
            }).ConfigureAwait(false);

            // If the online side cannot be read, nothing is committed or dropped, so every local
            // change stays queued for a later sync.
            if (!onlineResult.Success)
            {
                return false;
            }

            GenericEntityEqualityComparer<T> entityComparer = new();
            //Already created and deleted offline, no need to enter it into online phase
            var dropOuts = changesGroups.Where(cg => cg.Value.IsCreated && cg.Value.IsDeleted).ToList();
            // These groups never reach the server. Their whole change sets are dropped locally,
            // and each counts as one processed group.
            if (dropOuts.Any())
            {
                await offline.TryCommand(async () =>
                {
                    await changesStore.DropChanges(dropOuts.Select(cg => cg.Value)).ConfigureAwait(false);
                },
                new AuditContext<T>(OperationMode.Sync, OperationType.Delete, StorageType.Transient, auditStore, dropOuts.Select(cg => cg.Key)
                    .ToArray())).ConfigureAwait(false);

                processedCounter += dropOuts.Count;
                Logger.Information(
                    "Dropping changes set for <{EntityType}> ids:{EntityIds} - Created and deleted offline",
                    typeof(T), dropOuts.Select(cg => cg.Value.ChangedEntityId).ToJoinedString());
            }

            var creates = changesGroups.Where(cg => cg.Value.IsCreated && !cg.Value.IsDeleted).ToList();
            //Create if new
            if (creates.Any())
            {
                //Validate
                Dictionary<string, T> entities = creates.ToDictionary(e => e.Key, e => e.Value.GetEntityLastState());
                // Intersect keeps the local entities that GenericEntityEqualityComparer matches
                // against an online entity. It also yields distinct items, so local entries the
                // comparer treats as equal appear only once.
                List<T> existingEntities = entities.Values.Intersect(onlineResult.Result, entityComparer).ToList();
                if (existingEntities.Any())//Existing online, drop added changes, they would never be executed
                {
                    // Keys are found again by comparing each group's last state, because
                    // existingEntities holds entities, not keys.
                    var invalidKeys = creates
                        .Where(c => existingEntities.Contains(c.Value.GetEntityLastState(), entityComparer))
                        .Select(c => c.Key).ToList();

                    // Only the Add changes of those groups are dropped, and the counter below
                    // grows by that number of changes.
                    var invalidChanges = changesGroups.Where(cg => invalidKeys.Contains(cg.Key))
                        .SelectMany(cg => cg.Value.Where(c => c.Type == ChangeType.Add)).ToList();
                    await offline.TryCommand(async () =>
                    {
                        await changesStore.DropChanges(invalidChanges).ConfigureAwait(false);
                    }, new AuditContext<T>(OperationMode.Sync, OperationType.Delete, StorageType.Transient, auditStore,
                        invalidChanges.Select(c => c.ChangedEntityId).ToArray())).ConfigureAwait(false);

                    // Example: 3 creates, one already online with a single Add change.
                    // invalidChanges.Count is 1, entities keeps 2, and a successful commit adds 2
                    // more, for 3 in total.
                    processedCounter += invalidChanges.Count;
                    foreach (string invalidKey in invalidKeys)
                    {
                        // Removing the key keeps that entity out of the online create, the
                        // permanent-store refresh and the count added after the commit.
                        entities.Remove(invalidKey);
                        Logger.Warning(
                            "Dropping change set for <{EntityType}> id:{EntityId} - Already existing entity online",
                            typeof(T), invalidKey);
                    }
                }

                // The commit is called even when every create was removed above. With raiseError:
                // false, the outcome is read from onlineSuccess rather than handled here.
                AttemptResult onlineSuccess = await online.TryCommand(async () =>
                        {
                            await commitEntitiesCreateOnline(entities.Values).ConfigureAwait(false);
                        },
                        new AuditContext<T>(OperationMode.Sync, OperationType.Add, StorageType.Online, auditStore,
                            entities.Values.ToArray())
                    , raiseError: false).ConfigureAwait(false);

                //Write to offline database so that sync again won't happen
                if (onlineSuccess.Success)
                {
                    // Refresh runs only after online success. Without a permanent store, the
                    // null-conditional makes the lambda do nothing.
                    await offline.TryCommand(() =>
                        {
                            permanentStore?.Refresh(entities.Values.ToArray());
                            return Task.CompletedTask;
                        },
                        new AuditContext<T>(OperationMode.Sync, OperationType.Add, StorageType.Offline, auditStore,
                            entities.Values.ToArray())).ConfigureAwait(false);
                }

                // DropLocalChanges allows dropping even after a failed commit. All create groups
                // are dropped here, including those trimmed above. If neither flag holds, the
                // changes stay queued, the count falls short and the method returns false.
                if (onlineSuccess.Success || onlineSuccess.DropLocalChanges)//If it succeeded or we need to drop local changes regardless (conflict handles it)
                {
                    await offline.TryCommand(async () =>
                    {
                        await changesStore.DropChanges(creates.Select(c => c.Value)).ConfigureAwait(false);
                    },
                    new AuditContext<T>(OperationMode.Sync, OperationType.Delete, StorageType.Transient, auditStore,
                        creates.Select(c => c.Key)
                            .ToArray())).ConfigureAwait(false);

                    processedCounter += entities.Count;
                    Logger.Information("Successfully synced (created) {EntityCount} <{EntityType}> records",
                        entities.Count, typeof(T));
                }
            }

            // Groups holding only updates. Their entities must still exist online to be updated.
            var updates = changesGroups.Where(cg => cg.Value.HasUpdatesOnly).ToList();
            if (updates.Any())
            {
                //Validation
                Dictionary<string, T> entities = updates.ToDictionary(e => e.Key, e => e.Value.GetEntityLastState());
                List<T> existingEntities = entities.Values.Intersect(onlineResult.Result, entityComparer).ToList();
                // Because Intersect yields distinct items, a smaller count means at least one
                // local entity found no distinct online match.
                if (existingEntities.Count != entities.Count) //Some modified entities do not exist anymore
                {
                    var invalidKeys = updates.Where(u => !existingEntities.Contains(u.Value.GetEntityLastState(), entityComparer))
                        .Select(c => c.Key).ToList();

                    // Mirrors the create branch, but only the Update changes of the missing
                    // entities are dropped and counted.
                    var invalidChanges = changesGroups.Where(cg => invalidKeys.Contains(cg.Key))
                        .SelectMany(cg => cg.Value.Where(c => c.Type == ChangeType.Update)).ToList();
                    await offline.TryCommand(async () =>
                    {
                        await changesStore.DropChanges(invalidChanges).ConfigureAwait(false);
                    }, new AuditContext<T>(OperationMode.Sync, OperationType.Delete, StorageType.Transient, auditStore,
                        invalidChanges.Select(c => c.ChangedEntityId).ToArray())).ConfigureAwait(false);

                    processedCounter += invalidChanges.Count;
                    foreach (string invalidKey in invalidKeys)
                    {
                        entities.Remove(invalidKey);
                        Logger.Warning("Dropping change set for <{EntityType}> id:{EntityId} - Entity not found online",
                            typeof(T), invalidKey);
                    }
                }

                // Sends only the entities still present online. It is called even if all of them
                // were removed above.
                AttemptResult onlineSuccess = await online.TryCommand(async () =>
                        {
                            await commitEntitiesUpdateOnline(entities.Values).ConfigureAwait(false);
                        },
                        new AuditContext<T>(OperationMode.Sync, OperationType.Update, StorageType.Online, auditStore,
                            entities.Values.ToArray()),
                        raiseError: false
                    ).ConfigureAwait(false);

                //Write to offline database so that sync again won't happen
                if (onlineSuccess.Success)
                {
                    await offline.TryCommand(() =>
                        {
                            permanentStore?.Refresh(entities.Values.ToArray());
                            return Task.CompletedTask;
                        },
                        new AuditContext<T>(OperationMode.Sync, OperationType.Update, StorageType.Offline, auditStore,
                            entities.Values.ToArray())
                    ).ConfigureAwait(false);
                }

                // Same rule as for creates: every update group is dropped on success or
                // DropLocalChanges, otherwise left for the next sync.
                if (onlineSuccess.Success || onlineSuccess.DropLocalChanges)//If it succeeded or we need to drop local changes regardless (conflict handles it)
                {
                    await offline.TryCommand(async () =>
                    {
                        await changesStore.DropChanges(updates.Select(c => c.Value)).ConfigureAwait(false);
                    },
                    new AuditContext<T>(OperationMode.Sync, OperationType.Delete, StorageType.Transient, auditStore,
                        entities.Values.ToArray())).ConfigureAwait(false);

                    processedCounter += entities.Count;
                    Logger.Information("Successfully synced (updated) {EntityCount} <{EntityType}> records",
                        entities.Count(), typeof(T));
                }
            }

            // Deletes of entities that were not created offline. They are sent by key only, with
            // no check against the online query result.
            var deletes = changesGroups.Where(cg => !cg.Value.IsCreated && cg.Value.IsDeleted).ToArray();
            if (deletes.Any())
            {
                var entitiesKeys = deletes.Select(d => d.Key).ToArray();
                AttemptResult onlineSuccess = await online.TryCommand(async () =>
                {
                    await commitEntitiesDeleteOnline(entitiesKeys).ConfigureAwait(false);
                },
                    new AuditContext<T>(OperationMode.Sync, OperationType.Delete, StorageType.Online, auditStore,
                        entitiesKeys),
                    raiseError: false).ConfigureAwait(false);

                //Write to offline database so that sync again won't happen
                if (onlineSuccess.Success)
                {
                    await offline.TryCommand(() =>
                    {
                        // Removing the keys from the permanent store keeps the deleted entities
                        // from staying in local data after a successful online delete.
                        permanentStore?.Remove(entitiesKeys);
                        return Task.CompletedTask;
                    },
                        new AuditContext<T>(OperationMode.Sync, OperationType.Delete, StorageType.Offline, auditStore,
                            entitiesKeys)).ConfigureAwait(false);
                }

                if (onlineSuccess.Success || onlineSuccess.DropLocalChanges)//If it succeeded or we need to drop local changes regardless (conflict handles it)
                {
                    await offline.TryCommand(async () =>
                    {
                        await changesStore.DropChanges(deletes.Select(c => c.Value)).ConfigureAwait(false);
                    },
                    new AuditContext<T>(OperationMode.Sync, OperationType.Delete, StorageType.Transient, auditStore,
                        deletes.Select(c => c.Key).ToArray())).ConfigureAwait(false);

                    // Each delete group counts once, matching one key sent online.
                    processedCounter += deletes.Count();
                    Logger.Information("Successfully synced (deleted) {EntityCount} <{EntityType}> records",
                        entitiesKeys.Count(), typeof(T));
                }
            }

            // Any group not counted by the four branches leaves the tally short and makes the
            // method return false. This includes a group whose online commit failed without
            // DropLocalChanges.
            if (processedCounter != changesGroups.Count)
            {
                Logger.Warning("Syncing changes for <{EntityType}> mismatch - processed {Processed} out of {EntityCount} ",
                    typeof(T), processedCounter, changesGroups.Count);
            }
            return processedCounter == changesGroups.Count;
        }
    }
}
