/*
 * Resizes the timeline header's extra horizontal space by dragging. MouseDown records the pointer
 * X, and each MouseMove sets a new width from the size captured at construction plus the rightward
 * drag, capped at maxHorizontal.
 */
using System;
using Pelberia.Client.Controls.Operations;
using Pelberia.Client.Controls.Timeline.ViewModels;
using Pelberia.Client.Skia.Interfaces;
using Pelberia.Client.Skia.Primitives;
using Pelberia.Client.Skia.Services;
using SkiaSharp;

namespace Pelberia.Client.Controls.Timeline.Operations
{
    internal class GridColumnResizeOperation : ScrollOperation<BaseTimelineViewModel>
    {
        private BaseTimelineViewModel _dataContext;
        private double _startingPosition;
        private ushort _maxHorizontal;
        private readonly ushort _startingColumnSize;

        public GridColumnResizeOperation(SKPoint location, ushort maxHorizontal, BaseTimelineViewModel dataContext, INativeHost host)
            : base(location, dataContext, host)
        {
            ScrollRate = 1d;
            _dataContext = dataContext;
            _maxHorizontal = maxHorizontal;
            _startingColumnSize = _dataContext.HeaderExtraHorizontalSpace;
        }

        /// <inheritdoc />
        public override void MouseDown(MouseEventData eventData)
        {
            _startingPosition = eventData.Location.X;
        }

        /// <inheritdoc />
        public override void MouseMove(MouseEventData eventData)
        {
            base.MouseMove(eventData);

            // Positive when the pointer is left of where it went down.
            var offset = -1 * (eventData.Location.X - _startingPosition);

            // Updates only while the leftward drag is smaller than the starting size, so the value
            // set is at least 1; dragging further leaves the last value in place. Example: start
            // 40 with the pointer 10.5 px right gives offset -10.5, floor -11, new size 51 before
            // the cap.
            if (_startingColumnSize > offset)
            {
                var start = Convert.ToUInt16(_startingColumnSize - Math.Floor(offset));
                _dataContext.HeaderExtraHorizontalSpace = Math.Min(start, _maxHorizontal);
            }
        }
    }
}
