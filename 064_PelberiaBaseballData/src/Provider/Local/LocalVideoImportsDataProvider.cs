/*
 * Reads and writes video import records, keyed by asset id, in a permanent store that is created
 * lazily. Every query method passes its store results through Repair, and Repair deletes rows from
 * the store, so a read can also remove data. Save, Archive, MarkForUploadJob and SetUploadJobs
 * first load the current rows through Get, change them in memory, then pass them to the store's
 * Refresh or Remove. The progress and angle setters instead send one predicate-based Update per
 * asset id, run on a background task.
 */
using Pelberia.Baseball.Model;
using Pelberia.Data.Local;
using Pelberia.Data.OfflineSupport;
using LanvaLix;
using LanvaLix.Local;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading;
using System.Threading.Tasks;

namespace Pelberia.Baseball.Data.Provider.Local;

/// <summary>
/// The store sits behind Lazy, so it is only created the first time a method reads store.Value.
/// </summary>
internal class LocalVideoImportsDataProvider(Lazy<IPermanentStore<VideoImport>> store) : ILocalDataProvider, IVideoImportsDataProvider
{
    public async Task<IEnumerable<VideoImport>> Get(IEnumerable<string> assetIds, CancellationToken cancellation = default)
    {
        // An empty id list returns an empty result without touching the store, and so without
        // running Repair.
        if (assetIds.IsEmpty())
        {
            return Enumerable.Empty<VideoImport>();
        }

        var importsFromStore = await store.Value.QueryAsync(file => assetIds.Contains(file.AssetId), cancellation);
        importsFromStore = await Repair(importsFromStore);
        return importsFromStore;
    }


    public async Task<VideoImport> GetById(string assetId, CancellationToken cancellation = default)
    {
        var importsFromStore = await store.Value.QueryAsync(f => f.AssetId == assetId, cancellation);
        importsFromStore = await Repair(importsFromStore);
        // Repair leaves at most one row per asset id, so FirstOrDefault picks that row, or returns
        // default when nothing matches.
        return importsFromStore.FirstOrDefault();
    }

    public async Task<IEnumerable<VideoImport>> GetByAggRoot(string aggRootId, AggregateRootType rootType, CancellationToken cancellation = default)
    {
        var importsFromStore = await store.Value.QueryAsync(f => f.EntityId == aggRootId && f.EntityType == rootType, cancellation);
        importsFromStore = await Repair(importsFromStore);
        return importsFromStore;
    }

    public async Task<IEnumerable<VideoImport>> GetByEncodeStatus(IReadOnlyCollection<int> statuses, CancellationToken cancellation = default)
    {
        if (statuses.IsEmpty())
        {
            return Enumerable.Empty<VideoImport>();
        }

        var importsFromStore = await store.Value.QueryAsync(f => statuses.Contains(f.EncodeStatus), cancellation);
        importsFromStore = await Repair(importsFromStore);
        return importsFromStore;
    }

    public async Task<IEnumerable<VideoImport>> GetByUploadStatus(IReadOnlyCollection<int> statuses, CancellationToken cancellation = default)
    {
        if (statuses.IsEmpty())
        {
            return Enumerable.Empty<VideoImport>();
        }

        var importsFromStore = await store.Value.QueryAsync(f => statuses.Contains(f.UploadStatus), cancellation);
        importsFromStore = await Repair(importsFromStore);
        return importsFromStore;
    }

    public async Task<IEnumerable<VideoImport>> GetByEncodeAndUploadStatus(int[] encodeStatuses, int[] uploadStatuses, CancellationToken cancellation = default)
    {
        if (encodeStatuses.IsEmpty() || uploadStatuses.IsEmpty())
        {
            return Enumerable.Empty<VideoImport>();
        }

        var importsFromStore = await store.Value.QueryAsync(f => encodeStatuses.Contains(f.EncodeStatus) && uploadStatuses.Contains(f.UploadStatus), cancellation);
        importsFromStore = await Repair(importsFromStore);
        return importsFromStore;
    }

    public async Task<IEnumerable<VideoImport>> GetAll(bool? archived = null, CancellationToken cancellation = default)
    {
        IEnumerable<VideoImport> importsFromStore;
        // When archived is null, archived and unarchived imports are both wanted, so a null
        // predicate is passed in place of the IsArchived filter.
        if (!archived.HasValue)
        {
            importsFromStore = await store.Value.QueryAsync((Expression<Func<VideoImport, bool>>)null, cancellation);
        }
        else
        {
            importsFromStore = await store.Value.QueryAsync(f => f.IsArchived == archived.Value, cancellation);
        }

        importsFromStore = await Repair(importsFromStore);
        return importsFromStore;
    }

