/*
 * Drives a rectangular selection of incidents from mouse and scroll events. Mouse move, press,
 * release and context scroll all go through Process, which passes the current selection, the event
 * and the scroll offset to RectangularSelectionProcessor and keeps the selection it returns. The
 * returned command then updates the drawn rectangle and the selectables. On a finishing command,
 * auto-scrolling stops, the scroll subscription is disposed and all later events are ignored.
 */
using System;
using SkiaSharp;
using Pelberia.Client.Controls.Operations;
using Pelberia.Client.Skia.Interfaces;

namespace Pelberia.Client.Controls.Timeline.Operations
{
    internal partial class IncidentSelectionOperation : IOperation
    {
        public bool SupportsRightClick => false;

        public void Dispose()
        {
            _autoScroller?.Dispose();
            _scrollChangesSubscription?.Dispose();
            _selectablesUpdater?.Dispose();
        }

        public void MouseMove(MouseEventData eventData)
        {
            Process(RectangularSelectionEvent.MouseMove, eventData.Location);

            // Uses the location just stored by Process, so after finishing it keeps the last
            // position from before the finish.
            _autoScroller.TryScrollTowards(LastMouseLocation);
        }

        public void MouseDown(MouseEventData eventData)
        {
            Process(RectangularSelectionEvent.MouseDown, eventData.Location);
        }

        public void MouseUp(MouseEventData eventData)
        {
            Process(RectangularSelectionEvent.MouseUp, eventData.Location);
        }

        public void Cancel()
        {
        }

        private void Process(RectangularSelectionEvent selectionEvent, SKPoint mouseLocation)
        {
            // After a finishing command, every event is dropped, including scroll notifications,
            // so the selection stays fixed.
            if (IsFinished)
            {
                return;
            }

            // Stored so scroll events, which carry no pointer position, can replay the last one.
            LastMouseLocation = mouseLocation;
            
            // Read once here so the processor and the selection area use the same offset.
            ScrollOffset scrollOffset = _autoScroller.ScrollableContext.ToScrollOffset();

            (RectangularSelection selection, RectangularSelectionCommand command) =
                RectangularSelectionProcessor.ProcessEvent(Selection, selectionEvent, mouseLocation, scrollOffset);

            Selection = selection;

            HandleCommand(command, selection.ToSelectionData(), scrollOffset);
        }

        private void HandleCommand(RectangularSelectionCommand command, SelectionData selectionData,
            ScrollOffset scrollOffset)
        {
            switch (command)
            {
                case RectangularSelectionCommand.Update:
                    _rectangularSelection.Selection = selectionData;

                    // Only the finishing update below passes true.
                    _selectablesUpdater.Update(selectionData.GetSelectionArea(scrollOffset), false);
                    break;
                case RectangularSelectionCommand.UpdateAndFinish:
                    _rectangularSelection.Selection = selectionData;

                    _selectablesUpdater.Update(selectionData.GetSelectionArea(scrollOffset), true);
                    _autoScroller.Finish();
                    // Stops further scroll notifications from reaching OnContextScrolled.
                    _scrollChangesSubscription.Dispose();

                    IsFinished = true;
                    break;
                case RectangularSelectionCommand.None:
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        private void OnContextScrolled((double X, double Y) offset)
        {
            // The offset argument is ignored, because Process reads the current offset again
            // itself.
            Process(RectangularSelectionEvent.ContextScroll, LastMouseLocation);
        }
    }
}
