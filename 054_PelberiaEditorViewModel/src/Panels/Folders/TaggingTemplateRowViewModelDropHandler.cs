/*
 * Lets tagging template rows be dropped onto folders to move them. It never starts a drag and only
 * accepts folders that allow drop edits. On drop it hands the templates' document refs to
 * MoveTaggingTemplatesToFolderFunc, which the owning folders view model assigns.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Pelberia.Client.Controls.Avalonia.DragDrop;
using Pelberia.Editor.Model.Events;
using Pelberia.Editor.ViewModel.ViewModel.Panels.Content;
using LanvaLix.Config;
using System.Linq;
using DragData = Pelberia.Client.Controls.Avalonia.DragDrop.DragData;

namespace Pelberia.Editor.ViewModel.Panels.Folders;

public class TaggingTemplateRowViewModelDropHandler<TItem> : IDropTargetHandlerForTaggingTemplates, IDragDropTarget<ItemsSelectionData<TItem>>
    where TItem : TaggingTemplateRowViewModel
{
    ItemsSelectionData<TItem>? IDragDropTarget<ItemsSelectionData<TItem>>.GetDragData(DragData data)
    {
        return null;
    }

    public bool CanInitiateDragging(InitiateDraggingData data)
    {
        return false;
    }

    public virtual bool CanAcceptDrop(ItemsSelectionData<TItem>? draggedData, DropData? dropData = null)
    {
        // Besides answering, this marks an accepted drop as a move.
        if (dropData is not { DraggedOverItem: FolderViewModel folderViewModel } || !folderViewModel.CanDropEditInto)
            return false;

        dropData.PreferredDragDropActionKind = DragDropActionKind.Move;

        return true;
    }

    public async Task AcceptDrop(DropData? dropData, ItemsSelectionData<TItem>? draggedItems)
    {
        // "is not false" holds for a null selection or an empty one, so only a non-empty selection
        // over a droppable folder goes on. The folder check repeats CanAcceptDrop's.
        if(draggedItems?.IsEmpty is not false || dropData is not { DraggedOverItem: FolderViewModel folderViewModel } || !folderViewModel.CanDropEditInto)
            return;
        
        var templateRefs = draggedItems.Items.Select(x => x.DocumentRef);

        await MoveTaggingTemplatesToFolderFunc(templateRefs, folderViewModel.Id);
    }

    /// <summary>
    /// This is null until it is assigned. AcceptDrop calls it without checking and ignores its bool
    /// result.
    /// </summary>
    public Func<IEnumerable<TaggingTemplateRef>, string, Task<bool>> MoveTaggingTemplatesToFolderFunc { get; set; } = null!;
}
