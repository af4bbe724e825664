using System;
using Pelberia.Client.Controls.Operations;
using Pelberia.Client.Skia.Interfaces;
using Pelberia.Client.Skia.Services;
using SkiaSharp;

namespace Pelberia.Client.Controls.Timeline.Operations
{
    /// <summary>
    /// Drags the playhead by its header: the position follows the pointer while the button is held
    /// (as scrubbing) and is set for good on release. Positions are milliseconds, clamped to the
    /// timeline's duration.
    /// </summary>
    internal class TicklineMoveOperation : ScrollOperation<TimelineViewModel>
    {
        private readonly SKRect _frame;

        public TicklineMoveOperation(SKPoint location, SKRect frame, TimelineViewModel dataContext, INativeHost host)
            : base(location, dataContext, host)
        {
            _frame = frame;
        }

        private double PositionAt(float x)
        {
            var position = (x - _frame.Left + Math.Abs(ViewModel.Scroll.HorizontalOffset)) / ViewModel.Timing.Scale;
            return Math.Clamp(position, 0, Math.Max(0, ViewModel.Timing.Duration));
        }

        public override void MouseMove(MouseEventData eventData)
        {
            base.MouseMove(eventData);
            ViewModel.SetPositionAndNotify(PositionAt(eventData.Location.X), true, true);
        }

        public override void MouseUp(MouseEventData eventData)
        {
            ViewModel.SetPositionAndNotify(PositionAt(eventData.Location.X), false);
            base.MouseUp(eventData);
        }
    }
}
