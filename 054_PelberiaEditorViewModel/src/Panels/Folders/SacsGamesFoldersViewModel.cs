/*
 * Read-only folders panel view model for the Sacs games folder service; its constructor only
 * forwards to the read-only base.
 */
using System.Collections.Generic;
using Pelberia.Editor.ViewModel.ViewModel.Panels.Content;

namespace Pelberia.Editor.ViewModel.Panels.Folders;

public class SacsGamesFoldersViewModel : ReadOnlyFoldersViewModel
{
    public SacsGamesFoldersViewModel(string description, ISacsGamesFolderService folderService, FolderViewModelFactory folderViewModelFactory, IEnumerable<Abstract.ContextMenuItemViewModel> contextMenuItemViewModels)
        : base(description, folderService, folderViewModelFactory, contextMenuItemViewModels)
    {
    }
}
