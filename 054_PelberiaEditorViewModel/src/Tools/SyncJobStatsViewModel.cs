using System;
using System.Collections.Generic;
using System.Linq;

using Pelberia.Client.Media;
using Pelberia.Editor.Infrastructure.Services.HyperStore.Syncing;

using Pelberia.SourceManager.VMS.Services.Jobs;

namespace Pelberia.Editor.ViewModel.Tools;

/// <summary>
/// Per-category job list whose derived flags and counts are recomputed from the list on every read;
/// nothing is cached, so bindings only refresh when UpdateUI raises change notifications.
/// </summary>
public class SyncJobStatsViewModel<T> : ReactiveUI.ReactiveObject where T : MediaSyncJob
{
    public readonly List<T> SyncJobs = [];

    /// <summary>
    /// PendingCount and this flag count the same state,
    /// Pending.
    /// </summary>
    public bool HasPendingJobs => SyncJobs.Any(j => j.State == MediaSyncJobState.Pending);
    public bool HasInProgressJobs => SyncJobs.Any(j => j.State == MediaSyncJobState.InProgress);
    public bool HasErrorJobs => SyncJobs.Any(j => j.State == MediaSyncJobState.Error);
    /// <summary>
    /// Completed, Canceled and Reverted jobs are excluded, so a list holding only those reports no
    /// jobs.
    /// </summary>
    public bool HasAnyJobs => HasPendingJobs || HasInProgressJobs || HasErrorJobs;
    public bool HasAnyCaptureOrUploadJobs => SyncJobs.Any(j => j is LocalCaptureIngestionJob || j is Mp4IngestionJob || j is UploadLiveAssetJob || j is UploadHyperMediaSyncJob);
    public bool HasAnyConvertOrUploadOrDownloadFullAssetJobs => SyncJobs.Any(j => j is Mp4IngestionJob || j is UploadHyperMediaSyncJob || j is DownloadFullHyperMediaSyncJob);
    public int PendingCount => SyncJobs.Count(j => j.State == MediaSyncJobState.Pending);
    public int InProgressCount => SyncJobs.Count(j => j.State == MediaSyncJobState.InProgress);
    public int NotFinishedCount => PendingCount + InProgressCount;
    public int ErrorCount => SyncJobs.Count(j => j.State == MediaSyncJobState.Error);

    /// <summary>
    /// Must be called after any list change or job state change, because the computed properties
    /// raise nothing by themselves.
    /// </summary>
    public void UpdateUI()
    {
        _ = this.RaisePropertyChanged(nameof(HasPendingJobs),
                                nameof(HasInProgressJobs),
                                nameof(HasErrorJobs),
                                nameof(PendingCount),
                                nameof(InProgressCount),
                                nameof(NotFinishedCount),
                                nameof(ErrorCount),
                                nameof(HasAnyJobs),
                                nameof(HasAnyCaptureOrUploadJobs),
                                nameof(HasAnyConvertOrUploadOrDownloadFullAssetJobs));
    }

    /// <summary>
    /// Duplicates are not rejected; adding the same job twice counts it twice.
    /// </summary>
    internal void Add(T job)
    {
        SyncJobs.Add(job);
        UpdateUI();
    }

    internal void Remove(T job)
    {
        _ = SyncJobs.Remove(job);
        UpdateUI();
    }
}
