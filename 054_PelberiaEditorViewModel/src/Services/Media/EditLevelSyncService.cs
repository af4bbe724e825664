/*
 * Tracks media sync for whole edits. Scheduling turns an edit's clips or hyper-asset media sources
 * into sync requests, hands them to the jobs registry, and records which jobs belong to which edit
 * and which edits wait on each job. Per-job Progress subscriptions and the media sync service's
 * JobCompleted event feed an averaged percentage into a per-edit BehaviorSubject. Once every job
 * of an edit has stopped, the edit's mappings are dropped, progress goes back to null and a result
 * is published. Cancelling removes the same mappings and publishes a result. Both subjects are
 * created lazily, so observers can subscribe before or after scheduling.
 */
using System.Collections.Concurrent;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using ReactiveUI;
using Pelberia.Client.Media;
using Pelberia.Client.Media.Interfaces;
using Pelberia.Data;
using Pelberia.Data.Queries;
using Pelberia.Editor.Infrastructure;
using Pelberia.Editor.Infrastructure.Extensions;
using Pelberia.Editor.Infrastructure.Interfaces;
using Pelberia.Editor.Infrastructure.Services.Content;
using Pelberia.Editor.Infrastructure.Services.Media.Local;
using Pelberia.Editor.Infrastructure.Services.Media.Lookup;
using Pelberia.Editor.Model.Content.Interfaces;
using Pelberia.Editor.Services;
using Pelberia.Editor.ViewModel.Panels;
using LanvaLix.Editor;
using Pelberia.Client.Media.Primitives;

namespace Pelberia.Editor.ViewModel.Services.Media;

public class EditLevelSyncService : ServiceBase, IEditLevelSyncService
{
    /// <summary>
    /// An edit has an entry here only while its jobs are in flight, which is what the scheduling
    /// guard checks.
    /// </summary>
    private readonly ConcurrentDictionary<string, HashSet<MediaSyncJob>> _editIdToJobsMapping = new();
    /// <summary>
    /// Kept so that cancelling can address the registry by sync id rather than by job.
    /// </summary>
    private readonly ConcurrentDictionary<string, HashSet<string>> _editIdToSyncIdsMapping = new();
    /// <summary>
    /// Reverse index: one job can be listed under several edits, so each set is locked whenever it
    /// is read or changed.
    /// </summary>
    private readonly ConcurrentDictionary<Guid, HashSet<string>> _jobIdToEditIdsMapping = new();
    private readonly IDataProvider _dataProvider;
    private readonly IContentHelper _contentHelper;
    private readonly ISyncJobsRegistry _syncJobsRegistry;
    private readonly IMediaSyncService _mediaSyncService;
    private readonly IHyperManagerService _assetLocator;
    private readonly ConcurrentDictionary<string, BehaviorSubject<int?>> _editIdToEditLevelSyncProgressMapping = new();
    private readonly ConcurrentDictionary<string, BehaviorSubject<EditLevelSyncResult?>> _editIdToEditLevelSyncResultMapping = new();
    /// <summary>
    /// When a second edit subscribes to the same job, both subscriptions are merged into a
    /// CompositeDisposable, so one Dispose ends them all.
    /// </summary>
    private readonly ConcurrentDictionary<Guid, IDisposable> _jobIdProgressSubscriptions = new();
    /// <summary>
    /// Used as a concurrent set; the byte value carries no meaning.
    /// </summary>
    private readonly ConcurrentDictionary<string, byte> _schedulingEditIds = new();

    public EditLevelSyncService(
        IDataProvider dataProvider,
        IContentHelper contentHelper,
        ISyncJobsRegistry syncJobsRegistry,
        IMediaSyncService mediaSyncService,
        IHyperManagerService assetLocator
    )
    {
        _dataProvider = dataProvider;
        _contentHelper = contentHelper;
        _syncJobsRegistry = syncJobsRegistry;
        _mediaSyncService = mediaSyncService;
        _assetLocator = assetLocator;

        // The subscription is tied to the service's Disposables, so the event handler is removed
        // when the service is disposed.
        Observable
            .FromEvent<MediaSyncJob>(h => _mediaSyncService.JobCompleted += h, h => _mediaSyncService.JobCompleted -= h)
            .Subscribe(HandleJobCompleted)
            .DisposeWith(Disposables);
    }

