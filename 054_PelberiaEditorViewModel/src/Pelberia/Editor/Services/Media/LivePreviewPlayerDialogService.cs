/*
 * Opens and closes a single live preview player dialog and tracks whether it is open through the
 * observable IsActive flag. Toggling hides an open dialog. Otherwise it shows one, either for a
 * given asset (seeking to its end) or for the last running live capture. Hiding asks the active
 * view model to tear down. The view model's Closed event then clears the reference, resets
 * IsActive and publishes a closed notice, matching the open notice published on show. A
 * subscription to live capture state, observed on the main thread, hides the dialog once no
 * capture is running, and Dispose ends that subscription.
 */
using Pelberia.Editor.Model.Events;
using System.Reactive.Linq;
using ReactiveUI;
using Pelberia.Client;
using Pelberia.Editor.Infrastructure.Events;
using Pelberia.Editor.Infrastructure.SourceManager.Mvvm.Interfaces.Services;
using Pelberia.Editor.Infrastructure.SourceManager.Mvvm.Services.LiveCapture;
using Pelberia.Editor.ViewModel.Brokers;
using Pelberia.Editor.ViewModel.Dialogs;
using Pelberia.Editor.ViewModel.Interfaces;
using Pelberia.Editor.ViewModel.ViewModel.Main;
namespace Pelberia.Editor.Services.Media;

public interface ILivePreviewPlayerDialogService
{
    bool IsActive { get; }

    /// <summary>
    /// Shows or hides the Live Preview Player window. When assetId is provided, shows a specific asset; otherwise shows the last running Live Capture asset.
    /// </summary>
    /// <param name="assetId">The ID of the asset to preview (optional).</param>
    Task ToggleLivePreviewWindow(string? assetId = null);

    /// <summary>
    /// Hides the Live Preview Player window if it is currently displayed.
    /// </summary>
    Task HideLivePreviewWindow();
}

public class LivePreviewPlayerDialogService : ReactiveUI.ReactiveObject, ILivePreviewPlayerDialogService, IDisposable
{
    private readonly IDialogService _dialogService;
    private readonly InfrastructureBroker _infrastructureBroker;
    private readonly AppBroker _appBroker;
    private readonly ContextBroker _contextBroker;
    private readonly ILiveCaptureService _liveCaptureCommunicationService;
    /// <summary>
    /// Live capture state subscription made in the constructor and released in Dispose.
    /// </summary>
    private readonly IDisposable subscription;
    private readonly IEventManager _eventManager;
    private readonly LayoutOptionsViewModel _layoutOptions;
    /// <summary>
    /// The dialog view model currently shown, or null when none is shown. It is set on show and
    /// cleared when its window closes.
    /// </summary>
    private LivePreviewPlayerDialogViewModel? _activeViewModel;
    private bool _isActive;

    public bool IsActive
    {
        get => _isActive;
        set => this.RaiseAndSetIfChanged(ref _isActive, value);
    }

    public LivePreviewPlayerDialogService(
        InfrastructureBroker infrastructureBroker,
        AppBroker appBroker,
        ContextBroker contextBroker,
        ILiveCaptureStateService liveCaptureStateService,
        ILiveCaptureService liveCaptureCommunicationService,
        ISchedulerProvider schedulerProvider,
        LayoutOptionsViewModel layoutOptions)
    {
        _infrastructureBroker = infrastructureBroker;
        _appBroker = appBroker;
        _contextBroker = contextBroker;
        _layoutOptions = layoutOptions;
        _dialogService = infrastructureBroker.DialogService;
        _liveCaptureCommunicationService = liveCaptureCommunicationService;
        _eventManager = infrastructureBroker.EventManager;

        subscription = liveCaptureStateService.StateChanged
            .ObserveOn(schedulerProvider.MainThread)
            .Subscribe(state =>
            {
                // An empty state is taken to mean no capture is running, so an open dialog is
                // hidden.
                if (!state.Any() && IsActive)
                {
                    HideLivePreviewWindow();
                }
            });
    }

    public async Task ToggleLivePreviewWindow(string? assetId = null)
    {
        if (IsActive)
        {
            await HideLivePreviewWindow();
        }
        else
        {
            if (assetId is not null)
            {
                // A given asset is shown at once and seeks to its end. Without an asset, the
                // running captures must be fetched first.
                ShowLivePreviewWindow(assetId, seekToEnd: true);
            }
            else
            {
                await ShowLivePreviewWindow();
            }
        }
    }

    private async Task ShowLivePreviewWindow()
    {
        // IsActive is held while the running captures are fetched, so another toggle cannot open
        // a second dialog meanwhile.
        IsActive = true;
        var shown = false;
        try
        {
            var captures = await _liveCaptureCommunicationService.GetRunningLiveCaptures();

            // If no capture is running, nothing is shown and IsActive returns to false.
            if (captures.Any())
            {
                // The last capture in the returned list is chosen and shown without seeking to its
                // end.
                var assetId = captures.Last().AssetId;
                ShowLivePreviewWindow(assetId, seekToEnd: false);
                shown = true;
            }
        }
        finally
        {
            if (!shown)
            {
                IsActive = false;
            }
        }
    }

    private void ShowLivePreviewWindow(string assetId, bool seekToEnd)
    {
        IsActive = true;
        _activeViewModel = new AssetLivePreviewPlayerDialogViewModel(assetId, seekToEnd, _infrastructureBroker, _appBroker, _contextBroker, _layoutOptions);
        _activeViewModel.Closed += OnWindowClosed;

        // The dialog service receives a factory that returns the current view model.
        _dialogService.NavigateTo(() => (AssetLivePreviewPlayerDialogViewModel)_activeViewModel);
        _eventManager.GetEvent<ToggleLivePreviewWindowEvent>().Publish(new ToggleLivePreviewWindowEventArgs(true));
    }

    public Task HideLivePreviewWindow()
    {
        // With no active dialog this completes at once. IsActive is reset later by OnWindowClosed,
        // not here.
        return _activeViewModel?.Teardown() ?? Task.CompletedTask;
    }

    private void OnWindowClosed()
    {
        if (_activeViewModel is not null)
        {
            // Unhooking before dropping the reference stops a closed view model from calling back
            // into this service again.
            _activeViewModel.Closed -= OnWindowClosed;
            _activeViewModel = null;
        }

        IsActive = false;
        _eventManager.GetEvent<ToggleLivePreviewWindowEvent>().Publish(new ToggleLivePreviewWindowEventArgs(false));
    }

    public void Dispose()
    {
        subscription?.Dispose();
    }
}
