/*
 * Turns mouse and scroll events into a new rectangular-selection state plus a command telling the
 * caller what to do next. ProcessEvent sends each event to a pure helper, which returns either the
 * unchanged selection with None or a new record. The caller must keep the returned selection and
 * pass it back in with the next event. Points have the scroll offset subtracted before they are
 * stored, so the stored rectangle stays fixed in content space while the view scrolls.
 */
using SkiaSharp;
using Pelberia.Client.Controls.Operations;
using Pelberia.Client.Controls.Timeline.Operations;
using Pelberia.Client.Skia.Extensions;

namespace Pelberia.Client.Controls.Timeline;

public static class RectangularSelectionProcessor
{
    public static (RectangularSelection, RectangularSelectionCommand) ProcessEvent(this RectangularSelection selection, RectangularSelectionEvent @event, SKPoint location, ScrollOffset scrollOffset)
    {
        // Unknown events leave the state untouched. ContextScroll reuses the move path, so the
        // rectangle keeps following the pointer while the content scrolls under it.
        return @event switch
        {
            RectangularSelectionEvent.MouseDown => ActivateAt(selection, location, scrollOffset),
            RectangularSelectionEvent.MouseMove => UpdateCurrentLocation(selection, location, scrollOffset),
            RectangularSelectionEvent.ContextScroll => UpdateCurrentLocation(selection, location, scrollOffset),
            RectangularSelectionEvent.MouseUp => Deactivate(selection),
            _ => (selection, RectangularSelectionCommand.None)
        };
    }

    private static (RectangularSelection, RectangularSelectionCommand) ActivateAt(RectangularSelection selection, SKPoint location, ScrollOffset scrollOffset)
    {
        // A second MouseDown during a drag is ignored, so the original origin is kept.
        if (selection.IsActive)
        {
            return (selection, RectangularSelectionCommand.None);
        }

        SKPoint point = ToAbsolute(location, scrollOffset);
        // The selection starts as a zero-size rectangle at the press point.
        SKRect rectangle = CreateRectangle(point, point);

        return (new RectangularSelection(true, rectangle, point, point), RectangularSelectionCommand.Update);
    }

    private static (RectangularSelection, RectangularSelectionCommand) UpdateCurrentLocation(RectangularSelection selection, SKPoint location, ScrollOffset scrollOffset)
    {
        if (!selection.IsActive)
        {
            return (selection, RectangularSelectionCommand.None);
        }

        SKPoint point = ToAbsolute(location, scrollOffset);
        // The rectangle is built from origin to current point and is not normalized, so dragging
        // from origin (50,40) to (10,20) gives Left 50 and Right 10; GetSelectionArea standardizes
        // it later.
        SKRect rectangle = CreateRectangle(selection.OriginLocation, point);

        return (selection with { CurrentLocation = point, Rectangle = rectangle }, RectangularSelectionCommand.Update);
    }

    private static (RectangularSelection, RectangularSelectionCommand) Deactivate(RectangularSelection selection)
    {
        if (!selection.IsActive)
        {
            return (selection, RectangularSelectionCommand.None);
        }

        // The rectangle is kept when deactivating, so the final area reaches the caller together
        // with UpdateAndFinish.
        return (selection with { IsActive = false }, RectangularSelectionCommand.UpdateAndFinish);
    }

    private static SKPoint ToAbsolute(SKPoint location, ScrollOffset scrollOffset)
    {
        // Subtracts the offset: with Horizontal -30, view x 10 becomes 40. GetSelectionArea adds
        // the same offset back, so the two conversions undo each other.
        return location.OffsetBy(-scrollOffset.Horizontal, - scrollOffset.Vertical);
    }

    private static SKRect CreateRectangle(SKPoint from, SKPoint to)
    {
        return new SKRect(from.X, from.Y, to.X, to.Y);
    }

    public static SelectionData ToSelectionData(this RectangularSelection selection)
    {
        return new(selection.IsActive, selection.Rectangle);
    }
}
