/*
 * Treats every drop on the tree as a drop into the item under the pointer, with no drops outside
 * items. Feedback is only a dragged-over flag that moves from the previously highlighted
 * TreeViewItem to the new one; this override never shows the base position marker, and hiding
 * clears the flag.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Input;
using Pelberia.Client.Controls.Avalonia.DragDrop;
using Pelberia.Editor.Model.Events;
using Pelberia.Editor.ViewModel.DragDrop;
using DropPosition = Pelberia.Client.Controls.Avalonia.DragDrop.DropPosition;

namespace Pelberia.Editor.View.Behaviors;

public class EditsFolderDropBehavior<TItem> : TreeViewDragDropBehavior<TItem> where TItem : class
{
    private TreeViewItem? _highlightedItem;

    protected override bool AllowDropOutsideItem => false;

    protected override DropPosition GetDropPositionFromPoint(DragEventArgs args, Visual? row)
    {
            return DropPosition.Inside;
    }

    protected override void ShowDropPositionFeedbackPresenter<TChild>(Control row, DropPosition lastRowDropPosition)
    {
        if (row is TreeViewItem item)
        {
            if (_highlightedItem is not null)
            {
                DraggedOverElement.SetIsDraggedOverRow(_highlightedItem, false);
            }
            // Rows that are not TreeViewItems leave the current highlight as it is.
            _highlightedItem = item;
            DraggedOverElement.SetIsDraggedOverRow(item, true);
        }
    }

    protected override void HideDropPositionFeedbackPresenter()
    {
        base.HideDropPositionFeedbackPresenter();
        if (_highlightedItem is not null)
        {
            DraggedOverElement.SetIsDraggedOverRow(_highlightedItem, false);
            _highlightedItem = null;

        }
    }
}
