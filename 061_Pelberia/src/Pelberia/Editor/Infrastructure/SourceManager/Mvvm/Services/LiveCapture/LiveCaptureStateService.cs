/*
 * Keeps a cached snapshot of the running and paused live capture tasks and publishes changes to
 * them. Each LiveCaptureStateChanged event from the capture service is observed on the task-pool
 * scheduler and triggers UpdateStatus. UpdateStatus queries both lists under a one-slot semaphore,
 * so refreshes never overlap. Only when a fetched list differs from the cached one does it replace
 * the cache, push the list through its subject and raise the matching property change. Readers
 * such as CheckIsLiveCaptureRunning and GetLiveCaptureOptions work on the last stored snapshot
 * without taking the lock.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading;
using System.Threading.Tasks;
using ReactiveUI;
using Pelberia.Client;
using Pelberia.Editor.Infrastructure.SourceManager.Mvvm.Interfaces.Services;
using Pelberia.Editor.Infrastructure.SourceManager.Mvvm.Model;
using Pelberia.Editor.Infrastructure.SourceManager.Mvvm.Services.LiveCapture.DialogValues;
using Pelberia.Editor.Services;

namespace Pelberia.Editor.Infrastructure.SourceManager.Mvvm.Services.LiveCapture;

public class LiveCaptureStateService : ReactiveObject, ILiveCaptureStateService
{
    private readonly ILiveCaptureService _liveCaptureCommunicationService;
    private readonly ISchedulerProvider _schedulerProvider;
    private IDisposable _timer;
    /// <summary>
    /// Starts empty, so queries report nothing running before the first event arrives; UpdateStatus
    /// replaces this reference with a new list rather than changing the existing one.
    /// </summary>
    private IEnumerable<LiveCaptureTask> _runningLiveCaptures = new List<LiveCaptureTask>();
    private IEnumerable<LiveCaptureTask> _pausedLiveCaptures = new List<LiveCaptureTask>();
    /// <summary>
    /// These subjects emit the full new list only when it differs from the previous snapshot;
    /// StateChanged and PausedChanged expose them read-only.
    /// </summary>
    private readonly Subject<List<LiveCaptureTask>> _stateChangedSubject = new Subject<List<LiveCaptureTask>>();
    private readonly Subject<List<LiveCaptureTask>> _pausedChangedSubject = new Subject<List<LiveCaptureTask>>();
    private readonly System.Reactive.Disposables.CompositeDisposable _disposables = new();
    /// <summary>
    /// Allows one UpdateStatus at a time, so two events cannot interleave their fetch, compare and
    /// publish steps.
    /// </summary>
    private readonly SemaphoreSlim _updateLock = new SemaphoreSlim(1, 1);

    public LiveCaptureStateService(
        ILiveCaptureService liveCaptureCommunicationService,
        ISchedulerProvider schedulerProvider)
    {
        _liveCaptureCommunicationService = liveCaptureCommunicationService;
        _schedulerProvider = schedulerProvider;

        Initialize();
    }

    private void Initialize()
    {
        // Subscribe to the LiveCaptureStateChanged event, ensuring that the handler is executed on a background thread.
        Observable.FromEvent(h => _liveCaptureCommunicationService.LiveCaptureStateChanged += h, h => _liveCaptureCommunicationService.LiveCaptureStateChanged -= h)
            // Use the background scheduler provided by _schedulerProvider to ensure that the event
            // handling is performed on a thread suitable for background processing.
            .ObserveOn(_schedulerProvider.TaskPool)
            .SubscribeSafe(async void (_) =>
            {
                try
                {
                    await UpdateStatus();
                }
                catch (Exception)
                {
                    // The next state-change event queries the service again.
                }
            })
            .DisposeWith(_disposables);
    }

    private async Task UpdateStatus()
    {
        await _updateLock.WaitAsync();
        try
        {
            var runningLiveCaptures = (await _liveCaptureCommunicationService.GetRunningLiveCaptures()).ToList();
            // SequenceEqual compares element by element in order using LiveCaptureTask's equality,
            // so a reordered list counts as a change: cached [A, B] and fetched [B, A] publish
            // again.
            if (_runningLiveCaptures is null || !_runningLiveCaptures.SequenceEqual(runningLiveCaptures))
            {
                // The cache is stored before OnNext, so subscribers that query this service during
                // the notification already see the new list.
                _runningLiveCaptures = runningLiveCaptures;
                _stateChangedSubject.OnNext(runningLiveCaptures);
                this.RaisePropertyChanged(nameof(IsLiveCaptureRunning));
            }

            // The paused list is fetched only after the running list has been published, so
            // StateChanged subscribers may still see the old paused state for a moment.
            var pausedLiveCaptures = (await _liveCaptureCommunicationService.GetPausedLiveCaptures()).ToList();
            if (_pausedLiveCaptures is null || !_pausedLiveCaptures.SequenceEqual(pausedLiveCaptures))
            {
                _pausedLiveCaptures = pausedLiveCaptures;
                _pausedChangedSubject.OnNext(pausedLiveCaptures);
                this.RaisePropertyChanged(nameof(IsLiveCapturePaused));
            }
        }
        finally
        {
            _updateLock.Release();
        }
    }

    public List<LiveCaptureTask> RunningLiveCaptures => _runningLiveCaptures.ToList();
    public bool IsLiveCaptureRunning => _runningLiveCaptures?.Any() == true;

    /// <summary>
    /// Matches by AssetId against the last snapshot; a null assetId matches only a task whose
    /// AssetId is null.
    /// </summary>
    public bool CheckIsLiveCaptureRunning(string assetId) => _runningLiveCaptures?.Any(c => c.AssetId == assetId) == true;
    /// <summary>
    /// Returns null when no running task in the snapshot has this asset.
    /// </summary>
    public LiveCaptureOptions GetLiveCaptureOptions(string assetId) => _runningLiveCaptures.FirstOrDefault(o => o.AssetId == assetId)?.LiveCaptureOptions;
    public IObservable<List<LiveCaptureTask>> StateChanged => _stateChangedSubject.AsObservable();
    public IObservable<List<LiveCaptureTask>> PausedChanged => _pausedChangedSubject.AsObservable();
    public List<LiveCaptureTask> PausedLiveCaptures => _pausedLiveCaptures.ToList();
    public bool IsLiveCapturePaused => _pausedLiveCaptures?.Any() == true;

    public void Dispose()
    {
        // Disposing the composite first detaches the event subscription before the subjects are
        // disposed.
        _disposables.Dispose();
        _stateChangedSubject?.Dispose();
        _pausedChangedSubject?.Dispose();
        _timer?.Dispose();
        _timer = null;
    }
}
