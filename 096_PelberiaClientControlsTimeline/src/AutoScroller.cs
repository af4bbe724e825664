/*
 * Scrolls a scrollable context while a tracked point lies outside a rectangle, moving farther the
 * farther the point sits past its edges. A timer on the task pool fires immediately and then every
 * TimerMilliseconds. Each tick reads the location last given to TryScrollTowards under a lock,
 * works out how far it lies past each edge, and shifts both offsets by that distance times the
 * matching change factor. Finish turns scrolling off and stops the timer.
 */
using SkiaSharp;
using Pelberia.Client.Controls.Operations;
using System;
using System.Reactive.Concurrency;
using System.Reactive.Linq;

namespace Pelberia.Client.Controls.Timeline;
public class AutoScroller : IDisposable
{
    private readonly IDisposable _timer;
    private bool _scrollEnabled;
    private SKPoint _lastKnownLocation;
    private readonly object _sync = new object();

    public SKRect Area { get; }
    public IScrollableContext ScrollableContext { get; }
    public double VerticalChange { get; }
    public double HorizontalChange { get; }
    public double TimerMilliseconds { get; }

    public AutoScroller(SKRect area,
        IScrollableContext scrollableContext,
        double verticalChange = 10,
        double horizontalChange = 10,
        double timerMilliseconds = 100)
    {
        Area = area;
        ScrollableContext = scrollableContext;
        VerticalChange = verticalChange;
        HorizontalChange = horizontalChange;
        TimerMilliseconds = timerMilliseconds;

        // The timer starts as soon as the object is built, and its ticks run on pool threads, so
        // shared state goes through _sync.
        _timer = Observable.Timer(TimeSpan.Zero, TimeSpan.FromMilliseconds(TimerMilliseconds), TaskPoolScheduler.Default)
            .Subscribe(_ => TryScrollTowardsLastKnowLocation());
    }

    public void Dispose()
    {
        _timer?.Dispose();
    }

    public void TryScrollTowards(SKPoint location)
    {
        lock (_sync)
        {
            _lastKnownLocation = location;
            // Scrolling is enabled only while the point is outside the area, so moving back inside
            // stops it on the next tick.
            _scrollEnabled = !Area.Contains(_lastKnownLocation);
        }
    }

    private void TryScrollTowardsLastKnowLocation()
    {
        double horizontalStep, verticalStep;
        lock (_sync)
        {
            if (_scrollEnabled == false || Area.Contains(_lastKnownLocation))
                return;

            horizontalStep = GetHorizontalStep();
            verticalStep = GetVerticalStep();
        }

        // The steps are captured inside the lock, but the scroll calls run outside it. With
        // Area.Left 100, X 80 and the default change 10, the step is 20 and the horizontal offset
        // rises by 200 each tick.
        ScrollableContext.ScrollTo(ScrollableContext.HorizontalOffset + (horizontalStep * HorizontalChange));
        ScrollableContext.ScrollTo(verticalOffset: ScrollableContext.VerticalOffset + (verticalStep * VerticalChange));
    }

    /// <summary>
    /// Returns the signed distance past the crossed edge: positive left of the area, negative right
    /// of it, zero within.
    /// </summary>
    private double GetHorizontalStep()
    {
        if (_lastKnownLocation.X < Area.Left)
            return Area.Left - _lastKnownLocation.X;

        if (Area.Right < _lastKnownLocation.X)
            return Area.Right - _lastKnownLocation.X;

        return 0;
    }

    private double GetVerticalStep()
    {
        if (_lastKnownLocation.Y < Area.Top)
            return Area.Top - _lastKnownLocation.Y;

        if (Area.Bottom < _lastKnownLocation.Y)
            return Area.Bottom - _lastKnownLocation.Y;

        return 0;
    }

    public void Finish()
    {
        lock (_sync)
            _scrollEnabled = false;
        _timer.Dispose();
    }
}
