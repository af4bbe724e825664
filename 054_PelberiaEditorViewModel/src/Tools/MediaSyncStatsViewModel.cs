using System;
using System.Linq;
using System.ComponentModel;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Reactive.Linq;

using Avalonia;
using ReactiveUI;
using ReactiveUI.SourceGenerators;

using Pelberia.Editor.Infrastructure.Services.Media.Local;
using Pelberia.Editor.Infrastructure.Services.HyperStore.Syncing;

using Pelberia.Editor.Services.Interfaces;
using Pelberia.Editor.ViewModel.Abstract;
using Pelberia.Editor.Infrastructure.Events;
using Pelberia.Client.Media;
using Pelberia.Client.Media.Interfaces;
using System.Reactive.Disposables;

namespace Pelberia.Editor.ViewModel.Tools;

public partial class MediaSyncStatsViewModel : ReactiveViewModelWithEvents
{
    protected readonly IDispatcher Dispatcher;
    protected readonly IMediaSyncService MediaSyncService;

    private readonly ObservableAsPropertyHelper<string> _notFinishedJobsCountBadge;

    public SyncJobStatsViewModel<AssetMediaSyncJob> MediaJobStats { get; } = new();
    public SyncJobStatsViewModel<OnlineMediaSyncJob> VideoJobStats { get; } = new();
    public SyncJobStatsViewModel<HyperMediaSyncJobBase> AssetJobStats { get; } = new();
    private bool _isDisposed;

    public MediaSyncStatsViewModel(IDispatcher dispatcher,
                                   IMediaSyncService mediaSyncService,
                                   IEventManager eventManager,
                                   IEditAvailableOfflineService editAvailableOfflineService) : base(eventManager)
    {
        ArgumentNullException.ThrowIfNull(dispatcher);
        ArgumentNullException.ThrowIfNull(mediaSyncService);

        Dispatcher = dispatcher;
        MediaSyncService = mediaSyncService;
        MediaSyncService.JobRegistered += MediaSyncService_OnJobRegistered;
        MediaSyncService.JobCompleted += MediaSyncService_OnJobCompleted;

        _ = editAvailableOfflineService.EditAvailableOfflineStateChangedObservable
                                       .Subscribe(s => HasAvailableOfflineFailed = s.Any(x => x == EditAvailableOfflineState.Failed))
                                       .DisposeWith(Disposables);

        // Recomputes the badge whenever any of the three counts is re-raised by UpdateUI, since
        // the counts are not stored properties.
        _notFinishedJobsCountBadge = this.WhenAnyValue(x => x.MediaJobStats.NotFinishedCount,
                                                       x => x.VideoJobStats.NotFinishedCount,
                                                       x => x.AssetJobStats.NotFinishedCount)
                                         .Select(val => FormatNotFinishedJobsCountBadge(val.Item1,
                                                                                        val.Item2,
                                                                                        val.Item3))
                                         .ToProperty(this, x => x.NotFinishedJobsCountBadge);
    }

    /// <summary>
    /// Runs on the service's thread, so every list change is marshalled through the dispatcher to
    /// keep the lists UI-thread only.
    /// </summary>
    private void MediaSyncService_OnJobRegistered(MediaSyncJob job)
    {
        _ = Dispatcher.InvokeAsync(() => Add(job));

        // This handler is never detached, so it keeps this view model reachable from the job for
        // the job's lifetime.
        job.PropertyChanged += (s, arg) =>
        {
            if (arg.PropertyName == nameof(job.State))
            {
                var state = job.State;
                switch (state)
                {
                    // Terminal states drop the job immediately, and JobCompleted may remove it
                    // again; the second Remove finds nothing and only refreshes.
                    case MediaSyncJobState.Completed:
                    case MediaSyncJobState.Canceled:
                    case MediaSyncJobState.Reverted:
                        _ = Dispatcher.InvokeAsync(() => Remove(job));
                        break;
                    default:
                        // Non-terminal changes keep the job and only re-raise counts, for example
                        // InProgress to Error moving it between counts.
                        _ = Dispatcher.InvokeAsync(() => Refresh(job));
                        break;
                }
            }
        };
    }

