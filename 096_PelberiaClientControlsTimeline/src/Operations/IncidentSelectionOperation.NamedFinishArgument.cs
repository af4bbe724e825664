/*
 * Turns mouse events and scroll notifications into steps of one rectangular selection. Each input
 * goes through Process, which stores the pointer, reads the current scroll offset, asks the
 * processor for the next selection and a command, and keeps that selection. HandleCommand passes
 * the selection data to the drawn rectangle and to the selectables updater. On finish it also
 * stops autoscrolling, drops the scroll subscription and sets IsFinished, after which all input is
 * ignored.
 */
using System;
using SkiaSharp;
using Pelberia.Client.Controls.Operations;
using Pelberia.Client.Skia.Interfaces;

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
		// Reads the location Process just stored, so this call must come after it.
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
		if (IsFinished) return;

		LastMouseLocation = mouseLocation;
		// The offset is read before processing so the selection area matches the current scroll
		// position.
		ScrollOffset scrollOffset = _autoScroller.ScrollableContext.ToScrollOffset();

		(RectangularSelection selection, RectangularSelectionCommand command) = 
			RectangularSelectionProcessor.ProcessEvent(Selection, selectionEvent, mouseLocation, scrollOffset);

		Selection = selection;
		HandleCommand(command, RectangularSelectionProcessor.ToSelectionData(selection), scrollOffset);
	}

	private void HandleCommand(RectangularSelectionCommand command,
		SelectionData selectionData, ScrollOffset scrollOffset)
	{
		switch (command)
		{
			case RectangularSelectionCommand.Update:
				_rectangularSelection.Selection = selectionData;
				_selectablesUpdater.Update(selectionData.GetSelectionArea(scrollOffset), finishSelection: false);
				break;
			case RectangularSelectionCommand.UpdateAndFinish:
				_rectangularSelection.Selection = selectionData;
				_selectablesUpdater.Update(selectionData.GetSelectionArea(scrollOffset), finishSelection: true);
				_autoScroller.Finish();
				// Ends the scroll notifications, so OnContextScrolled can no longer re-enter
				// Process.
				_scrollChangesSubscription.Dispose();
				IsFinished = true;
				break;
			case RectangularSelectionCommand.None:
				break;
			default:
				throw new ArgumentOutOfRangeException();
		}
	}

	private void OnContextScrolled((double x, double y) scrollDelta)
	{
		// Scrolling moves content under a still pointer, so the last location is reprocessed
		// against the new offset; the delta itself is unused.
		Process(RectangularSelectionEvent.ContextScroll, LastMouseLocation);
	}
}
