/*
 * Folders panel view model for tagging templates that routes drops to the folder service. The
 * constructor points the drop handler's move callback at MoveTaggingTemplatesToFolder. A drop
 * therefore passes from the handler through this class into the service, and the tree updates only
 * after the service reports success.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Pelberia.Editor.ViewModel.Abstract;
using LanvaLix.Config;

namespace Pelberia.Editor.ViewModel.Panels.Folders;

public class TaggingTemplatesFoldersViewModel : FoldersViewModel
{
    private readonly IDropTargetHandlerForTaggingTemplates _dropTargetHandlerForTaggingTemplates;
    private readonly ITaggingTemplatesFolderService _folderService;

    
    public TaggingTemplatesFoldersViewModel(string description, ITaggingTemplatesFolderService folderService,
        FolderViewModelFactory folderViewModelFactory, IEnumerable<ContextMenuItemViewModel> contextMenuItemViewModels,
        IDropTargetHandlerForTaggingTemplates dropTargetHandlerForTaggingTemplates)
        : base(description, folderService, folderViewModelFactory, contextMenuItemViewModels)
    {
        _folderService = folderService;
        _dropTargetHandlerForTaggingTemplates = dropTargetHandlerForTaggingTemplates;
        // Without this assignment the handler's callback stays null and a drop would throw.
        dropTargetHandlerForTaggingTemplates.MoveTaggingTemplatesToFolderFunc = MoveTaggingTemplatesToFolder;
    }

    public async Task<bool> MoveTaggingTemplatesToFolder(IEnumerable<TaggingTemplateRef>? taggingTemplateRefs, string toFolderId)
    {
        if (!await _folderService.MoveTaggingTemplatesToFolder(taggingTemplateRefs, toFolderId))
            return false;
        
        // This runs only after a successful move; a failed move leaves expansion and the current
        // folder unchanged.
        ExpandFolder(toFolderId);
        RefreshCurrentFolder(); 
        
        return true;
    }

    public override object GetDragDropTarget() => _dropTargetHandlerForTaggingTemplates;
}
