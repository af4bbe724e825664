/*
 * Adds video asset operations to the folder services, with assets named only by string ids:
 * loading, creating and deleting folders, moving assets and checking membership.
 */
namespace Pelberia.Editor.ViewModel.Panels.Folders;

public interface IVideoAssetsFolderService : IFolderService, IReadOnlyFolderService
{
    Task LoadVideoAssetsFolders();
    Task<string> AddVideoAssetsFolder(string name, string parentId);
    Task<bool> MoveVideoAssetsToFolder(IEnumerable<string> ids, string toFolderId);

    bool IsAssetInFolder(string id, string folderId);

    bool IsAssetInRootFolder(string id);

    Task AddVideoAssetToFolder(string id, FolderViewModel folderViewModel);

    Task<bool> DeleteVideoAssetFolder(string folderId);
}