    public async Task<IEnumerable<VideoImport>> GetByLastStatusUpdate(DateTime start, DateTime end, CancellationToken cancellation = default)
    {
        var importsFromStore = await store.Value.QueryAsync(f => f.LastStatusUpdated >= start && f.LastStatusUpdated <= end, cancellation);
        importsFromStore = await Repair(importsFromStore);
        return importsFromStore;
    }

    public async Task<IEnumerable<VideoImport>> GetWithoutUploadJob(bool? markedForUploadJob = default, IEnumerable<string> entityIds = null, IReadOnlyCollection<int> uploadStatuses = null, CancellationToken cancellation = default)
    {
        // The base condition selects ContentPro imports with no upload job assigned (UploadJobId
        // 0), and each optional filter below is added only when its argument is non-null.
        var expr = new ExpressionBuilder<VideoImport>()
            .When(f => f.UploadJobId == 0 && f.EntityType == AggregateRootType.ContentPro);

        if (markedForUploadJob.HasValue) expr = expr.When(f => f.MarkedForUploadJob == markedForUploadJob.Value);
        if (entityIds != null) expr = expr.When(f => entityIds.Contains(f.EntityId));
        if (uploadStatuses != null) expr = expr.When(f => uploadStatuses.Contains(f.UploadStatus));

        var importsFromStore = await store.Value.QueryAsync(expr.Build(), cancellation);
        importsFromStore = await Repair(importsFromStore);
        return importsFromStore;
    }

    public async Task<IEnumerable<VideoImport>> GetPendingUpdates(CancellationToken cancellation = default)
    {
        var importsFromStore = await store.Value.QueryAsync(f => f.MarkedForSaveToCloud, cancellation);
        importsFromStore = await Repair(importsFromStore);
        return importsFromStore;
    }

    public async Task Save(IEnumerable<VideoImport> imports)
    {
        if (imports.IsEmpty()) return;

        // This must run before Refresh because it changes the passed-in imports in place so they
        // carry store values forward.
        await PreventCompletedOverride(imports);

        store.Value.Refresh(imports);
    }

    private async Task PreventCompletedOverride(IEnumerable<VideoImport> importsToSave)
    {
        // Only imports with UploadCompleted set are merged; all others are saved exactly as given.
        var completedImportsToSave = importsToSave.Where(f => f.UploadCompleted).ToArray();
        if (completedImportsToSave.Length == 0) return;

        var completedAssetIds = completedImportsToSave.Select(f => f.AssetId).ToArray();
        var dbImports = await Get(completedAssetIds);
        // ToDictionary cannot hit duplicate keys here, because Get runs Repair, which keeps one
        // row per asset id.
        Dictionary<string, VideoImport> dbImportsByAssetId = dbImports.ToDictionary(a => a.AssetId);

        foreach (var completedImportToSave in completedImportsToSave)
        {
            if (!dbImportsByAssetId.TryGetValue(completedImportToSave.AssetId, out var dbImport))
            {
                // An import with no stored row has nothing to merge and is saved as it is.
                continue;
            }

            // The database could have marked the video as archived by the log processor.
            // If so we should also mark it as archived when saving.
            if (!completedImportToSave.IsArchived)
            {
                completedImportToSave.IsArchived = dbImport.IsArchived;
            }

            // If the video file or its angle was marked for an upload job it is important that we
            // keep this marking as it triggers the creation of upload jobs.
            if (!completedImportToSave.MarkedForUploadJob)
            {
                completedImportToSave.MarkedForUploadJob = dbImport.MarkedForUploadJob;
            }

            // The database may have the file already assigned to a job. We don't want to override this value.
            if (completedImportToSave.UploadJobId == 0)
            {
                // Example: saving a completed import with UploadJobId 0 while the stored row holds
                // 42 keeps 42; a non-zero incoming id wins over the stored one.
                completedImportToSave.UploadJobId = dbImport.UploadJobId;
            }
        }
    }

