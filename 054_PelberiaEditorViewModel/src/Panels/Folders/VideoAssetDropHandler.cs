/*
 * Moves selected video assets onto folders. It never starts a drag and only accepts folder view
 * models that allow drop edits, marking the drop as a move. On drop it collects the assets' ids
 * and passes them to MoveVideoAssetsToFolderFunc, which the video assets folders view model
 * assigns.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Pelberia.Client.Controls.Avalonia.DragDrop;
using Pelberia.Editor.Model.Events;
using DragData = Pelberia.Client.Controls.Avalonia.DragDrop.DragData;

namespace Pelberia.Editor.ViewModel.Panels.Folders;

public class VideoAssetDropHandler : IDropTargetHandlerForVideoAssets, IDragDropTarget<ItemsSelectionData<AssetMediaSyncViewModel>>
{
    ItemsSelectionData<AssetMediaSyncViewModel>? IDragDropTarget<ItemsSelectionData<AssetMediaSyncViewModel>>.GetDragData(DragData data)
    {
        return null;
    }

    public bool CanInitiateDragging(InitiateDraggingData data)
    {
        return false;
    }

    public virtual bool CanAcceptDrop(ItemsSelectionData<AssetMediaSyncViewModel>? draggedData, DropData? dropData = null)
    {
        if (dropData is not { DraggedOverItem: FolderViewModel folderViewModel } || !folderViewModel.CanDropEditInto)
            return false;

        dropData.PreferredDragDropActionKind = DragDropActionKind.Move;

        return true;
    }

    public async Task AcceptDrop(DropData? dropData, ItemsSelectionData<AssetMediaSyncViewModel>? draggedItems)
    {
        if(draggedItems?.IsEmpty is not false || dropData is not { DraggedOverItem: FolderViewModel folderViewModel } || !folderViewModel.CanDropEditInto)
            return;
        
        // Items with no asset view model, or with a null or empty id, are skipped. For ids "a",
        // null and "", only "a" passes. If none remain, the callback still gets an empty sequence.
        var ids = draggedItems.Items.Select(x => x.AssetViewModel?.Model.Id).Where(id => !string.IsNullOrEmpty(id));

        await MoveVideoAssetsToFolderFunc(ids!, folderViewModel.Id);
    }

    public Func<IEnumerable<string>, string, Task<bool>> MoveVideoAssetsToFolderFunc { get; set; } = null!;
}
