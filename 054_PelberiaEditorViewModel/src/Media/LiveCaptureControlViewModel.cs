/*
 * Drives the live-capture toolbar for one edit: creating a capture edit, and stopping, pausing and
 * resuming the capture found among that edit's assets. It works on a private clone of the given
 * edit, which edit-change notifications keep current when they match it. The availability flags
 * combine edit type, scope permissions, the capture service's flags and whether the edit is a live
 * game. Every notification source ends in RaiseLiveCaptureChanges, which re-queries all four
 * commands and re-raises the three public flags. The running capture is looked up on demand.
 */
using System.Reactive.Disposables;
using System.Reactive.Linq;
using Pelberia.Client.Media;
using Pelberia.Data;
using Pelberia.Data.Commands;
using Pelberia.Editor.Infrastructure.Events;
using Pelberia.Editor.Infrastructure.Extensions;
using Pelberia.Editor.Infrastructure.SourceManager.Mvvm.Interfaces.Services;
using Pelberia.Editor.Infrastructure.SourceManager.Mvvm.Services.LiveCapture;
using Pelberia.Editor.Model;
using Pelberia.Editor.Model.Events;
using Pelberia.Editor.Model.Extensions;
using Pelberia.Editor.Model.Services.Interfaces;
using Pelberia.Editor.Mvvm;
using LanvaLix.Editor;
using ReactiveUI;
using ReactiveUI.SourceGenerators;
using Pelberia.Editor.Infrastructure.Composition;

namespace Pelberia.Editor.ViewModel.Media;

public partial class LiveCaptureControlViewModel : ReactiveObject, ILiveCaptureControlViewModel, IDisposable
{
    private readonly ILiveCaptureStateService _liveCaptureStateService;
    private readonly ILiveCaptureService _liveCaptureCommunicationService;
    private readonly IScopeAccessProvider _scopeAccess;
    private readonly IEventManager _eventManager;
    private readonly CustomerEditState _edit;

    /// <summary>
    /// The source generator turns this into a notifying IsRunningCaptureStopping property; it is
    /// true while a stop call is in flight.
    /// </summary>
    [Reactive]
    private bool _isRunningCaptureStopping;

    public IDelegateCommand CreateLiveCaptureEditCommand { get; private set; }

    public IAsyncCommand StopLiveCaptureCommand { get; private set; }

    public IAsyncCommand PauseLiveCaptureCommand { get; private set; }

    public IDelegateCommand ResumeLiveCaptureCommand { get; private set; }

    /// <summary>
    /// Example: a Clip edit with LocalCapture, no capture running and not a live game gives true.
    /// Once the service reports a capture running, this turns false and IsAnyLiveCaptureRunning
    /// true. The running flag is the service's, not limited to this edit's assets.
    /// </summary>
    public bool IsLiveCaptureAvailable => SupportsLiveCapture
        && HasLiveCapturePermission
        && _liveCaptureStateService.IsLiveCaptureRunning == false
        && IsLiveGame == false;

    public bool IsAnyLiveCaptureRunning => SupportsLiveCapture
        && HasLiveCapturePermission
        && _liveCaptureStateService.IsLiveCaptureRunning
        && IsLiveGame == false;

    public bool IsLiveCapturePaused => SupportsLiveCapture
        && HasLiveCapturePermission
        && _liveCaptureStateService.IsLiveCapturePaused
        && IsLiveGame == false;

    /// <summary>
    /// A null edit or data yields a null EditType, which matches neither pattern, so the result is
    /// false.
    /// </summary>
    private bool SupportsLiveCapture =>
        _edit?.Data?.EditType is EditType.Clip or EditType.Report;

    /// <summary>
    /// Report edits need both scopes, clips only LocalCapture; a null or other edit type falls to
    /// false.
    /// </summary>
    private bool HasLiveCapturePermission =>
        _edit?.Data?.EditType switch
        {
            EditType.Clip => _scopeAccess.LocalCapture,
            EditType.Report => _scopeAccess.LocalCapture && _scopeAccess.ManageSourceEdits,
            _ => false,
        };

    /// <summary>
    /// With a null edit the call is skipped, and null compared with true gives false.
    /// </summary>
    private bool IsLiveGame => _edit?.GetIsLiveGame() == true;

    private CompositeDisposable _subscriptions = [];

