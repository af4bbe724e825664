/*
 * Lets a folder tree drag one folder at a time. The pressed TreeViewItem, found from the press
 * source or its ancestors, becomes the drag source; a drag starts only if its FolderViewModel is
 * not being edited and allows dragging, and the drag data wraps only that folder.
 */
using System.Collections.Generic;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.VisualTree;
using Pelberia.Client.Controls.Avalonia.DragDrop;
using Pelberia.Editor.Model.Events;
using Pelberia.Editor.ViewModel.DragDrop;
using Pelberia.Editor.ViewModel.Panels.Folders;

namespace Pelberia.Editor.View.Behaviors;

public class FolderDragDropBehavior : TreeViewDragDropBehavior<FolderViewModel>
{
    private TreeViewItem? _pressedItem;

    protected override bool AllowDropOutsideItem => false;

    protected override void OnMouseLeftButtonDown(object? sender, global::Avalonia.Input.PointerPressedEventArgs e)
    {
        // Replaced on every press, with null outside any TreeViewItem, which then makes
        // CanInitiateDrag false.
        _pressedItem = e.Source is Visual visual ? visual.FindAncestorOfType<TreeViewItem>(true) : null;
        base.OnMouseLeftButtonDown(sender, e);
    }

    protected override Control? GetDragSource(PointerEventArgs e)
    {
        return _pressedItem;
    }

    protected override bool CanInitiateDrag(InitiateDragData initiateDragData)
    {
        return (_pressedItem?.DataContext as FolderViewModel) is { IsEditing: false, CanDrag: true };
    }

    protected override ItemsSelectionData<FolderViewModel>? GetDragData(Control? dragSource)
    {
        if ((dragSource?.DataContext as FolderViewModel) is not { } folder)
        {
            return null;
        }

        return Target.GetDragData(new FoldersListDragData(new List<FolderViewModel> { folder }));
    }
}
