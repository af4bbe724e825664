/*
 * Repaints the canvas on a timer, invalidating the view about FPS times per second from timer
 * callbacks.
 */
using System;
using System.ComponentModel;
using System.Timers;
using Timer = System.Timers.Timer;

namespace Pelberia.Client.Skia.Views;

public class AutoRefreshCanvasView<T> : SkiaCanvasViewBase<T>
    where T : INotifyPropertyChanged
{
    private readonly Timer _timer = new Timer();

    private int _fps = 60;

    public int FPS
    {
        get => _fps;
        set
        {
            _fps = value;

            // The cast keeps the fraction, so 60 FPS gives 1000/60 ≈ 16.67 ms.
            _timer.Interval = 1000 / (double)FPS;
            _timer.Start();
        }
    }

    public AutoRefreshCanvasView()
    {
        // The weak reference lets the view be collected while the timer runs, and the next tick
        // then disposes the timer.
        var view = new WeakReference<AutoRefreshCanvasView<T>>(this);
        _timer.Elapsed += (o, args) =>
        {
            if (view.TryGetTarget(out var target))
                target.InvalidateVisual();
            else
                ((Timer)o).Dispose();
        };
        _timer.Interval = 1000 / (double)FPS;
        _timer.Start();
    }
}
