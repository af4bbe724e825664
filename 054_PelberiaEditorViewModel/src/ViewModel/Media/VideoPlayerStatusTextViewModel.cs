/*
 * Shows a short status message over the video player. StatusInfoEvent messages flagged for the
 * video overlay are copied into bindable properties on the dispatcher, and a hide timer starts.
 * The message is cleared when that timer ticks or when the media player placement changes. Both
 * subscriptions live in one CompositeDisposable that Dispose releases, and Dispose also detaches
 * the timer handler.
 */
using ReactiveUI;
using ReactiveUI.SourceGenerators;
using Pelberia.Editor.Infrastructure.Events;
using Pelberia.Editor.Model.Events;
using Pelberia.Editor.Services;
using Pelberia.Editor.Services.Interfaces;
using System;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;

namespace Pelberia.Editor.ViewModel.ViewModel.Media;

public sealed partial class VideoPlayerStatusTextViewModel : ReactiveObject, IDisposable
{
    private readonly IDispatcher _dispatcher;
    private readonly IUniversalTimer _hideTimer;
    private static readonly TimeSpan FadeOutDuration = TimeSpan.FromSeconds(3);
    private CompositeDisposable _disposables = new();
    [Reactive] private string _notificationTextStatus = string.Empty;
    [Reactive] private bool _isNotificationTextStatusVisible;

    public VideoPlayerStatusTextViewModel(IEventManager eventManager, IDispatcher dispatcher, IMediaPlayerPlacementService mediaPlayerPlacementService, IUniversalTimer hideTimer)
    {
        _dispatcher = dispatcher;
        _hideTimer = hideTimer;
        // With a three second interval, a message stays up for three seconds after the last
        // update.
        _hideTimer.Interval = FadeOutDuration;
        _hideTimer.Tick += HideTimerOnTick;

        eventManager.GetEvent<StatusInfoEvent>()
            .Subscribe(StatusInfoEventHandler)
            .DisposeWith(_disposables);

        Observable.FromEvent(
                h => mediaPlayerPlacementService.PlacementChanged += h,
                h => mediaPlayerPlacementService.PlacementChanged -= h)
            .Subscribe(_ => ClearNotification())
            .DisposeWith(_disposables);
    }

    private void StatusInfoEventHandler(StatusInfoEventArgs args)
    {
        if (!args.IsVideoOverlay)
        {
            return;
        }
        _dispatcher.BeginInvoke(() =>
        {
            NotificationTextStatus = args.InfoMessage;
            // Setting false and then true makes the visibility property change even when it was
            // already true, so a change notification fires for every new message.
            IsNotificationTextStatusVisible = false;
            IsNotificationTextStatusVisible = true;

            // reset hide timer to start a new countdown
            _hideTimer.Stop();
            _hideTimer.Start();
        });
    }

    private void HideTimerOnTick(object sender, EventArgs e)
    {
        ClearNotification();
    }

    private void ClearNotification()
    {
        _dispatcher.BeginInvoke(() =>
        {
            // The timer is stopped here as well, so a clear triggered by a placement change leaves
            // no pending tick.
            _hideTimer.Stop();
            IsNotificationTextStatusVisible = false;
            NotificationTextStatus = string.Empty;
        });
    }
    

    public void Dispose()
    {
        _hideTimer.Tick -= HideTimerOnTick;
        _hideTimer.Stop();

        _disposables?.Dispose();
        // With the field set to null, a second Dispose call skips the disposal through the
        // null-conditional.
        _disposables = null;
    }
}
