/*
 * Drives a rectangular incident selection from mouse and scroll events. Each event goes through
 * Process, which passes the current selection, event, location and scroll offset to
 * RectangularSelectionProcessor and keeps the returned selection. HandleCommand then pushes that
 * selection to the rectangular-selection display and the selectables updater. On UpdateAndFinish
 * it finishes auto-scrolling, drops the scroll subscription and marks the operation finished,
 * after which Process ignores further events.
 */
using SkiaSharp;
using Pelberia.Client.Controls.Operations;
using Pelberia.Client.Skia.Interfaces;
using System;
using System.Reactive.Linq;

namespace Pelberia.Client.Controls.Timeline.Operations;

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
        // Runs after Process so auto-scrolling aims at the location Process just stored.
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
        // Once finished, events that come late, such as queued scroll notifications, cannot change
        // the selection.
        if (IsFinished) return;
        LastMouseLocation = mouseLocation;
        var scrollOffset = _autoScroller.ScrollableContext.ToScrollOffset();
        var (selection, command) = RectangularSelectionProcessor.ProcessEvent(
            Selection,
            selectionEvent,
            mouseLocation,
            scrollOffset);
        Selection = selection;
        HandleCommand(command, Selection.ToSelectionData(), scrollOffset);
    }

    private void HandleCommand(RectangularSelectionCommand command, SelectionData selectionData, ScrollOffset scrollOffset)
    {
        switch(command)
        {
            case RectangularSelectionCommand.Update:
                _rectangularSelection.Selection = selectionData;
                // The false flag marks an intermediate update; only the finishing update passes
                // true.
                _selectablesUpdater.Update(selectionData.GetSelectionArea(scrollOffset), false);
                break;
            case RectangularSelectionCommand.UpdateAndFinish:
                _rectangularSelection.Selection = selectionData;
                _selectablesUpdater.Update(selectionData.GetSelectionArea(scrollOffset), true);
                _autoScroller.Finish();
                _scrollChangesSubscription.Dispose();
                IsFinished = true;
                break;
            case RectangularSelectionCommand.None:
                break;
            default:
                throw new ArgumentOutOfRangeException();
        }
        
    }

    private void OnScrollChanged((double, double) scrollChange)
    {
        // Scrolling moves content under a still cursor, so the last location is reprocessed
        // against the new scroll offset.
        Process(RectangularSelectionEvent.ContextScroll, LastMouseLocation);
    }
}
