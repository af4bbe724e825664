/*
 * Adds edit-specific operations to the folder services: loading folders per edit type, creating,
 * deleting and moving into folders, and checking or setting an edit's folder.
 */
using Pelberia.Data;
using LanvaLix.Editor;

namespace Pelberia.Editor.ViewModel.Panels.Folders;

public interface IEditsFolderService : IFolderService, IReadOnlyFolderService
{
    Task LoadEditsFolders(EditType editType);

    Task<string> AddEditsFolder(string name, string parentId, EditType editType);
    Task<bool> MoveEditsToFolder(IEnumerable<CustomerEditState> edits, string toFolderId);

    /// <summary>
    /// Membership checks take a CustomerEditState, while the add methods below take an edit id
    /// string.
    /// </summary>
    bool IsEditInFolder(CustomerEditState customerEditState, string folderId);

    bool IsEditInRootFolder(CustomerEditState customerEditState);

    Task AddEditToFolder(string editId, FolderViewModel folderViewModel);

    Task AddEditToSameFolderAs(string editId, string originalEditId);

    Task<bool> DeleteEditFolder(string folderId);
}
