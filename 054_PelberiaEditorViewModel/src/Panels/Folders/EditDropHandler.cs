/*
 * Lets selected edit rows be dropped onto folder rows: the handler never starts a drag and
 * supplies no drag data of its own. It accepts only when the hovered item is a folder that allows
 * edits, and it marks the action as a copy. On drop it hands the rows' models and the folder id to
 * MoveEditsToFolderFunc, which must be set beforehand.
 */
using Pelberia.Client.Controls.Avalonia.DragDrop;
using Pelberia.Editor.Model.Events;
using DragData = Pelberia.Client.Controls.Avalonia.DragDrop.DragData;

namespace Pelberia.Editor.ViewModel.Panels.Folders;

public class EditDropHandler<TItem> : IDropTargetHandlerForEdits, IDragDropTarget<ItemsSelectionData<TItem>> where TItem : EditRowBaseViewModel
{
    ItemsSelectionData<TItem> IDragDropTarget<ItemsSelectionData<TItem>>.GetDragData(DragData data)
    {
        return null;
    }

    public bool CanInitiateDragging(InitiateDraggingData data)
    {
        return false;
    }

    public virtual bool CanAcceptDrop(ItemsSelectionData<TItem> draggedData, DropData? dropData = null)
    {
        var draggedToItem = dropData?.DraggedOverItem as FolderViewModel;
        if (draggedToItem?.CanDropEditInto == true)
        {
            dropData!.PreferredDragDropActionKind = DragDropActionKind.Copy;
            return true;
        }
        return false;
    }

    public async Task AcceptDrop(DropData dropData, ItemsSelectionData<TItem> draggedItems)
    {
        // The folder checks are repeated here because this call gets its own dropData. A null or
        // empty selection does nothing.
        if (draggedItems?.IsEmpty == false &&
            dropData?.DraggedOverItem is FolderViewModel draggedToItem &&
            draggedToItem.CanDropEditInto)
        {
            // Select is deferred, so GetModel runs only when the delegate enumerates the sequence.
            var draggedEdits = draggedItems.Items.Select(x => x.GetModel());
            await MoveEditsToFolderFunc(draggedEdits, draggedToItem.Id);
        }
    }

    public Func<IEnumerable<Pelberia.Data.CustomerEditState>, string, Task<bool>> MoveEditsToFolderFunc { get; set; }
}
