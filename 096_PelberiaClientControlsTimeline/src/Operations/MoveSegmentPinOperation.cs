using System;
using Pelberia.Client.Controls.Operations;
using Pelberia.Client.Controls.Timeline.Bands;
using Pelberia.Client.Controls.Timeline.Views;
using Pelberia.Client.Skia.Interfaces;
using Pelberia.Client.Skia.Services;
using SkiaSharp;

namespace Pelberia.Client.Controls.Timeline.Operations
{
    /// <summary>
    /// Moves a segment's start or end pin, by dragging or by whole seconds from the keyboard. A start
    /// pin never passes its segment's end nor an end pin its start, and neither goes below zero.
    /// Positions are milliseconds; the segment is told when an edit is finished.
    /// </summary>
    internal class MoveSegmentPinOperation : ScrollOperation<TimelineViewModel>
    {
        private readonly SegmentPinView _pin;
        private readonly SegmentsBand _band;
        private readonly double _startX;
        private readonly double _startPosition;

        public MoveSegmentPinOperation(SegmentPinView pin, ModifierKeys modifiers, TimelineViewModel dataContext, SegmentsBand band, double x)
            : base(new SKPoint((float)x, 0), dataContext, null)
        {
            _pin = pin;
            _band = band;
            _startX = x;
            _startPosition = pin.IsStart ? pin.Segment.Position : pin.Segment.EndPosition;
        }

        private void MoveTo(double position)
        {
            var segment = _pin.Segment;
            if (_pin.IsStart)
                segment.Position = Math.Clamp(position, 0, segment.EndPosition);
            else
                segment.EndPosition = Math.Max(position, Math.Max(0, segment.Position));
            _band.InvalidateLayout();
        }

        public void MoveBySeconds(int seconds)
        {
            MoveTo(_startPosition + seconds * 1000d);
            _pin.Segment.OnPositionUpdateFinished();
        }

        public override void MouseMove(MouseEventData eventData)
        {
            base.MouseMove(eventData);
            MoveTo(_startPosition + (eventData.Location.X - _startX) / ViewModel.Timing.Scale);
        }

        public override void MouseUp(MouseEventData eventData)
        {
            base.MouseUp(eventData);
            _pin.Segment.OnPositionUpdateFinished();
        }
    }
}
