/*
 * Turns a left-button press followed by a pointer move of at least four units on either axis into
 * an Avalonia drag-and-drop operation whose payload comes from the control's DataContext. A press
 * records the start point and a release clears it. Each move runs ShouldStartDragging, which asks
 * the data-context target and then CanInitiateDrag. When drag data is returned, the start point is
 * cleared, so one press starts at most one drag. Subclasses can override the source control, the
 * drag data and the final gate.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Xaml.Interactivity;
using Serilog;
using Pelberia.Client.Skia.Services;

namespace Pelberia.Client.Controls.Avalonia.DragDrop;

public abstract class DragBehaviorBase<TContainer, TDragData> : Behavior<TContainer>
	where TContainer : Control
	where TDragData : DragData
{
	private const int MinDragDistance = 4;
	private Point? _dragInitPoint;

	protected override void OnAttached()
	{
		base.OnAttached();
		// Press and release are registered with handledEventsToo set to true, so the start point
		// is recorded and cleared even when a child control has already handled the event.
		AssociatedObject!.AddHandler(
			InputElement.PointerPressedEvent,
			OnMouseLeftButtonDown,
			RoutingStrategies.Bubble,
			true);
		AssociatedObject!.AddHandler(
			InputElement.PointerReleasedEvent,
			OnMouseLeftButtonUp,
			RoutingStrategies.Bubble,
			true);
		// Moves are tunnelled, so this behavior sees them before child controls and can mark the
		// event handled once a drag starts.
		AssociatedObject!.AddHandler(
			InputElement.PointerMovedEvent,
			OnMouseMove,
			RoutingStrategies.Tunnel);
	}

	/// <summary>
	/// Null when the DataContext does not implement IDragDropTarget, and then ShouldStartDragging
	/// never returns true.
	/// </summary>
	public virtual IDragDropTarget<TDragData>? Target => AssociatedObject?.DataContext as IDragDropTarget<TDragData>;

	protected override void OnDetaching()
	{
		base.OnDetaching();
		AssociatedObject!.RemoveHandler(InputElement.PointerPressedEvent, OnMouseLeftButtonDown);
		AssociatedObject!.RemoveHandler(InputElement.PointerReleasedEvent, OnMouseLeftButtonUp);
		AssociatedObject!.RemoveHandler(InputElement.PointerMovedEvent, OnMouseMove);
	}

	protected virtual void OnMouseLeftButtonDown(object? sender, PointerPressedEventArgs e)
	{
		_dragInitPoint = e.GetPosition(AssociatedObject);
	}

	private void OnMouseLeftButtonUp(object? sender, PointerReleasedEventArgs e)
	{
		_dragInitPoint = null;
	}

	protected virtual Control GetDragSource(PointerEventArgs e)
	{
		return AssociatedObject!;
	}

	protected virtual void OnMouseMove(object? sender, PointerEventArgs e)
	{
		try
		{
			if (ShouldStartDragging(e))
			{
				Control dragSource = GetDragSource(e);
				TDragData? data = GetDragData(dragSource);
				if (data is not null)
				{
					// Cleared before the drag begins so later moves in the same press cannot start
					// a second drag.
					_dragInitPoint = null;
					StartDragging(e, data);
					e.Handled = true;
				}
			}
		}
		catch (Exception ex)
		{
			Log.Warning(ex, "OnMouseMove not handled properly. Target of type {Type}", Target!.GetType());
		}
	}

	protected virtual bool ShouldStartDragging(PointerEventArgs mouse)
	{
		if (!mouse.Properties.IsLeftButtonPressed || !_dragInitPoint.HasValue) { return false; }
		ModifierKeys modifiers = mouse.KeyModifiers.ToModifiers();

		Point dragPt = mouse.GetPosition(AssociatedObject);

		// Example: a press at (10,10) and a move to (13,14) give an X distance of 3 and a Y
		// distance of 4, and 4 meets the threshold.
		if (Math.Abs(dragPt.X - _dragInitPoint.Value.X) >= MinDragDistance
			|| Math.Abs(dragPt.Y - _dragInitPoint.Value.Y) >= MinDragDistance)
		{
			if (Target is not null)
			{
				if (Target.CanInitiateDragging(new InitiateDraggingData(modifiers)))
				{
					InitiateDragData initiateDragData = new InitiateDragData(modifiers, _dragInitPoint.Value);
					return CanInitiateDrag(initiateDragData);
				}
			}
		}

		return false;
	}

	protected virtual bool CanInitiateDrag(InitiateDragData initiateDragData)
	{
		return true;
	}

	protected virtual void StartDragging(PointerEventArgs e, TDragData data)
	{
		try
		{
			DragDropPayload<TDragData> payload = new DragDropPayload<TDragData>
			{
				DragSource = Target!,
				DraggedData = data,
			};
			DragDropPayloadWrapper<TDragData> dataWrapper = new DragDropPayloadWrapper<TDragData>(payload);
			// Both Move and Copy are offered, and the drop target chooses the effect.
			global::Avalonia.Input.DragDrop.DoDragDrop(e, dataWrapper, DragDropEffects.Move | DragDropEffects.Copy);
		}
		catch (Exception ex)
		{
			Log.Warning(ex, "StartDragging not handled properly with DraggedData of type {Type}", data.GetType());
		}
	}

	protected virtual TDragData? GetDragData(Control? dragSource)
	{
		try
		{
			return Target!.GetDragData(null);
		}
		catch (Exception ex)
		{
			Log.Warning(ex, "GetDragData not handled properly by Target of type {Type}", Target!.GetType());
		}

		return null;
	}
}
