/*
 * Mouse moves, presses, releases and scroll changes all go through Process, which hands the
 * current Selection, the event, the pointer location and the scroll offset to
 * RectangularSelectionProcessor and gets back a new selection and a command. HandleCommand then
 * pushes that selection to the drawn rectangle and to the selectables updater. On the finishing
 * command it stops auto-scrolling, drops the scroll subscription and sets IsFinished, after which
 * every later event is ignored.
 */
using System;
using SkiaSharp;
using Pelberia.Client.Skia.Interfaces;
using Pelberia.Client.Controls.Skia.ViewModels;
using Pelberia.Client.Controls.Operations;

namespace Pelberia.Client.Controls.Timeline.Operations;

internal partial class IncidentSelectionOperation : IOperation, IMouseInteractive, IDisposable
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
        // Process has just stored eventData.Location here, unless the operation was already
        // finished.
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

    public void Cancel() { }

    private void Process(RectangularSelectionEvent selectionEvent, SKPoint mouseLocation)
    {
        // LastMouseLocation is not updated after finishing, so it keeps the last processed point.
        if (IsFinished) return;
        LastMouseLocation = mouseLocation;
        // The offset is read once so the processor and the selection area use the same value.
        var scrollOffset = _autoScroller.ScrollableContext.ToScrollOffset();
        (Selection, RectangularSelectionCommand command) = 
            RectangularSelectionProcessor.ProcessEvent(Selection, selectionEvent, mouseLocation, scrollOffset);
        HandleCommand(command, RectangularSelectionProcessor.ToSelectionData(Selection), scrollOffset);
    }

    private void HandleCommand(RectangularSelectionCommand command, SelectionData selectionData, ScrollOffset scrollOffset)
    {
        switch (command)
        {
            case RectangularSelectionCommand.Update:
                _rectangularSelection.Selection = selectionData;
                _selectablesUpdater.Update(selectionData.GetSelectionArea(scrollOffset), false);
                break;
            case RectangularSelectionCommand.UpdateAndFinish:
                _rectangularSelection.Selection = selectionData;
                // The last argument is true only on this finishing update and false for
                // in-progress ones.
                _selectablesUpdater.Update(selectionData.GetSelectionArea(scrollOffset), true);
                _autoScroller.Finish();
                // No further scroll changes reach OnScrollChanged after this.
                _scrollChangesSubscription.Dispose();
                IsFinished = true;
                break;
            case RectangularSelectionCommand.None:
                break;
            default:
                throw new ArgumentOutOfRangeException();
        };
    }

    private void OnScrollChanged((double, double) scroll)
    {
        // A scroll carries no pointer position, so the last one is reused and the rectangle is
        // recomputed against the new offset.
        Process(RectangularSelectionEvent.ContextScroll, LastMouseLocation);
    }
}