    /// <summary>
    /// Removing the job's edit list first makes a repeated completion of the same job a no-op.
    /// </summary>
    private void HandleJobCompleted(MediaSyncJob job)
    {
        if (_jobIdToEditIdsMapping.TryRemove(job.Id, out var editIds))
        {
            if (_jobIdProgressSubscriptions.TryRemove(job.Id, out var subscription))
            {
                subscription.Dispose();
            }

            // Snapshot under the lock, because scheduling and cancelling change the same set from
            // other threads.
            string[] editIdsSnapshot;
            lock (editIds)
            {
                editIdsSnapshot = editIds.ToArray();
            }

            foreach (var editId in editIdsSnapshot)
            {
                if (!_editIdToJobsMapping.TryGetValue(editId, out var jobs))
                {
                    continue;
                }

                ReportProgress(editId, GetJobsProgressPercentage(jobs));
                // While any sibling job still runs, only the progress is updated and the edit
                // stays registered.
                if (!jobs.All(x => x.State.IsJobStopped()))
                {
                    continue;
                }

                _editIdToJobsMapping.TryRemove(editId, out _);
                _editIdToSyncIdsMapping.TryRemove(editId, out _);

                // Null progress before the result tells observers that nothing is in flight any
                // more.
                ReportProgress(editId, null);
                ReportResult(editId, GetJobsState(jobs));
            }
        }
    }

    public async Task ScheduleEditSyncProcess(string editId)
    {
        // An edit that is being scheduled, or already has jobs in flight, is not scheduled twice.
        if (!_schedulingEditIds.TryAdd(editId, 0))
        {
            return;
        }

        try
        {
            if (_editIdToJobsMapping.ContainsKey(editId))
            {
                return;
            }

            // The local store is tried first, and the remote provider only when there is no local
            // data.
            var cachedEdit = await _dataProvider.Edits.Local.Get(editId);
            if (cachedEdit?.Data == null)
            {
                cachedEdit = await _dataProvider.Edits.Get(editId);
            }

            if (cachedEdit?.Data == null)
            {
                return;
            }

            // Story edits sync their clip rows; every other edit type syncs its hyper-asset media
            // sources.
            var syncRequests = cachedEdit.Data.EditType == EditType.Story
                ? await SyncClips(cachedEdit)
                : SyncMediaSources(cachedEdit);

            var syncJobs = _syncJobsRegistry.ScheduleSyncJobs(syncRequests);
            // With nothing running, for example an empty request list, the result is published at
            // once and no mappings are stored, so a later call can schedule again; an empty list
            // gives the result (true, false) with no patterns.
            if (!syncJobs.Any(x => x.State.IsJobRunning()))
            {
                ReportProgress(editId, null);
                ReportResult(editId, GetJobsState(syncJobs));
                return;
            }

            // The mappings are written before subscribing, because WhenAnyValue emits the current
            // Progress immediately and the callback looks the jobs up.
            _editIdToSyncIdsMapping[editId] = new HashSet<string>(syncRequests.Select(j => j.SyncId));
            _editIdToJobsMapping[editId] = new HashSet<MediaSyncJob>(syncJobs.Select(j => j));
            syncJobs.ForEach(j =>
            {
                var subscription = j.WhenAnyValue(x => x.Progress).Subscribe(_ =>
                {
                    if (_editIdToJobsMapping.TryGetValue(editId, out var jobs))
                    {
                        ReportProgress(editId, GetJobsProgressPercentage(jobs));
                    }
                });

                _jobIdProgressSubscriptions.AddOrUpdate(j.Id, subscription, (_, existing) => new CompositeDisposable(existing, subscription));

                // A new job gets a one-element set; a job already shared gets this edit added
                // under the set's lock.
                _jobIdToEditIdsMapping.AddOrUpdate(j.Id, _ => [editId], (_, editIds) =>
                {
                    lock (editIds)
                    {
                        editIds.Add(editId);
                    }

                    return editIds;
                });
            });

            // Progress 0 with a null result marks the edit as syncing.
            ReportProgress(editId, 0);
            ReportResult(editId, null);
        }
        finally
        {
            // Runs on every early return and on exceptions, so the edit is never left blocked.
            _schedulingEditIds.TryRemove(editId, out _);
        }
    }

    private async Task<MediaSyncRequest[]> SyncClips(CustomerEditState editState)
    {
        // Clips come only from the local store, and rows whose sync state is already Done are
        // skipped.
        var clipStates = await _dataProvider.Clips.Local.GetClips(editState.Data.Id);
        return _contentHelper.GetCustomerClipRowsFromClips(clipStates.Select(c => c.Data), editState)
            .Where(item => item.MediaSyncState != MediaSyncJobState.Done)
            .ToArray()
            .Select(item => new MediaSyncRequest(item, SyncJobPriority.Normal))
            .ToArray();
    }

