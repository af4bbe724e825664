/*
 * Drags the timeline horizontally and keeps it coasting after release. MouseMove scrolls directly
 * while dragging. A timer started at construction ticks every 33 ms and samples how far the
 * position moved since the last tick as a velocity. Once the pointer is up, each tick keeps
 * scrolling by that velocity and multiplies it by 0.84 until it is 1 or less. Dispose stops the
 * timer and turns any later tick into a no-op.
 */
using Pelberia.Client.Controls.Operations;
using Pelberia.Client.Skia.Extensions;
using Pelberia.Client.Skia.Interfaces;
using Pelberia.Client.Skia.Services;
using SkiaSharp;
using System;
using System.Threading;

namespace Pelberia.Client.Controls.Timeline.Operations;

internal class InertiaScrollOperation : ScrollOperation<TimelineScrollViewModel>, IDisposable
{
    protected double _originalOffset;
    private static readonly int TrackingInterval = 33;
    private static readonly float Deceleration = 0.84f;
    private readonly Timer _timer;
    private bool _isDragging = false;
    private static readonly int MinPoints = 1;
    private static readonly int MaxPoints = 125;
    private double _previousPosition;
    private double _currentPosition;
    private double _scrollPosition;
    private double _velocity;
    private bool _disposed;

    public InertiaScrollOperation(SKPoint location, TimelineScrollViewModel viewModel, INativeHost host)
        : base(location, viewModel, host)
    {
        _originalOffset = viewModel.HorizontalOffset;
        _timer = new Timer(OnTick, null, 0, TrackingInterval);
    }

    /// <inheritdoc />
    public override void MouseUp(MouseEventData eventData)
    {
        base.MouseUp(eventData);
        _isDragging = false;
    }

    /// <inheritdoc />
    public override void MouseDown(MouseEventData eventData)
    {
        base.MouseDown(eventData);
        // Resets both samples so the first tick's velocity measures this drag only.
        _previousPosition = _originalOffset;
        _currentPosition = _originalOffset;
    }

    /// <inheritdoc />
    public override void MouseMove(MouseEventData eventData)
    {
        // Movement within 5 units of the press point is ignored until dragging starts, so a plain
        // click doesn't scroll.
        if (!_isDragging && eventData.Location.IsWithinClickRange(new SKPoint(_scrollOriginalPosition.X, _scrollOriginalPosition.Y), 5d))
        {
            return;
        }
        else if (!_isDragging)
        {
            _isDragging = true;
            UpdateCursor();
        }

        var offset = (_scrollOriginalPosition.X - eventData.Location.X) * ScrollRate;
        // With ScrollRate 1, pressing at X 200 and moving to 150 scrolls to the original offset
        // minus 50.
        var position = _originalOffset - offset;
        _scrollPosition = position;
        _currentPosition = position;
        ViewModel.ScrollTo(position, null);
    }


    private void OnTick(object? state)
    {
        if (_disposed) return;
        
        if (_isDragging)
        {
            // The velocity is clamped to 125 either way. If the pointer rests for a tick before
            // release, the last sample is 0 and no coasting follows.
            var difference = _currentPosition - _previousPosition;
            _velocity = Math.Sign(difference) * Math.Min(MaxPoints, Math.Abs(difference));
            _previousPosition = _currentPosition;
        }
        else if (Math.Abs(_velocity) > MinPoints)
        {
            // Scrolls to the current position before advancing it. Example: velocity 100 decays as
            // 84, 70.56 and so on, and coasting stops after 27 ticks, about 0.9 s.
            ViewModel.ScrollTo(_scrollPosition, null);
            _scrollPosition += _velocity;
            _velocity *= Deceleration;
        }
    }

    public void Dispose()
    {
        _disposed = true;
        _timer?.Dispose();
    }
}
