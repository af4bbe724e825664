namespace Pelberia.Editor.ViewModel.Panels.Folders;

/// <summary>
/// Persists the expansion state of <see cref="FolderViewModel"/> instances.
/// </summary>
public interface IFolderExpansionState
{
    /// <summary>
    /// Returns whether the given folder is expanded, <see langword="null" /> if the folder is not saved in state, and do not specify whether it's expaned or not.
    /// </summary>
    bool? IsExpanded(string folderId);

    /// <summary>
    /// Sets whether the given folder is expanded.
    /// </summary>
    void SetExpanded(string folderId, bool expanded);
}