    public async Task Archive(IEnumerable<string> assetIds)
    {
        if (assetIds.IsEmpty()) return;

        var dbFiles = await Get(assetIds);
        List<VideoImport> filesToUpdate = new();
        List<string> filesToDelete = new();

        foreach (var file in dbFiles)
        {
            if (!file.UploadCompleted)
            {
                // Don't archive files that are not uploaded, yet.
                // They could still fail and we want to keep the file on disk.
                // We set the IsArchived flag later if they are uploaded successfully.
                continue;
            }

            // This check comes before the already-archived check, so a completed file that has a
            // job and is not pending save to cloud is removed even if it is already archived.
            if (!file.MarkedForSaveToCloud && file.UploadJobId != 0)
            {
                // Don't update files that we don't need anymore (e.g. assignment deleted).
                // They can't be restored in the future, we are done with them.
                filesToDelete.Add(file.AssetId);
                continue;
            }

            if (file.IsArchived)
            {
                // Skip files that are already archived.
                continue;
            }

            // The flag is set on the loaded object, and only objects in filesToUpdate are written
            // back.
            file.IsArchived = true;
            filesToUpdate.Add(file);
        }

        List<Task> tasks = new();

        if (filesToUpdate.Any())
        {
            // The store calls run on the thread pool so the update and the removal can proceed at
            // the same time; if neither list has entries, WhenAll completes at once.
            tasks.Add(Task.Run(() => store.Value.Refresh(filesToUpdate)));
        }

        if (filesToDelete.Any())
        {
            tasks.Add(Task.Run(() => store.Value.Remove(filesToDelete)));
        }

        await Task.WhenAll(tasks);
    }

    public async Task MarkForUploadJob(IReadOnlyDictionary<string, bool> valuesByAssetId)
    {
        if (valuesByAssetId.IsEmpty()) return;

        var dbFiles = await Get(valuesByAssetId.Keys);
        List<VideoImport> filesToUpdate = new();

        foreach (var file in dbFiles)
        {
            // The indexer cannot miss, because every file came from Get on these same keys and
            // Repair keeps asset ids unchanged.
            var newValue = valuesByAssetId[file.AssetId];
            // Rows that already hold the requested value are skipped, so Refresh only receives
            // real changes.
            if (file.MarkedForUploadJob == newValue)
            {
                continue;
            }

            file.MarkedForUploadJob = newValue;
            filesToUpdate.Add(file);
        }

        // Returns before calling the store when no row changed.
        if(filesToUpdate.Count == 0) return;

        store.Value.Refresh(filesToUpdate);
    }

    public async Task SetUploadJobs(IReadOnlyDictionary<string, uint> uploadJobIdsByAssetId)
    {
        if (uploadJobIdsByAssetId.IsEmpty()) return;

        var dbFiles = await Get(uploadJobIdsByAssetId.Keys);
        List<VideoImport> filesToUpdate = new();
        List<string> filesToDelete = new();

        foreach (var file in dbFiles)
        {
            // An archived file that is not pending save to cloud is removed instead of getting the
            // new job id.
            if (file.IsArchived && !file.MarkedForSaveToCloud)
            {
                filesToDelete.Add(file.AssetId);
                continue;
            }

            // Every other loaded file takes the job id given for its asset id, even when the value
            // is the same.
            file.UploadJobId = uploadJobIdsByAssetId[file.AssetId];
            filesToUpdate.Add(file);
        }

        List<Task> tasks = new();

        if (filesToUpdate.Any())
        {
            tasks.Add(Task.Run(() => store.Value.Refresh(filesToUpdate)));
        }

        if (filesToDelete.Any())
        {
            tasks.Add(Task.Run(() => store.Value.Remove(filesToDelete)));
        }

        await Task.WhenAll(tasks);
    }

    public Task Delete(IEnumerable<string> assetIds)
    {
        if (assetIds.Any())
        {
            // Remove is called synchronously, and the returned task is already complete.
            store.Value.Remove(assetIds);
        }

        return Task.CompletedTask;
    }

    public Task UpdateEncodeProgress(IReadOnlyDictionary<string, float> progressByAssetId)
    {
        if (progressByAssetId.IsEmpty()) return Task.CompletedTask;

        // Each asset id gets its own Update call, run on the thread pool; a row is only changed
        // when its encode status equals 1, and an id with no matching row changes nothing.
        return Task.Run(() =>
        {
            foreach (var progress in progressByAssetId)
            {
                store.Value.Update(
                    dbImport => new VideoImport { EncodeProgress = progress.Value },
                    dbImport => dbImport.AssetId == progress.Key && dbImport.EncodeStatus == 1);
            }
        });
    }

