/*
 * Adds loading of game folders and a check of whether a game is in a folder.
 */
using Pelberia.Editor.ViewModel.ViewModel.Panels.Content;

namespace Pelberia.Editor.ViewModel.Panels.Folders;

public interface ISacsGamesFolderService : IReadOnlyFolderService
{
    Task LoadSacsGamesFolders();

    bool IsGameInFolder(SacsGameViewModel sacsGameViewModel, FolderModel folder);
}
