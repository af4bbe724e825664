/*
 * Folder panel view model for customer edits that hands its move method to a drop handler as a
 * callback. A drop then calls MoveEditsToFolder, which asks the folder service to move the edits.
 * Only when that succeeds does it expand the destination folder and refresh the current one.
 */
using Pelberia.Data;
using Pelberia.Editor.ViewModel.Abstract;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Pelberia.Editor.ViewModel.Panels.Folders;

public class EditsFoldersViewModel : FoldersViewModel
{
    private readonly IEditsFolderService _folderService;
    private readonly IDropTargetHandlerForEdits _dropTargetHandlerForEdits;

    public EditsFoldersViewModel(
        string description,
        IEditsFolderService folderService,
        FolderViewModelFactory folderViewModelFactory,
        IEnumerable<ContextMenuItemViewModel> contextMenuItemViewModels,
        IDropTargetHandlerForEdits dropTargetHandlerForEdits)
        : base(description, folderService, folderViewModelFactory, contextMenuItemViewModels)
    {
        _folderService = folderService;
        _dropTargetHandlerForEdits = dropTargetHandlerForEdits;
        // Assigned as a delegate, so drops on this handler run against this instance's service and
        // folder tree.
        dropTargetHandlerForEdits.MoveEditsToFolderFunc = MoveEditsToFolder;
    }

    public async Task<bool> MoveEditsToFolder(IEnumerable<CustomerEditState> edits, string folderId)
    {
        var result = await _folderService.MoveEditsToFolder(edits, folderId);
        // A failed move leaves the folder tree untouched, with nothing expanded or refreshed.
        if (!result)
        {
            return false;
        }
        ExpandFolder(folderId); // as the user will likely expect to see the destination
        RefreshCurrentFolder(); // to reflect move of item out of this folder

        return true;
    }

    public override object GetDragDropTarget() => _dropTargetHandlerForEdits;
}
