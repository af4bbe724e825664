/*
 * Implements mouse-driven rectangular selection. Each mouse event or scroll change enters Process,
 * which combines the pointer location with the current scroll offset and asks
 * RectangularSelectionProcessor for the new selection state and a command. HandleCommand then
 * shows the rectangle and refreshes the selectable items. The auto-scroller moves the view while
 * the user drags, and a finishing command shuts down both the auto-scroller and the scroll
 * subscription.
 */
using Pelberia.Client.Controls.Operations;
using Pelberia.Client.Skia.Interfaces;
using SkiaSharp;
using System;
using System.Reactive.Disposables;
using Pelberia.Client.Skia.Layout;

namespace Pelberia.Client.Controls.Timeline.Operations;

partial class IncidentSelectionOperation : IOperation
{
    public bool SupportsRightClick => false;

    #region IDisposable implementation

    /// <summary>
    /// Each field is checked for null, so disposal works even if a field was never set.
    /// </summary>
    public void Dispose()
    {
        _autoScroller?.Dispose();
        _scrollChangesSubscription?.Dispose();
        _selectablesUpdater?.Dispose();
    }

    #endregion

    #region Implementation of IMouseInteractive

    public void MouseMove(MouseEventData eventData)
    {
        Process(RectangularSelectionEvent.MouseMove, eventData.Location);
        _autoScroller!.TryScrollTowards(LastMouseLocation);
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

    #endregion

    #region Private Methods

    void Process(RectangularSelectionEvent selectionEvent, SKPoint mouseLocation)
    {
        if (IsFinished)
            return;

        LastMouseLocation = mouseLocation;
        // The offset is read once, so the processor, the selection data and the selection area all
        // use the same scroll state.
        var scrollOffset = _autoScroller!.ScrollableContext.ToScrollOffset();
        (Selection, RectangularSelectionCommand command) = RectangularSelectionProcessor.ProcessEvent(Selection, selectionEvent, mouseLocation, scrollOffset);

        HandleCommand(command, RectangularSelectionProcessor.ToSelectionData(Selection), scrollOffset);
    }

    void HandleCommand(RectangularSelectionCommand command, SelectionData selectionData, ScrollOffset scrollOffset)
    {
        switch (command)
        {
            case RectangularSelectionCommand.Update:
                _rectangularSelection.Selection = selectionData;
                // Passing isFinalUpdate false marks an interim refresh while the drag is still in
                // progress.
                _selectablesUpdater!.Update(selectionData.GetSelectionArea(scrollOffset), isFinalUpdate: false);
                break;
            case RectangularSelectionCommand.UpdateAndFinish:
                _rectangularSelection.Selection = selectionData;
                _selectablesUpdater!.Update(selectionData.GetSelectionArea(scrollOffset), isFinalUpdate: true);
                // The final update runs first, then the auto-scroller and the scroll subscription
                // stop, and IsFinished blocks any later Process call.
                _autoScroller!.Finish();
                _scrollChangesSubscription!.Dispose();
                IsFinished = true;
                break;
            case RectangularSelectionCommand.None:
                break;
            default:
                // Any command value other than the three handled ones throws.
                throw new ArgumentOutOfRangeException();
        }
    }

    void OnScrollChanged((double, double) scrollChange)
    {
        // Scrolling moves content under a pointer that has not moved, so the last location is
        // processed again as a ContextScroll event.
        Process(RectangularSelectionEvent.ContextScroll, LastMouseLocation);
    }

    #endregion
}