    private MediaSyncRequest[] SyncMediaSources(CustomerEditState editState)
    {
        // Only HyperAsset sources are synced; null MediaSources yields an empty request array.
        var mediaSources = editState.Data.MediaSources?
            .Where(ms => ms.SourceType == MediaSourceType.HyperAsset);
        mediaSources ??= [];

        return mediaSources.ToList()
            .Select(GetPlaybackSource)
            .Select(item => new MediaSyncRequest(item, SyncJobPriority.Normal))
            .ToArray();
    }

    private ISyncableContent GetPlaybackSource(MediaSource segment)
    {
        return new SegmentStreamMediaPlaybackSource(
            _assetLocator.Repository.Get(new HyperAssetLookup { AssetID = segment.MediaIdentifier }),
            segment.Mp4SegmentSettings);
    }

    public void CancelEditSyncProcess(string editId)
    {
        if (_editIdToSyncIdsMapping.TryRemove(editId, out var syncIds))
        {
            // The jobs are looked up by sync id and cancelled without reverting.
            _syncJobsRegistry.CancelSyncJobs(syncIds.ToArray());
        }

        // The jobs themselves keep running in the reverse index; when one completes later, this
        // edit has no entry and is skipped.
        if (_editIdToJobsMapping.TryRemove(editId, out var jobs))
        {
            jobs.ForEach(j =>
            {
                if (_jobIdToEditIdsMapping.TryGetValue(j.Id, out var editIds))
                {
                    lock (editIds)
                    {
                        editIds.Remove(editId);
                    }
                }
            });
        }

        ReportProgress(editId, null);
        // The same result flags a failed run produces, with no cache patterns.
        ReportResult(editId, new EditLevelSyncResult(true, true, []));
    }

    public IObservable<int?> GetEditSyncProgressObservable(string editId)
    {
        return _editIdToEditLevelSyncProgressMapping.GetOrAdd(editId, _ => new BehaviorSubject<int?>(null));
    }

    public int? GetEditSyncProgress(string editId)
    {
        // Null when the edit has never been observed or reported.
        return !_editIdToEditLevelSyncProgressMapping.TryGetValue(editId, out var subject) ? null : subject.Value;
    }

    public IObservable<EditLevelSyncResult?> GetEditSyncResultObservable(string editId)
    {
        return _editIdToEditLevelSyncResultMapping.GetOrAdd(editId, _ => new BehaviorSubject<EditLevelSyncResult?>(null));
    }

    /// <summary>
    /// Edits are loaded in one call, then clips one edit at a time; the results are not used here.
    /// </summary>
    public async Task FetchEditsAndClips(string[] editIds)
    {
        var editStates = await _dataProvider.Edits.Get(editIds);
        foreach (var editState in editStates)
        {
            await _dataProvider.Clips.GetClips(editState.Data.Id);
        }
    }

    private void ReportProgress(string editId, int? progress)
    {
        var subject = _editIdToEditLevelSyncProgressMapping.GetOrAdd(editId, _ => new BehaviorSubject<int?>(null));
        subject.OnNext(progress);
    }

    private void ReportResult(string editId, EditLevelSyncResult? result)
    {
        var subject = _editIdToEditLevelSyncResultMapping.GetOrAdd(editId, _ => new BehaviorSubject<EditLevelSyncResult?>(null));
        subject.OnNext(result);
    }

    private static int GetJobsProgressPercentage(ICollection<MediaSyncJob> jobs)
    {
        // Example: jobs at 40 and 75 give 115 / 2 = 57.5, which Math.Round (to even) makes 58; no
        // jobs gives 100.
        return !jobs.Any() ? 100 : (int)Math.Round((double)jobs.Sum(j => j.Progress) / jobs.Count);
    }

    private static EditLevelSyncResult GetJobsState(ICollection<MediaSyncJob> jobs)
    {
        // Cache patterns from all jobs are merged, with duplicates dropped.
        var cacheMediaPatterns = jobs.SelectMany(j => j.CacheMediaPatterns).Distinct().ToArray();

        // A single failed job sets the second flag for the whole edit.
        var editSyncResult = jobs.Any(j => j.State.IsJobFailed())
            ? new EditLevelSyncResult(true, true, cacheMediaPatterns)
            : new EditLevelSyncResult(true, false, cacheMediaPatterns);

        return editSyncResult;
    }
}
