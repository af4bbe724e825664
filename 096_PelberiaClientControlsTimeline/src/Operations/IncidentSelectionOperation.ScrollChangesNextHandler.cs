/*
 * Drives a rectangular selection of timeline items from mouse events and from scroll changes of
 * the scrollable context. Each event goes through Process, which passes the current selection and
 * scroll offset to RectangularSelectionProcessor and acts on the command it returns. Once a
 * finishing command arrives, IsFinished turns all later events into no-ops.
 */
using SkiaSharp;
using Pelberia.Client.Controls.Operations;
using Pelberia.Client.Skia.Interfaces;
using Pelberia.Client.Skia.Operations;
using System;

namespace Pelberia.Client.Controls.Timeline.Operations;

internal partial class IncidentSelectionOperation : IOperation
{
	public bool SupportsRightClick => false;

	/// <summary>
	/// Null-conditional calls let disposal run even if a field was never assigned.
	/// </summary>
	public void Dispose()
	{
		_autoScroller?.Dispose();
		_scrollChangesSubscription?.Dispose();
		_selectablesUpdater?.Dispose();
	}

	public void MouseMove(MouseEventData eventData)
	{
		Process(RectangularSelectionEvent.MouseMove, eventData.Location);

		// This runs after Process, so the auto-scroller aims at the location Process just
		// recorded.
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
		// After UpdateAndFinish, every further mouse or scroll event stops here.
		if (IsFinished)
			return;

		LastMouseLocation = mouseLocation;

		var scrollOffset = _autoScroller.ScrollableContext.ToScrollOffset();

		var (selection, command) = RectangularSelectionProcessor.ProcessEvent(Selection, selectionEvent, mouseLocation, scrollOffset);
		Selection = selection;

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
				_selectablesUpdater.Update(selectionData.GetSelectionArea(scrollOffset), true);
				_autoScroller.Finish();
				// Ending the scroll notifications stops ContextScrollChanges_Next from re-running
				// Process once the selection is finished.
				_scrollChangesSubscription.Dispose();
				IsFinished = true;
				break;
			case RectangularSelectionCommand.None:
				break;
			default:
				throw new ArgumentOutOfRangeException();
		}
	}

	private void ContextScrollChanges_Next((double OffsetX, double OffsetY) _)
	{
		// The last pointer position is replayed so the selection follows content that scrolls
		// beneath a pointer that has not moved.
		Process(RectangularSelectionEvent.ContextScroll, LastMouseLocation);
	}
}
