using DynamicData.Kernel;

namespace Pelberia.Editor.ViewModel.Panels.Folders;

/// <summary>
/// Makes the folder view models of one panel; the panel's hook runs once for every new folder.
/// </summary>
public class FolderViewModelFactory(string rootFolderId, string searchFolderId, Action<FolderViewModel> onCreated)
{
    public string RootFolderId { get; } = rootFolderId;

    public string SearchFolderId { get; } = searchFolderId;

    public FolderViewModel Create(FolderModel model, Optional<FolderViewModel> parent)
    {
        var folder = new FolderViewModel(model, parent, model.Id == RootFolderId, model.Id == SearchFolderId);
        onCreated?.Invoke(folder);
        return folder;
    }
}
