/*
 * Adds three-way drop positions and in-row highlighting to the folder tree's drag and drop. Drops
 * into a folder highlight that TreeViewItem instead of the base position marker, while drops
 * before or after use the base marker. The highlighted item is kept in a field so the next show or
 * the final hide can clear it.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Input;
using Pelberia.Client.Controls.Avalonia.DragDrop;
using Pelberia.Editor.Model.Events;
using Pelberia.Editor.ViewModel.DragDrop;
using Pelberia.Editor.ViewModel.Panels.Folders;
using DropPosition = Pelberia.Client.Controls.Avalonia.DragDrop.DropPosition;

namespace Pelberia.Editor.View.Behaviors;

public class EditsFolderDragDropBehavior : FolderDragDropBehavior
{
    private TreeViewItem? _highlightedItem;

    protected override DropPosition GetDropPositionFromPoint(DragEventArgs args, Visual? row)
    {
        if (row != null)
        {
            TreeViewItem? item = GetTreeViewItem(row);
            Point point = args.GetPosition(row);
            // Example with a 40 px row: Y up to 10 is Before, Y above 30 is After unless the item
            // is expanded, and everything else, including Y 35 on an expanded item, is Inside.
            if (point.Y <= row.Bounds.Height * 0.25)
            {
                return DropPosition.Before;
            }
            if (item?.IsExpanded != true && point.Y > row.Bounds.Height * 0.75)
            {
                return DropPosition.After;
            }

            return DropPosition.Inside;
        }

        return DropPosition.Inside;
    }

    /// <summary>
    /// Clears the flag but keeps the field; HideDropPositionFeedbackPresenter nulls it.
    /// </summary>
    private void RemoveHighlight()
    {
        if (_highlightedItem is not null)
        {
            DraggedOverElement.SetIsDraggedOverRow(_highlightedItem, false);
        }
    }

    protected override void ShowDropPositionFeedbackPresenter<TChild>(Control row, DropPosition lastRowDropPosition)
    {
        if (row is TreeViewItem item && lastRowDropPosition == DropPosition.Inside)
        {
            base.HideDropPositionFeedbackPresenter();
            RemoveHighlight();
            _highlightedItem = item;
            DraggedOverElement.SetIsDraggedOverRow(row, true);
        }
        else
        {
            RemoveHighlight();
            base.ShowDropPositionFeedbackPresenter<TChild>(row, lastRowDropPosition);
        }
    }

    protected override void HideDropPositionFeedbackPresenter()
    {
        base.HideDropPositionFeedbackPresenter();
        if (_highlightedItem is not null)
        {
            RemoveHighlight();
            DraggedOverElement.SetIsDraggedOverRow(_highlightedItem, false);
            _highlightedItem = null;
        }
    }
}
