/*
 * Tree view drag and drop that works out where a drop lands. DragOver finds the TreeViewItem under
 * the pointer. When the pointer is outside every item in a non-empty tree, it picks the item whose
 * vertical center is nearest and derives Before, After or Inside from the pointer's offset. It
 * then shows feedback, asks CanDrop, and refuses drops onto one of the dragged items. Left presses
 * on scrollbars or on the scroll viewer itself never reach the base.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq;

using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.VisualTree;

using Pelberia.Client.Controls.Avalonia.DragDrop;
using Pelberia.Editor.Model.Events;

namespace Pelberia.Editor.View.Behaviors;

/// <summary>
/// 	Fix for the <see cref="TreeView"/> last control not having enough space for drop target
/// 	<see href="https://github.com/AvaloniaUI/Avalonia/issues/11918"/>
/// </summary>
[SuppressMessage("ReSharper", "AnnotateCanBeNullReturnType")]
public class TreeViewDragDropBehavior<TItem> : ItemsControlDragDropBehavior<TreeView, TItem>
{
	/// <summary>
	/// Subclasses return false to refuse drops on empty space instead of snapping to the nearest
	/// item.
	/// </summary>
	protected virtual bool AllowDropOutsideItem => true;

	protected override void OnAttached()
	{
		base.OnAttached();

		// This is the fix
		AssociatedObject.IsHitTestVisible = true;
	}

	protected TreeViewItem? GetTreeViewItem(Visual? originalSource)
	{
		if (originalSource is null)
			return null;

		var treeViewItem = originalSource.FindAncestorOfType<TreeViewItem>();
		return treeViewItem;
	}

	protected override DropData? DragOver(DragEventArgs e)
	{
		var itemsData = GetDraggedData(e);
		if (itemsData is null)
		{
			e.DragEffects = DragDropEffects.None;
			return null;
		}

		var overItem = e.Source as Visual;
		var draggedOverControl = GetTreeViewItem(overItem);
		var position = GetDropPositionFromPoint(e, overItem);

		// In an empty tree nothing is snapped, so draggedOverControl stays null and the position
		// computed from the point is kept.
		if (draggedOverControl is null && AssociatedObject!.Items.Any())
		{
			if (!AllowDropOutsideItem)
			{
				e.DragEffects = DragDropEffects.None;
				e.Handled = true;
				return null;
			}

			// Use closest item if drop outside item so TreeView edit folder can be dropped in folder path too
			var closest = AssociatedObject.EnumerateChildren<TreeViewItem>()
				.Select(item => (Item: item, Position: e.GetPosition(item)))
				.OrderBy(x => Math.Abs(x.Item.Height / 2 - x.Position.Y))
				.First();

			draggedOverControl = closest.Item;
			// Example: with an item 20 high, pointer Y 25 relative to it gives After, Y -3 gives
			// Before, and Y 0 to 20 gives Inside; nearness is measured from Y 10, the center.
			position =
				closest.Position.Y > closest.Item.Height ? DropPosition.After
				: closest.Position.Y < 0 ? DropPosition.Before
				: DropPosition.Inside;
		}

		ShowDropPositionFeedbackPresenter<TreeViewItem>(draggedOverControl, position);

		var draggedOverItem = draggedOverControl?.DataContext;

		var dropData = new DropData(position, false, draggedOverItem);
		if (!CanDrop(e, dropData))
		{
			HideDropPositionFeedbackPresenter();

			e.DragEffects = DragDropEffects.None;
			e.Handled = true;

			return null;
		}

		// Dropping onto an item that is itself being dragged is refused, even though CanDrop has
		// already agreed.
		if (draggedOverItem is not null && itemsData.Items.Any(item => item.Equals(draggedOverItem)))
		{
			HideDropPositionFeedbackPresenter();

			e.DragEffects = DragDropEffects.None;
			e.Handled = true;

			return null;
		}

		e.Handled = true;
		return dropData;
	}

	protected override void OnMouseLeftButtonDown(object? sender, PointerPressedEventArgs e)
	{
		var position = e.GetPosition(AssociatedObject);

		var originalSources = AssociatedObject!.InputHitTest(position);

		// A press on any part of a scrollbar, or on the scroll viewer itself, is kept from the
		// base handler and left to scrolling.
		var clickedOnScrollbarOrScrollViewer =
			(originalSources as Visual)?.FindAncestorOfType<ScrollBar>() != null
			|| originalSources is ScrollViewer;

		if (!clickedOnScrollbarOrScrollViewer)
			base.OnMouseLeftButtonDown(sender, e);
	}
}
