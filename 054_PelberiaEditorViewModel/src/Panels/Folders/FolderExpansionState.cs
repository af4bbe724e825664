/*
 * Keeps each folder's expanded flag in memory, keyed by folder id, where a later set overwrites
 * the earlier one. A folder never set returns null rather than false.
 */
using System.Collections.Generic;

namespace Pelberia.Editor.ViewModel.Panels.Folders;

public sealed class FolderExpansionState : IFolderExpansionState
{
    private readonly Dictionary<string, bool> _state = [];

    public bool? IsExpanded(string folderId) =>
        _state.TryGetValue(folderId, out var expanded) ? expanded : null;

    public void SetExpanded(string folderId, bool expanded) => _state[folderId] = expanded;
}
