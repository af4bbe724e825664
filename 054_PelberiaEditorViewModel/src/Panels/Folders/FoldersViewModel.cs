/*
 * Lets the user rearrange the folder tree by dragging folders within it. CanAcceptDrop checks a
 * drop, and AcceptDrop passes each dragged folder to the folder service to change its parent or
 * its place among siblings. The tree itself is rebuilt by the base class from the service's cache.
 */
using Pelberia.Client.Controls.Avalonia.DragDrop;
using Pelberia.Editor.Model;
using Pelberia.Editor.Model.Events;
using Pelberia.Editor.ViewModel.Abstract;
using Pelberia.Editor.ViewModel.DragDrop;
using DragData = Pelberia.Client.Controls.Avalonia.DragDrop.DragData;

namespace Pelberia.Editor.ViewModel.Panels.Folders;

/// <summary>
/// A folder tree the user arranges: a folder dropped inside another moves under it, one dropped
/// before or after a folder takes its place among that folder's siblings.
/// </summary>
public class FoldersViewModel : ReadOnlyFoldersViewModel, IDragDropTarget<ItemsSelectionData<FolderViewModel>>
{
    private readonly IFolderService _folderService;

    public FoldersViewModel(string description, IFolderService folderService,
        FolderViewModelFactory folderViewModelFactory, IEnumerable<ContextMenuItemViewModel> contextMenuItemViewModels)
        : base(description, folderService, folderViewModelFactory, contextMenuItemViewModels)
    {
        _folderService = folderService;
    }

    public ItemsSelectionData<FolderViewModel> GetDragData(DragData? data = null)
    {
        // Only folder list data holding at least one folder becomes drag data; anything else gives
        // null.
        return data is FoldersListDragData { Folders.Length: > 0 } folders
            ? new ItemsSelectionData<FolderViewModel>(folders.Folders, PanelDescriptor.None)
            : null!;
    }

    public bool CanInitiateDragging(InitiateDraggingData data) => true;

    public bool CanAcceptDrop(ItemsSelectionData<FolderViewModel> draggedData, DropData? dropData = null)
    {
        // Rejects null or empty dragged data, a null drop, a target that is not a folder, and the
        // search folder.
        if (draggedData?.IsEmpty is not false || dropData?.DraggedOverItem is not FolderViewModel target || target.IsSearch)
        {
            return false;
        }

        // Before and after place the folder among model folders only.
        if (dropData.DropPosition != DropPosition.Inside && !target.Model.CanDelete)
        {
            return false;
        }

        // IsSameOrBelow walks up from the target, so a folder cannot land on itself or anywhere in
        // its own subtree, which would make it its own ancestor; before and after drops are
        // checked the same way.
        return draggedData.Items.All(folder => folder.CanDrag && !IsSameOrBelow(target, folder));
    }

    public async Task AcceptDrop(DropData dropData, ItemsSelectionData<FolderViewModel> draggedItems)
    {
        // Checks again because a drop may arrive without a prior check; after this the cast of the
        // target cannot fail.
        if (!CanAcceptDrop(draggedItems, dropData))
        {
            return;
        }

        var target = (FolderViewModel)dropData.DraggedOverItem!;
        // Folders move one at a time, each awaited before the next, in selection order.
        foreach (var folder in draggedItems.Items)
        {
            switch (dropData.DropPosition)
            {
                case DropPosition.Inside:
                    await _folderService.ChangeParent(folder.Id, target.Id);
                    // Expands the target and every folder above it so the moved folder is visible.
                    ExpandFolder(target.Id);
                    break;
                case DropPosition.Before:
                    await _folderService.Reorder(folder.Id, target.Id, true);
                    break;
                case DropPosition.After:
                    await _folderService.Reorder(folder.Id, target.Id, false);
                    break;
            }
        }
    }

    private static bool IsSameOrBelow(FolderViewModel folder, FolderViewModel ancestor)
    {
        // Follows Parent until a folder has none; true once it meets the ancestor by reference.
        for (var current = folder; current is not null; current = current.Parent.HasValue ? current.Parent.Value : null)
        {
            if (ReferenceEquals(current, ancestor))
            {
                return true;
            }
        }

        return false;
    }
}
