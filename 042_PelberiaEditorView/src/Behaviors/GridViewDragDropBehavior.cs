/*
 * Drag-and-drop behavior for a GridView that starts drags from data grid rows and works out where
 * dragged items would land. A press reaches the base drag logic only when it is outside a focused
 * edit cell. GetDragData turns the selected rows, or the pressed row, into indices in ItemsSource
 * and lets Target build the payload. During DragOver the drop target is the row under the pointer,
 * a group header, or the last visible row when the pointer is over empty space. Feedback is then
 * shown, and CanDrop plus the preferred action kind set the drag effect.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime;
using Avalonia;
using Avalonia.Collections;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.VisualTree;
using Pelberia.Client.Controls.Avalonia.DragDrop;
using Pelberia.Editor.Model.Events;
using Pelberia.Editor.ViewModel.DragDrop;
using Pelberia.Themes.Avalonia.Controls;
using DropData = Pelberia.Client.Controls.Avalonia.DragDrop.DropData;
using DropPosition = Pelberia.Client.Controls.Avalonia.DragDrop.DropPosition;

namespace Pelberia.Editor.View.Behaviors
{
    public class GridViewDragDropBehavior<TItem> : ItemsControlDragDropBehavior<GridView, TItem>
    {
        protected override void OnMouseLeftButtonDown(object sender, PointerPressedEventArgs e)
        {
            if (!(e.Source is Visual source))
            {
                return;
            }

            //if the click is occuring in an edit mode cell, it's not a drag event
            var dataGridCell = source.FindAncestorOfType<DataGridCell>();
            // A cell with ':focus-within' in its classes is treated as being edited, so the press
            // is left to the editor and no drag starts.
            if (dataGridCell != null && dataGridCell.Classes.Contains(":focus-within"))
            {
                return;
            }

            base.OnMouseLeftButtonDown(sender, e);
        }

        protected override Control? GetDragSource(PointerEventArgs e)
        {
            if (e.Source is Visual source)
            {
                return source.FindAncestorOfType<DataGridRow>();
            }
            return null;
        }

        protected override ItemsSelectionData<TItem> GetDragData(Control dragSource)
        {
            // Indices come from ItemsSource rather than from the visible order, so a grid whose
            // source is not an IList cannot start a drag.
            var items = (AssociatedObject.ItemsSource as IList) ?? throw new InvalidCastException("AssociatedObject.ItemsSource is not IList.");

            // A non-empty selection wins over the pressed row, so every selected item is dragged
            // even when the press was on an unselected row.
            if (AssociatedObject.SelectedItems.Count > 0)
            {
                var selectedIndices = new List<int>();

                foreach (var item in AssociatedObject.SelectedItems)
                {
                    selectedIndices.Add(items.IndexOf(item));
                }

                // Sorting makes the payload follow list order, not click order: selecting rows 5
                // then 2 yields [2, 5]. A selected item that is not in the list contributes -1.
                var data = new ItemsListDragData(selectedIndices.OrderBy(x => x));
                return Target.GetDragData(data);
            }

            if (dragSource is not DataGridRow row) throw new Exception("Cannot determine item(s) to drag.");

            // The row's data item is looked up in the items list; when it is not found the
            // index is -1.
            var index = items.IndexOf(row.DataContext);
            return Target.GetDragData(new ItemsListDragData(new[] { index }));
        }

        protected override DropData? DragOver(DragEventArgs e)
        {
            var itemsSelectionData = GetDraggedData(e);
            if(itemsSelectionData is null)
            {
                e.DragEffects = DragDropEffects.None;
                return null;
            }

            Control? draggedOverControl = (e.Source as Visual)?.FindAncestorOfType<DataGridRow>();

            var currentDropPosition = GetDropPositionFromPoint(e, draggedOverControl);

            // The hook runs before the group-header and empty-space fallbacks, so it only ever
            // sees a row or null.
            CoerceDropPosition(draggedOverControl, itemsSelectionData, ref currentDropPosition);

            object? draggedOverItem = null;
            if (draggedOverControl == null)
            {
                var draggedOverGroupHeader = (e.Source as Visual)?.FindAncestorOfType<DataGridRowGroupHeader>();
                if (draggedOverGroupHeader != null)
                {
                    // The hook picks the item and may rewrite the position. With the default null
                    // result the header is ignored.
                    draggedOverItem = ExtractGroupData(draggedOverGroupHeader, ref currentDropPosition);
                    if (draggedOverItem != null) {
                        draggedOverControl = draggedOverGroupHeader;
                    }
                }
                
                if (draggedOverControl == null)
                {
                    var header = AssociatedObject.FindDescendantOfType<DataGridColumnHeadersPresenter>()!;
                    // With no row under the pointer and the pointer below the column headers, the
                    // pointer is over empty space beneath the rows, so the drop aims after the
                    // bottom-most visible row. With no realized row the control stays null.
                    if (e.GetPosition(header).Y > header.Bounds.Height && AssociatedObject.ItemsSource.Any())
                    {
                        draggedOverControl = AssociatedObject.FindDescendantOfType<DataGridRowsPresenter>()!
                            .GetVisualChildren()
                            .OfType<DataGridRow>()
                            .Where(r => r.IsVisible)
                            .OrderBy(r => r.Bounds.Bottom)
                            .LastOrDefault();
                        currentDropPosition = DropPosition.After;
                    }
                }
            }
            
            ShowDropPositionFeedbackPresenter<DataGridRowsPresenter>(draggedOverControl, currentDropPosition);

            // A group item returned by the hook takes precedence over the control's DataContext.
            draggedOverItem ??= draggedOverControl?.DataContext;
            var dropData = new DropData(currentDropPosition, false, draggedOverItem);

            if (!CanDrop(e, dropData))
            {
                HideDropPositionFeedbackPresenter();
                e.Handled = true;
                return null;
            }

            switch (dropData.PreferredDragDropActionKind)
            {
                case DragDropActionKind.Move:
                    e.DragEffects = DragDropEffects.Move;
                    break;

                case DragDropActionKind.Copy:
                    // For Copy, Link is shown only while hovering one of the dragged items itself;
                    // otherwise DragEffects keeps the value it already has.
                    if (draggedOverItem != null && itemsSelectionData.Items.Any(item => item.Equals(draggedOverItem)))
                    {
                        e.DragEffects = DragDropEffects.Link;
                    }
                    break;
            }

            e.Handled = true;

            return dropData;
        }

        /// <summary>
        /// Hook to adjust the position from the row under the pointer. It does nothing by default.
        /// </summary>
        protected virtual void CoerceDropPosition(Control? draggedOverControl, ItemsSelectionData<TItem> draggedItems, ref DropPosition currentDropPosition){}

        /// <summary>
        /// Hook mapping a group header to a drop item. Null, the default, means headers are not
        /// drop targets.
        /// </summary>
        protected virtual object? ExtractGroupData(DataGridRowGroupHeader draggedOverGroupHeader, ref DropPosition currentDropPosition){
            return null;
        }
    }
}
