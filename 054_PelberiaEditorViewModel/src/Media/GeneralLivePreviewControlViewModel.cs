/*
 * Provides live-preview toolbar state and a command that toggles the preview player dialog,
 * without taking an edit: availability follows whether the capture service reports any live
 * capture running. Three outside sources (capture state changes, the player's live-preview flag
 * and the dialog's active flag) are moved onto the main thread and re-raise the derived properties
 * and re-query the toggle command. A fourth subscription watches this object's own
 * IsLivePreviewActive. All four subscriptions share one CompositeDisposable, which Dispose
 * releases.
 */
using System.Reactive.Disposables;
using Pelberia.Editor.Infrastructure.SourceManager.Mvvm.Services.LiveCapture;
using Pelberia.Editor.Model.Events;
using Pelberia.Editor.Mvvm;
using ReactiveUI;
using Pelberia.Editor.Services.Interfaces;
using Pelberia.Editor.Services.Media;
using System.Reactive.Linq;

namespace Pelberia.Editor.ViewModel.Media;

public class GeneralLivePreviewControlViewModel : ReactiveObject, ILivePreviewControlViewModel, IDisposable
{
    private readonly ILiveCaptureStateService _liveCaptureStateService;
    private readonly ILivePreviewPlayerDialogService _previewPlayerService;
    private bool _isLivePreviewActive;

    public IDelegateCommand JumpToLivePreviewCommand => null;

    public IDelegateCommand ToggleLivePreviewWindowCommand { get; }
    /// <summary>
    /// Enabled exactly while the capture service reports a running capture; IsLivePreviewAvailable
    /// reads the same flag, so both are re-raised together when capture state changes.
    /// </summary>
    public bool CanToggleLivePreviewWindow => _liveCaptureStateService.IsLiveCaptureRunning;

    public bool IsLivePreviewActive
    {
        get => _isLivePreviewActive;
        // RaiseAndSetIfChanged notifies only when the value really differs, so the
        // self-subscription below reacts to real changes besides its first value.
        private set => this.RaiseAndSetIfChanged(ref _isLivePreviewActive, value);
    }

    public bool IsLivePreviewAvailable => _liveCaptureStateService.IsLiveCaptureRunning;
    public bool IsLivePreviewVisible => true;
    public bool IsLivePreviewWindowActive => _previewPlayerService.IsActive;
    public bool IsJumpToLiveVisible => false;

    private CompositeDisposable _subscriptions = [];

    public GeneralLivePreviewControlViewModel(
        IMediaPlayerStateProvider playerState,
        ILiveCaptureStateService liveCaptureStateService,
        ILivePreviewPlayerDialogService previewPlayerService,
        IMvvmManager mvvmManager,
        Pelberia.Client.ISchedulerProvider schedulerProvider)
    {
        _previewPlayerService = previewPlayerService;
        _liveCaptureStateService = liveCaptureStateService;

        // Handlers run on the main thread because they raise property changes and re-query
        // commands that bound UI reads.
        _liveCaptureStateService.StateChanged
            .ObserveOn(schedulerProvider.MainThread)
            .Subscribe(_ =>
            {
                this.RaisePropertyChanged(nameof(CanToggleLivePreviewWindow));
                this.RaisePropertyChanged(nameof(IsLivePreviewAvailable));
                this.InvalidateCommands(ToggleLivePreviewWindowCommand);
            })
            .DisposeWith(_subscriptions);

        // Mirrors the player state's flag into this object, so the view binds here rather than to
        // the player state.
        playerState.WhenAnyValue(_ => _.IsLivePreviewActive)
            .ObserveOn(schedulerProvider.MainThread)
            .Subscribe(state => IsLivePreviewActive = state)
            .DisposeWith(_subscriptions);

        // The getter reads the dialog service live, so only the notification needs raising here.
        _previewPlayerService.WhenAnyValue(_ => _.IsActive)
            .ObserveOn(schedulerProvider.MainThread)
            .Subscribe(_ =>
            {
                this.RaisePropertyChanged(nameof(IsLivePreviewWindowActive));
                this.RaisePropertyChanged(nameof(CanToggleLivePreviewWindow));
                this.InvalidateCommands(ToggleLivePreviewWindowCommand);
            })
            .DisposeWith(_subscriptions);

        this.WhenAnyValue(x => x.IsLivePreviewActive)
            .Subscribe(_ =>
            {
                this.RaisePropertyChanged(nameof(CanToggleLivePreviewWindow));
                this.InvalidateCommands(ToggleLivePreviewWindowCommand);
            })
            .DisposeWith(_subscriptions);

        // The can-execute predicate reads CanToggleLivePreviewWindow each time it is queried, so
        // the InvalidateCommands calls above are what make the button state refresh.
        ToggleLivePreviewWindowCommand = mvvmManager.CreateCommand(
            async () => await ToggleLivePreviewWindow(),
            () => CanToggleLivePreviewWindow);
    }

    private Task ToggleLivePreviewWindow() => _previewPlayerService.ToggleLivePreviewWindow();

    public void Dispose()
    {
        // The null-conditional call plus clearing the field makes a second Dispose do nothing.
        _subscriptions?.Dispose();
        _subscriptions = null;
    }
}