    public Task UpdateUploadProgress(IReadOnlyDictionary<string, float> progressByAssetId)
    {
        if (progressByAssetId.IsEmpty()) return Task.CompletedTask;

        return Task.Run(() =>
        {
            foreach (var progress in progressByAssetId)
            {
                // Same pattern as encode progress, but matched on upload status 1 and writing
                // UploadProgress.
                store.Value.Update(
                    dbImport => new VideoImport { UploadProgress = progress.Value },
                    dbImport => dbImport.AssetId == progress.Key && dbImport.UploadStatus == 1);
            }
        });

    }

    /// <summary>
    /// The tuple fields map as angle to Angle, order to AngleIndex and detail to OrderInAngle.
    /// </summary>
    public Task UpdateAngleAndOrder(IReadOnlyDictionary<string, (BasicMonikerRef angle, int order, int detail)> data)
    {
        if (data.IsEmpty()) return Task.CompletedTask;

        return Task.Run(() =>
        {
            foreach (var item in data)
            {
                // This match uses the asset id only, so the values are written whatever the row's
                // status is.
                store.Value.Update(
                    dbImport => new VideoImport { Angle = item.Value.angle, AngleIndex = item.Value.order, OrderInAngle = item.Value.detail},
                    dbImport => dbImport.AssetId == item.Key);
            }
        });
    }

    /// <summary>
    /// Runs synchronously and wraps its result in a completed task; every read path calls it, so
    /// its removals take effect during reads.
    /// </summary>
    private Task<IEnumerable<VideoImport>> Repair(IEnumerable<VideoImport> imports)
    {
        // Remove any videos without asset Id as they can't be identified without it.
        if (imports.Any(x => string.IsNullOrEmpty(x.AssetId)))
        {
            // The removal uses a predicate over the whole store, so it deletes every row without
            // an asset id, not only the ones in this result.
            store.Value.Remove(x => string.IsNullOrEmpty(x.AssetId));
            imports = imports.Where(x => !string.IsNullOrEmpty(x.AssetId)).ToArray();
        }

        // Remove any videos without file path as they can't be imported anyway.
        if (imports.Any(x => string.IsNullOrEmpty(x.SourceFilePath) && x.StreamType == (int)StreamType.FileImport))
        {
            // As above, this deletes every file-import row in the store that has an empty source
            // path.
            store.Value.Remove(x => string.IsNullOrEmpty(x.SourceFilePath) && x.StreamType == (int)StreamType.FileImport);
            imports = imports.Where(x => !string.IsNullOrEmpty(x.SourceFilePath) || x.StreamType > (int)StreamType.FileImport).ToArray();
        }

        // Remove duplicate imports (preserve the last updated entry).
        var duplicates = imports.GroupBy(a => a.AssetId).Where(g => g.Count() > 1).ToDictionary(g => g.Key, g => g.ToArray());

        if (duplicates.IsEmpty())
        {
            return Task.FromResult<IEnumerable<VideoImport>>(imports);
        }

        // Keeps the row with the latest LastStatusUpdated. Example: asset A has rows updated at t1
        // and t2 with t1 < t2; the t2 row survives.
        var actualImports = duplicates.Select(x => x.Value.OrderByDescending(import => import.LastStatusUpdated).First()).ToArray();
        // Remove by asset id drops every copy, including the survivor, so Refresh must come after
        // it to write the chosen row back.
        store.Value.Remove(duplicates.Keys);
        store.Value.Refresh(actualImports);
        // Rows without duplicates keep their order and the repaired rows are added at the end, so
        // the result order can differ from the store's.
        var repairedImports = imports.Where(x => !duplicates.ContainsKey(x.AssetId)).Concat(actualImports).ToArray();
        return Task.FromResult<IEnumerable<VideoImport>>(repairedImports);
    }

    public async Task<IEnumerable<VideoImport>> DeleteByRoot(string aggRootId, AggregateRootType rootType, bool keepNotUploaded)
    {
        var videoFilesToDelete = await GetByAggRoot(aggRootId, rootType);
        // The Where is deferred over the already-loaded result, so reading it again does not query
        // the store again.
        if (keepNotUploaded) videoFilesToDelete = videoFilesToDelete.Where(f => f.UploadCompleted);
        await Delete(videoFilesToDelete.Select(v => v.AssetId).ToArray());
        // Returns the rows just removed from the store, so the caller can still use them.
        return videoFilesToDelete;
    }
}
