/*
 * Turns pointer input on a child player's control into playback commands. A press toggles play and
 * pause, and wheel movement steps one frame at a time. Dispose unhooks both handlers.
 */
using System;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Media;
using Pelberia.Baseball.Video;
using Avalonia.Threading;
using Avalonia;
using System.Reactive.Disposables;

namespace Pelberia.Baseball.VideoPlayer.Avalonia
{
    public class ChildPlayerEvents : IDisposable
    {
        private IDisposable? _disposable;
        private IVideoPlayer? _player;
        public ChildPlayerEvents(IVideoPlayer player, Control control)
        {
            _player = player;
            _control = control;
            CompositeDisposable d = new();
            _disposable = d;
            _control.PointerPressed += Control_PointerPressed;
            d.Add(Disposable.Create(() => _control.PointerPressed -= Control_PointerPressed));
            _control.PointerWheelChanged += Control_PointerWheelChanged;
            d.Add(Disposable.Create(() => _control.PointerWheelChanged -= Control_PointerWheelChanged));
        }

        private void Control_PointerPressed(object? sender, PointerPressedEventArgs e)
        {
            // Skipped if another handler has already handled the press. Marking it handled stops
            // outer handlers from toggling a second time.
            if(!e.Handled)
            {
                _player?.TogglePlayPause();
                e.Handled = true;
            }
        }

        private Control? _control;
        private double _totalDelta = 0;

        private void Control_PointerWheelChanged(object? sender, PointerWheelEventArgs e)
        {
            // The wheel event is always consumed, even when it causes no frame step.
            e.Handled = true;
            var delta = e.Delta.Y;
            if (delta == 0)
                return;
            _totalDelta += delta;
            // Small deltas add up until they pass 0.3. For example, 0.1, 0.1 and 0.15 total 0.35,
            // which steps one frame forward and resets the total. A large single delta still steps
            // only one frame.
            if (Math.Abs(_totalDelta) > 0.3)
            {
                var frames = _totalDelta > 0 ? 1 : -1;
                _totalDelta = 0;
                Dispatcher.UIThread.Post(() =>
                {
                    _player?.SkipFrames(frames);
                });
            }
        }

        public void Dispose()
        {
            // Clears the reference so that a second Dispose call does nothing.
            _disposable?.Dispose();
            _disposable = null;
        }
    }
}
