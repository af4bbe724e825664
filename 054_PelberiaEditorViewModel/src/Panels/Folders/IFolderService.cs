namespace Pelberia.Editor.ViewModel.Panels.Folders;

/// <summary>
/// Editable folder tree, shared by every folder kind.
/// </summary>
public interface IFolderService : IReadOnlyFolderService
{
    /// <summary>
    /// Moves a folder under a new parent.
    /// </summary>
    Task ChangeParent(string folderId, string newParentId);

    /// <summary>
    /// Moves a folder so it sits directly before or after a sibling.
    /// </summary>
    Task Reorder(string folderId, string relativeToFolderId, bool insertBefore);

    /// <summary>
    /// Changes only the folder's display name.
    /// </summary>
    Task RenameFolder(string folderId, string newName);

    /// <summary>
    /// True if deleted, false if not allowed to delete.
    /// </summary>
    Task<bool> DeleteFolder(string folderId);
}