    private void MediaSyncService_OnJobCompleted(MediaSyncJob job)
    {
        _ = Dispatcher.InvokeAsync(() => Remove(job));
    }

    public bool HasMediaJobs => MediaJobStats.HasAnyJobs;
    public bool HasVideoJobs => VideoJobStats.HasAnyJobs;
    public bool HasAssetJobs => AssetJobStats.HasAnyJobs;
    public bool HasAnyJobs => HasMediaJobs || HasVideoJobs || HasAssetJobs;

    public string NotFinishedJobsCountBadge => _notFinishedJobsCountBadge.Value;

    /// <summary>
    /// Sums the three counts and caps the text, for example 400 + 500 + 200 = 1100 gives "999+", 3
    /// gives "3" and 0 gives an empty badge.
    /// </summary>
    public static string FormatNotFinishedJobsCountBadge(int notFinishedMediaJobsCount,
                                                  int notFinishedVideoJobsCount,
                                                  int notFinishedAssetJobsCount)
    {
        int count = notFinishedMediaJobsCount + notFinishedVideoJobsCount + notFinishedAssetJobsCount;

        return count > 999 ? "999+"
             : count > 0 ? count.ToString()
             : string.Empty;
    }

    [Reactive]
    public partial bool HasAvailableOfflineFailed { get; private set; }

    /// <summary>
    /// The checks run in this order, so a job matching several types is counted only in the first
    /// matching category; types matching none are ignored.
    /// </summary>
    public void Add(MediaSyncJob job)
    {
        string? propertyToRaise = null;
        if (job is AssetMediaSyncJob mediaJob)
        {
            MediaJobStats.Add(mediaJob);
            propertyToRaise = nameof(HasMediaJobs);
        }
        else if (job is OnlineMediaSyncJob videoJob)
        {
            VideoJobStats.Add(videoJob);
            propertyToRaise = nameof(HasVideoJobs);
        }
        else if (job is HyperMediaSyncJobBase assetJob)
        {
            AssetJobStats.Add(assetJob);
            propertyToRaise = nameof(HasAssetJobs);
        }

        if (!string.IsNullOrEmpty(propertyToRaise))
        {
            _ = this.RaisePropertyChanged(propertyToRaise,
                                          nameof(HasAnyJobs));
        }
    }

    public void Remove(MediaSyncJob job)
    {
        string? propertyToRaise = null;
        if (job is AssetMediaSyncJob mediaJob)
        {
            MediaJobStats.Remove(mediaJob);
            propertyToRaise = nameof(HasMediaJobs);
        }
        else if (job is OnlineMediaSyncJob videoJob)
        {
            VideoJobStats.Remove(videoJob);
            propertyToRaise = nameof(HasVideoJobs);
        }
        else if (job is HyperMediaSyncJobBase assetJob)
        {
            AssetJobStats.Remove(assetJob);
            propertyToRaise = nameof(HasAssetJobs);
        }

        // Removal already raised counts through the stats object; this repeats UpdateUI for the
        // same category.
        Refresh(job);

        if (!string.IsNullOrEmpty(propertyToRaise))
        {
            _ = this.RaisePropertyChanged(propertyToRaise, nameof(HasAnyJobs));
        }
    }

    public void Refresh(MediaSyncJob job)
    {
        if (job is AssetMediaSyncJob)
        {
            MediaJobStats.UpdateUI();
        }
        else if (job is OnlineMediaSyncJob)
        {
            VideoJobStats.UpdateUI();
        }
        else if (job is HyperMediaSyncJobBase)
        {
            AssetJobStats.UpdateUI();
        }
    }

    /// <summary>
    /// Detaches the service events once only; later calls still reach the base disposal.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
        if (!_isDisposed)
        {
            if (disposing)
            {
                MediaSyncService.JobRegistered -= MediaSyncService_OnJobRegistered;
                MediaSyncService.JobCompleted -= MediaSyncService_OnJobCompleted;
            }
            _isDisposed = true;
        }

        base.Dispose(disposing);
    }
}
