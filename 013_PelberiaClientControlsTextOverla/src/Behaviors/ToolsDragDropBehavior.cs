/*
 * Lets TextOverlayMenuButton items in an ItemsControl be dragged and dropped. Each drag carries
 * the button's OverlayLibraryItemViewModel as a one-item selection. While dragging over, the
 * button under the pointer and the side the pointer is on form the DropData. _highlightedItem
 * links the show and hide feedback methods, so only one button shows a before or after marker at a
 * time.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.VisualTree;
using Pelberia.Client.Controls.Avalonia.DragDrop;
using Pelberia.Client.Controls.TextOverlay.Avalonia.Controls;
using Pelberia.Client.Controls.TextOverlay.ViewModels;
using Pelberia.Editor.Model;
using Pelberia.Editor.Model.Events;

namespace Pelberia.Client.Controls.TextOverlay.Avalonia.Behaviors;

public class ToolsDragDropBehavior : ItemsControlDragDropBehaviorBase<ItemsControl,
    ItemsSelectionData<OverlayLibraryItemViewModel>>
{
    /// <summary>
    /// This is the button currently marked, or null. It is reset to Inside when another button
    /// takes over or when feedback is hidden.
    /// </summary>
    private TextOverlayMenuButton _highlightedItem;

    protected override Control GetDragSource(PointerEventArgs e)
    {
        // Pressing on any element inside a menu button drags that button. Anywhere else, this
        // returns null.
        return (e.Source as Control)?.FindAncestorOfType<TextOverlayMenuButton>();
    }

    protected override ItemsSelectionData<OverlayLibraryItemViewModel> GetDragData(Control dragSource)
    {
        var selectionItem = dragSource.DataContext as OverlayLibraryItemViewModel;

        // If the DataContext is not an OverlayLibraryItemViewModel, the one-element array holds
        // null.
        return new ItemsSelectionData<OverlayLibraryItemViewModel>(new[] { selectionItem }, PanelDescriptor.None);
    }

    protected override DropData DragOver(DragEventArgs e)
    {
        var draggedData = GetDraggedData(e);
        if (draggedData == null)
        {
            e.DragEffects = DragDropEffects.None;
            return null;
        }

        // When the pointer is not over a menu button, the row is null. The position is then
        // Inside, no highlight changes, and the drop target is null.
        var targetListBoxRow =
            (e.Source as Visual)?.FindAncestorOfType<TextOverlayMenuButton>();
        var dropPosition = GetDropPositionFromPoint(e, targetListBoxRow);
        ShowDropPositionFeedbackPresenter<TextOverlayMenuButton>(targetListBoxRow, dropPosition);

        var newTargetItem = targetListBoxRow?.DataContext;

        var dropData = new DropData(dropPosition, false, newTargetItem);

        // A refused drop clears the highlight and marks the event handled before returning null.
        if (!CanDrop(e, dropData))
        {
            HideDropPositionFeedbackPresenter();
            e.Handled = true;
            return null;
        }

        e.DragEffects = DragDropEffects.Move;
        e.Handled = true;

        return dropData;
    }

    protected override void ShowDropPositionFeedbackPresenter<TChild>(Control row, DropPosition lastRowDropPosition)
    {
        if (row is TextOverlayMenuButton tabButton)
        {
            if (_highlightedItem != null)
            {
                // Inside serves as the unmarked state, so the old button loses its marker before
                // the new one gets one.
                DraggedOverElement.SetIsDraggedOverWithPosition(_highlightedItem, DropPosition.Inside);
            }

            _highlightedItem = tabButton;
            DraggedOverElement.SetIsDraggedOverWithPosition(tabButton, lastRowDropPosition);
        }
    }

    protected override void HideDropPositionFeedbackPresenter()
    {
        base.HideDropPositionFeedbackPresenter();

        if (_highlightedItem != null)
        {
            DraggedOverElement.SetIsDraggedOverWithPosition(_highlightedItem, DropPosition.Inside);
            _highlightedItem = null;
        }
    }

    protected override DropPosition GetDropPositionFromPoint(DragEventArgs args, Visual row)
    {
        if (row == null)
        {
            return DropPosition.Inside;
        }

        var currentPoint = args.GetPosition(row);
        // Only X is compared. For a button 120 wide, X of 60 or less gives Before, and 61 gives
        // After.
        var rowHitTestCenterX = row.Bounds.Width / 2;

        return currentPoint.X <= rowHitTestCenterX
            ? DropPosition.Before
            : DropPosition.After;
    }
}
