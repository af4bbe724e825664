/*
 * Vertical counterpart of the column resize. MouseDown records the pointer Y, and each MouseMove
 * sets the header's extra vertical space from the size captured at construction minus the upward
 * drag, capped at maxExtraSpace.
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
    internal class GridRowResizeOperation : ScrollOperation<BaseTimelineViewModel>
    {
        private readonly MatrixViewModel _dataContext;
        private double _startingPosition;
        private readonly ushort _maxExtraSpace;
        private readonly ushort _startingRowSize;

        /// <summary>
        /// Asks the base operation for a vertical resize cursor during this drag.
        /// </summary>
        protected override SkiaCursorType ResizeCursor => SkiaCursorType.ResizeVertical;

        public GridRowResizeOperation(
            SKPoint location,
            ushort maxExtraSpace,
            MatrixViewModel dataContext,
            INativeHost host)
            : base(location, dataContext, host)
        {
            ScrollRate = 1d;
            _dataContext = dataContext;
            _maxExtraSpace = maxExtraSpace;
            _startingRowSize = _dataContext.HeaderExtraVerticalSpace;
        }

        /// <inheritdoc />
        public override void MouseDown(MouseEventData eventData)
        {
            _startingPosition = eventData.Location.Y;
        }

        /// <inheritdoc />
        public override void MouseMove(MouseEventData eventData)
        {
            base.MouseMove(eventData);

            // Positive when the pointer is above where it went down.
            var offset = -1 * (eventData.Location.Y - _startingPosition);

            // Skipped once the upward drag reaches the starting size, so the value never drops
            // below 1. Example: start 20 with the pointer 7.2 px up gives offset 7.2, floor 7, new
            // size 13. With the pointer 25 px up, nothing changes.
            if (_startingRowSize > offset)
            {
                var start = Convert.ToUInt16(_startingRowSize - Math.Floor(offset));
                _dataContext.HeaderExtraVerticalSpace = Math.Min(start, _maxExtraSpace);
            }
        }
    }
}
