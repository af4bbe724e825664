/*
 * Mirrors live capture activity on the taskbar. Once Start subscribes to the state service's
 * StateChanged stream, each published list is reduced to whether it contains any task. That result
 * is moved to the UI thread and used to show or hide the recording badge. Nothing happens before
 * Start is called, and Dispose ends the subscription.
 */
using System;
using System.Linq;
using System.Reactive.Disposables;
using ReactiveUI;
using System.Reactive.Linq;
using Pelberia.Editor.Infrastructure.Interfaces;
using Pelberia.Editor.Infrastructure.SourceManager.Mvvm.Model;
using Pelberia.Editor.Infrastructure.SourceManager.Mvvm.Services.LiveCapture;

namespace Pelberia.Editor.Infrastructure.SourceManager.Mvvm.Services;

public sealed class LiveCaptureTaskbarNotifierService : IDisposable
{
    private readonly ILiveCaptureStateService _liveCaptureSateService;
    private readonly ITaskbarBadgeService _taskbarBadgeService;
    private readonly CompositeDisposable _disposables = new();

    public LiveCaptureTaskbarNotifierService(ILiveCaptureStateService liveCaptureStateService, ITaskbarBadgeService taskbarBadgeService)
    {
        _liveCaptureSateService = liveCaptureStateService ?? throw new ArgumentNullException(nameof(liveCaptureStateService));
        _taskbarBadgeService = taskbarBadgeService ?? throw new ArgumentNullException(nameof(taskbarBadgeService));
    }

    public void Start()
    {
        // Calling Start twice adds a second subscription, so each change would then update the
        // badge twice.
        _liveCaptureSateService.StateChanged
            .Select(x => x.Any())
            .ObserveOnUI()
            .Subscribe(ShowTaskbarIconRecording)
            .DisposeWith(_disposables);
    }

    private void ShowTaskbarIconRecording(bool showRecordingIcon)
    {
        if (showRecordingIcon)
            _taskbarBadgeService.ShowTaskBarIconRecordingBadge();
        else
            _taskbarBadgeService.HideTaskBarIconRecordingBadge();
    }

    public void Dispose()
    {
        _disposables?.Dispose();
    }
}
