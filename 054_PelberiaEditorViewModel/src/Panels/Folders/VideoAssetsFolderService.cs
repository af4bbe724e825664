/*
 * Folder service for video assets. It runs the same editor-folder operations as for templates, but
 * scoped to content type Asset. Assets are addressed by string id and wrapped in DocumentRef
 * before they reach the base class.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Pelberia.Data.Commands;
using Pelberia.Data.Queries;
using LanvaLix;
using LanvaLix.Editor;

namespace Pelberia.Editor.ViewModel.Panels.Folders;

public class VideoAssetsFolderService(IDataProvider dataProvider, IDataAggregator dataAggregator) 
    : EditorFolderService(dataProvider, dataAggregator), IVideoAssetsFolderService
{
    public async Task LoadVideoAssetsFolders()
    {
        await LoadEditorFolders(EditorFolderContentType.Asset);
    }
    
    public Task<string?> AddVideoAssetsFolder(string name, string? parentId)
    {
        return AddEditorsFolder(name, parentId, EditorFolderContentType.Asset);
    }

    public async Task<bool> MoveVideoAssetsToFolder(IEnumerable<string> ids, string? toFolderId)
    {
        var maybeToFolder = FoldersCache.Lookup(toFolderId);
        // An unknown target folder returns false before any ref is built.
        if (!maybeToFolder.HasValue)
            return false;

        // ToList materialises the refs once, and a null ids sequence passes null on.
        var refs = ids?.Select(id => new DocumentRef(id)).ToList();
        return await MoveContentsToFolder(refs, maybeToFolder.Value.FolderState);
    }

    public bool IsAssetInFolder(string id, string folderId)
    {
        var maybeFolder = FoldersCache.Lookup(folderId);
        // Having no cached folder, or a folder with no state, counts as not holding the asset.
        if (maybeFolder.HasValue && maybeFolder.Value.FolderState == null)
            return false;

        return maybeFolder.HasValue && HasContent(maybeFolder.Value.FolderState, new DocumentRef(id));
    }

    public bool IsAssetInRootFolder(string id)
    {
        return IsInRootFolder(new DocumentRef(id));
    }

    public async Task AddVideoAssetToFolder(string? id, FolderViewModel? folderViewModel)
    {
        // This returns early for a null view model or id, so Lookup never receives null here.
        // Unknown or stateless folders also return without adding.
        if (folderViewModel?.Id == null)
            return;

        var maybeFolder = FoldersCache.Lookup(folderViewModel.Id);
        if (maybeFolder.HasValue && maybeFolder.Value.FolderState == null)
            return;

        if (!maybeFolder.HasValue)
            return;

        await AddToContent(maybeFolder.Value.FolderState, id);
    }

    public Task<bool> DeleteVideoAssetFolder(string? folderId)
    {
        return DeleteFolder(folderId, true);
    }
}
