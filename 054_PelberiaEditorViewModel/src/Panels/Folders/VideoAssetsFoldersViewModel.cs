/*
 * Folders panel view model for video assets. Its constructor wires the drop handler's move
 * callback to MoveVideoAssetsToFolder, so a dropped selection reaches the folder service through
 * this class. GetDragDropTarget exposes that handler to the view.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Pelberia.Editor.ViewModel.Abstract;

namespace Pelberia.Editor.ViewModel.Panels.Folders;

public class VideoAssetsFoldersViewModel : FoldersViewModel
{
    private readonly IDropTargetHandlerForVideoAssets _dropTargetHandlerForVideoAssets;
    private readonly IVideoAssetsFolderService _folderService;
    
    public VideoAssetsFoldersViewModel(string description, IVideoAssetsFolderService folderService,
        FolderViewModelFactory folderViewModelFactory, IEnumerable<ContextMenuItemViewModel> contextMenuItemViewModels,
        IDropTargetHandlerForVideoAssets dropTargetHandlerForVideoAssets)
        : base(description, folderService, folderViewModelFactory, contextMenuItemViewModels)
    {
        _folderService = folderService;
        _dropTargetHandlerForVideoAssets = dropTargetHandlerForVideoAssets;
        dropTargetHandlerForVideoAssets.MoveVideoAssetsToFolderFunc = MoveVideoAssetsToFolder;
    }

    public async Task<bool> MoveVideoAssetsToFolder(IEnumerable<string> assetIds, string toFolderId)
    {
        // On failure this returns false and leaves the tree unchanged; on success it expands the
        // target folder and then refreshes the current folder.
        if (!await _folderService.MoveVideoAssetsToFolder(assetIds, toFolderId))
            return false;
        
        ExpandFolder(toFolderId);
        RefreshCurrentFolder(); 
        
        return true;
    }

    public override object GetDragDropTarget() => _dropTargetHandlerForVideoAssets;
}