    public LiveCaptureControlViewModel(
        CustomerEditState edit,
        IMvvmManager mvvmManager,
        ILiveCaptureStateService liveCaptureStateService,
        ILiveCaptureService liveCaptureCommunicationService,
        IScopeAccessProvider scopeAccess,
        IDataAggregator dataAggregator,
        IEventManager eventManager,
        Pelberia.Client.ISchedulerProvider schedulerProvider)
    {
        _liveCaptureStateService = liveCaptureStateService;
        _liveCaptureCommunicationService = liveCaptureCommunicationService;
        _scopeAccess = scopeAccess;
        _eventManager = eventManager;
        // The clone is the copy that SyncEdit updates, so changes land on it rather than on the
        // caller's instance.
        _edit = (CustomerEditState)edit.Clone(false);

        CreateLiveCaptureEditCommand = mvvmManager.CreateCommand(() => DoCreateLiveCapture(), () => IsLiveCaptureAvailable);
        StopLiveCaptureCommand = new AsyncCommand(() => DoStopLiveCapture(), CanStopLiveCapture);
        PauseLiveCaptureCommand = new AsyncCommand(() => DoPauseLiveCapture(), CanPauseLiveCapture);
        ResumeLiveCaptureCommand = mvvmManager.CreateCommand(() => DoResumeLiveCapture(), CanResumeLiveCapture);

        dataAggregator.EditChanges
            .ObserveOn(schedulerProvider.MainThread)
            .Subscribe(a =>
            {
                // Only edits matching this one and actually changed by the merge trigger a
                // refresh.
                if (SyncEdit(a))
                {
                    RaiseLiveCaptureChanges();
                }
            })
            .DisposeWith(_subscriptions);

        liveCaptureStateService.StateChanged
            .ObserveOn(schedulerProvider.MainThread)
            .Subscribe(_ => RaiseLiveCaptureChanges())
            .DisposeWith(_subscriptions);

        liveCaptureStateService.PausedChanged
            .ObserveOn(schedulerProvider.MainThread)
            .Subscribe(_ => RaiseLiveCaptureChanges())
            .DisposeWith(_subscriptions);

        // Toggling the stopping flag re-queries the commands, so Stop and Pause grey out while a
        // stop runs.
        this.WhenAnyValue(o => o.IsRunningCaptureStopping)
            .ObserveOnUI()
            .Subscribe(o => RaiseLiveCaptureChanges())
            .DisposeWith(_subscriptions);
    }

    /// <summary>
    /// Returns false for a null side or for an edit that Equals reports as different; otherwise
    /// returns Update's result.
    /// </summary>
    private bool SyncEdit(CustomerEditState model)
    {
        if (_edit == null || model == null || _edit.Equals(model) == false)
        {
            return false;
        }

        return _edit.Update(model);
    }

    private void RaiseLiveCaptureChanges()
    {
        CreateLiveCaptureEditCommand.RaiseCanExecuteChanged();
        StopLiveCaptureCommand.RaiseCanExecuteChanged();
        PauseLiveCaptureCommand.RaiseCanExecuteChanged();
        ResumeLiveCaptureCommand.RaiseCanExecuteChanged();

        // One call raises all three flags, since each depends on the same service state and edit.
        this.RaisePropertyChanged(nameof(IsLiveCaptureAvailable), nameof(IsAnyLiveCaptureRunning), nameof(IsLiveCapturePaused));
    }

    /// <summary>
    /// Stop and Pause share this rule; Resume checks only permission and a running capture, not the
    /// stopping flag.
    /// </summary>
    private bool CanStopLiveCapture() => HasLiveCapturePermission && GetRunningCapture() != null && IsRunningCaptureStopping == false;
    private async Task DoStopLiveCapture()
    {
        // Set before the await so a second click finds Stop and Pause disabled; the finally clears
        // it even when no capture is found or the stop call throws.
        IsRunningCaptureStopping = true;

        try
        {
            var assetLookup = GetRunningCapture();
            if (assetLookup == null)
            {
                return;
            }

            await _liveCaptureCommunicationService.StopLiveCapture(assetLookup.AssetID);
        }
        finally
        {
            IsRunningCaptureStopping = false;
        }
    }

    private void DoCreateLiveCapture()
    {
        // Requests a new edit of the same type, passing this edit's id and title.
        _eventManager.Raise<NewEditRequestEvent, EditDataEventArgs>(
            new EditDataEventArgs(_edit.Data.EditType.Value, false, true, _edit.Data.Id)
            {
                Title = _edit.Data.Title
            }
            );
    }

    private bool CanPauseLiveCapture() => HasLiveCapturePermission && GetRunningCapture() != null && IsRunningCaptureStopping == false;

    private async Task DoPauseLiveCapture()
    {
        var assetLookup = GetRunningCapture();

        if (assetLookup == null)
        {
            return;
        }

        await _liveCaptureCommunicationService.PauseLiveCapture(assetLookup.AssetID);
    }

    private bool CanResumeLiveCapture() => HasLiveCapturePermission && GetRunningCapture() != null;

    private void DoResumeLiveCapture()
    {
        var assetLookup = GetRunningCapture();
        if (assetLookup == null)
        {
            return;
        }

        _liveCaptureCommunicationService.ResumeLiveCapture(assetLookup.AssetID);
    }

    /// <summary>
    /// Scans the edit's assets for the first one the state service reports as running; null when
    /// the edit or its data is null or none is running.
    /// </summary>
    private IAssetLookup GetRunningCapture() => _edit?.Data?.GetAssets().FirstOrDefault(
        asset => _liveCaptureStateService.CheckIsLiveCaptureRunning(asset.AssetID)
    );

    private bool _disposed;

    public void Dispose()
    {
        Dispose(true);

        GC.SuppressFinalize(this);
    }

    /// <summary>
    /// The _disposed flag makes repeated calls return early; subscriptions are released only on the
    /// explicit dispose path.
    /// </summary>
    protected virtual void Dispose(bool disposing)
    {
        if (_disposed)
        {
            return;
        }

        if (disposing)
        {
            _subscriptions?.Dispose();
            _subscriptions = null;
        }

        _disposed = true;
    }
}
