/*
 * Exposes folders as a DynamicData cache keyed by string id, with hierarchy and id lookups.
 */
using DynamicData;

namespace Pelberia.Editor.ViewModel.Panels.Folders;

public interface IReadOnlyFolderService
{
    IObservableCache<FolderModel, string> Folders { get; }

    void AddPermanentFolder(string id, string title);

    string GetModelFolderId(string folderId);

    IReadOnlyCollection<FolderModel> GetHierarchyStartingFrom(string folderId);
}
