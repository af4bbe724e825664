/*
 * Connects an Avalonia control's pointer and keyboard events to playback actions. Each action goes
 * either to the parent multi-angle player or to one angle's player. The constructor subscribes
 * only to the event groups it is asked for, and stores a matching unsubscribe for each in one
 * composite, so Dispose detaches exactly what was attached. UpdatePlayer retargets the handlers
 * without resubscribing, because they read the player field at event time.
 */
using System;
using System.Reactive.Disposables;
using Avalonia.Input;
using Pelberia.Baseball.Video;

namespace Pelberia.Baseball.VideoPlayer.Avalonia;

public class PlayerEvents : IDisposable
{
    private readonly MultiAnglesVideoPlayerBase _parentPlayer;
    /// <summary>
    /// This field is not readonly because UpdatePlayer replaces it while the subscriptions stay in
    /// place.
    /// </summary>
    private IVideoPlayer _player;
    private readonly global::Avalonia.Controls.Control _control;
    private IDisposable? _disposable;

    public PlayerEvents(MultiAnglesVideoPlayerBase parentPlayer, IVideoPlayer player, global::Avalonia.Controls.Control control,
        bool handleMouseEvents, bool handleKeyboard)
    {
        _parentPlayer = parentPlayer;
        _player = player;
        _control = control;
        CompositeDisposable disposable = new CompositeDisposable();
        _disposable = disposable;

        if (handleMouseEvents)
        {
            _control.PointerPressed += OnMouseDown;
            // Each subscription is paired with its own removal, so disposing the composite removes
            // every handler that was added.
            disposable.Add(Disposable.Create(() => _control.PointerPressed -= OnMouseDown));

            _control.PointerWheelChanged += OnPlayerMouseWheel;
            disposable.Add(Disposable.Create(() => _control.PointerWheelChanged -= OnPlayerMouseWheel));
        }

        if (handleKeyboard)
        {
            _control.KeyDown += OnKeyDown;
            disposable.Add(Disposable.Create(() => _control.KeyDown -= OnKeyDown));
        }
    }

    public void UpdatePlayer(IVideoPlayer player)
    {
        _player = player;
    }

    public void Dispose()
    {
        _disposable?.Dispose();
        // Clearing the field turns a second Dispose into a no-op.
        _disposable = null;
    }

    private void OnKeyDown(Object? sender, KeyEventArgs e)
    {
        // Keys go to the single angle player only in side-by-side mode with a player set;
        // otherwise the parent player handles them.
        bool isSbs = _parentPlayer.IsSideBySideMode && _player != null;

        switch (e.Key)
        {
            // Space - Start / Stop
            case Key.Space:
                if (isSbs)
                    _player?.TogglePlayPause();
                else
                    _parentPlayer?.TogglePlayPause();
                e.Handled = true;
                break;
            case Key.Left:
                if (isSbs)
                    _player?.SkipFrames(-1);
                else
                    _parentPlayer?.SkipFrames(-1);


                e.Handled = true;
                break;
            // RIGHT ARROW
            case Key.Right:
                if (isSbs)
                    _player?.SkipFrames(1);
                else
                    _parentPlayer?.SkipFrames(1);

                e.Handled = true;
                break;
            // Up and Down change the video only outside side-by-side mode, but the key is marked
            // handled in both modes.
            case Key.Up:
                if (!isSbs)
                {
                    _parentPlayer?.PreviousVideoCommand.Execute(null);
                }

                e.Handled = true;
                break;
            case Key.Down:
                if (!isSbs)
                {
                    _parentPlayer?.NextVideoCommand.Execute(null);
                }

                e.Handled = true;
                break;
        }
    }

    private void OnMouseDown(object? sender, PointerPressedEventArgs e)
    {
        // Only a left-button press is forwarded and marked handled; other buttons pass through
        // unhandled.
        if (e.GetCurrentPoint(_control).Properties.IsLeftButtonPressed)
        {
            _parentPlayer?.OnMouseLeftButtonDown();
            e.Handled = true;
        }
    }

    private void OnPlayerMouseWheel(Object? sender, PointerWheelEventArgs e)
    {
        e.Handled = true;
        // Only the vertical wheel delta is passed on, and the event is always marked handled.
        _parentPlayer?.OnMouseWheel(e.Delta.Y);
    }
}
