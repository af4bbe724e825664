/*
 * Tests the timeline's rectangle selection, how its rows report incident selection changes, and
 * its scrolling. Each ProcessEvent call returns the next selection state together with a command,
 * and the test passes that state through a mouse down, a move and an up. SelectablesUpdater then
 * sets each incident's selection from the resulting area. The row tests attach their handler only
 * after the incident list has changed, so they count only the selection changes the row still
 * forwards.
 */
using Pelberia.Client.Controls.Operations;
using Pelberia.Client.Controls.Timeline;
using Pelberia.Client.Controls.Timeline.Operations;
using Pelberia.Client.Skia.Interfaces;
using SkiaSharp;

namespace Pelberia.Tests.Controls;

// The timeline selects incidents by dragging a rectangle over them, while the content may scroll.
public class TimelineIncidentSelectionTests
{
    /// <summary>
    /// Test incident that counts as selected when the area overlaps its bounds, so it does not have
    /// to lie wholly inside the area.
    /// </summary>
    private sealed class Incident(SKRect bounds) : IGraphicallySelectable
    {
        public bool IsSelected { get; private set; }
        public void SetSelection(bool isSelected) => IsSelected = isSelected;
        public bool IsSelectedByArea(SKRect selectionArea) => selectionArea.IntersectsWith(bounds);
    }

    [Fact]
    public void DragSelectsTheIncidentsUnderTheRectangleAndMouseUpFinishes()
    {
        // The same offset is passed to every event and to GetSelectionArea below.
        var scroll = new ScrollOffset(-10, -5);
        // The starting state has an empty rectangle and empty points. Each ProcessEvent call below
        // returns the state that replaces it.
        var selection = new RectangularSelection(false, SKRect.Empty, SKPoint.Empty, SKPoint.Empty);

        (selection, var down) = selection.ProcessEvent(RectangularSelectionEvent.MouseDown, new SKPoint(40, 20), scroll);
        (selection, var move) = selection.ProcessEvent(RectangularSelectionEvent.MouseMove, new SKPoint(10, 60), scroll);
        (selection, var up) = selection.ProcessEvent(RectangularSelectionEvent.MouseUp, new SKPoint(10, 60), scroll);

        // Only mouse up returns UpdateAndFinish. Mouse down and mouse move both ask for an update
        // alone.
        Assert.Equal(RectangularSelectionCommand.Update, down);
        Assert.Equal(RectangularSelectionCommand.Update, move);
        Assert.Equal(RectangularSelectionCommand.UpdateAndFinish, up);

        // Dragged up-left and back into view space: the area is (10,20)-(40,60) whatever the scroll.
        var area = selection.ToSelectionData().GetSelectionArea(scroll);
        Assert.Equal(new SKRect(10, 20, 40, 60), area);

        // inside overlaps the area (10,20)-(40,60). outside starts at x 50, to the right of it,
        // and is selected beforehand so the test can see the update clear it.
        var inside = new Incident(new SKRect(15, 30, 25, 40));
        var outside = new Incident(new SKRect(50, 30, 60, 40));
        outside.SetSelection(true);
        using var updater = new SelectablesUpdater(new List<IGraphicallySelectable> { inside, outside });
        // On this final update, outside loses the selection it had before, and it is not kept.
        updater.Update(area, isFinalUpdate: true);

        Assert.True(inside.IsSelected);
        Assert.False(outside.IsSelected);
    }

    [Fact]
    public void AnIncidentTakenOffItsRowNoLongerReportsItsSelectionToTheRow()
    {
        var row = new RowViewModel();
        row.SetupSelectionChangedNotification(new ImmediateSchedulers());
        var incident = new IncidentViewModel();
        row.Incidents.Add(incident);
        row.Incidents.Remove(incident);
        var changes = 0;
        // The handler is attached after the remove, so it counts only selections made from this
        // point on.
        row.SelectionChanged += (_, _) => changes++;

        incident.IsSelected = true;

        Assert.Equal(0, changes);
    }

    [Fact]
    public void AnIncidentPutInPlaceOfAnotherReportsItsSelectionToTheRow()
    {
        var row = new RowViewModel();
        row.SetupSelectionChangedNotification(new ImmediateSchedulers());
        var replaced = new IncidentViewModel();
        var replacement = new IncidentViewModel();
        row.Incidents.Add(replaced);

        // Index assignment replaces the item in place. The row has to stop listening to replaced
        // and start listening to replacement.
        row.Incidents[0] = replacement;
        var changes = 0;
        row.SelectionChanged += (_, _) => changes++;
        replacement.IsSelected = true;
        replaced.IsSelected = true;

        Assert.Same(replacement, row.Incidents[0]);
        // The single change comes from replacement. Selecting replaced afterwards is no longer
        // reported.
        Assert.Equal(1, changes);
    }

    [Fact]
    public void SkipForwardOnATimelineWithNoIncidentsDoesNothing()
    {
        var timeline = new TimelineViewModel(new ImmediateSchedulers());

        // With no incidents there is nothing to skip to, so the horizontal offset stays at 0.
        timeline.SkipForward();

        Assert.Equal(0, timeline.Scroll.HorizontalOffset);
    }

    [Fact]
    public void ScrollingBothWaysInOneCallReportsBothAmounts()
    {
        var timeline = new TimelineViewModel(new ImmediateSchedulers());
        ScrollEventArgs? scrolled = null;
        timeline.Scroll.Scrolled += a => scrolled = a;

        // scrolled keeps only the last event, so both amounts have to arrive together in it,
        // reported as 30 and 20 for offsets of -30 and -20.
        timeline.Scroll.ScrollTo(-30, -20);

        Assert.Equal((30d, 20d), (scrolled?.HorizontalOffset, scrolled?.VerticalOffset));
    }
}
