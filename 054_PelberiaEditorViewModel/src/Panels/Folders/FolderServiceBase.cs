/*
 * Keeps an editable folder tree in FoldersCache, where each public operation first checks that the
 * folder exists and has a FolderState. It then updates the cache and afterwards awaits the
 * abstract store calls that a derived service implements. Moves and reorders also ask for the
 * sibling order of the affected parents to be stored. Deleting reports each stored descendant,
 * deletes the folder from the store, then drops its whole hierarchy from the cache.
 */
using DynamicData;
using Pelberia.Data;

namespace Pelberia.Editor.ViewModel.Panels.Folders;

/// <summary>
/// An editable folder tree: the cache changes first, then the derived service stores the change.
/// Permanent folders can't be moved, renamed or deleted.
/// </summary>
public abstract class FolderServiceBase : ReadOnlyFolderServiceBase, IFolderService
{
    protected abstract Task SetParent(IFolderState folderState, string modelParentId);

    protected abstract Task Rename(IFolderState folderState, string newName);

    protected abstract Task Delete(IFolderState folderState, string modelParentId);

    /// <summary>Runs for every folder below a deleted one.</summary>
    protected virtual Task OnDeleteDescendant(FolderModel model) => Task.CompletedTask;

    /// <summary>Stores the order of the folders under the given parent.</summary>
    protected virtual Task PersistSiblingOrdersAsync(string parentId) => Task.CompletedTask;

    /// <summary>
    /// Adds a stored folder under the parent (the root when none is given) and returns its id.
    /// </summary>
    protected Task<string> AddFolder(IFolderState folderState, string parentId)
    {
        // A null parent puts the folder under the root permanent folder, and it takes the order
        // GetNextOrder gives for that parent.
        parentId ??= GetRootPermanentFolderId();
        FoldersCache.AddOrUpdate(new FolderModel(folderState.Id, GetNextOrder(parentId), folderState.Title, parentId, true,
            folderState));
        return Task.FromResult(folderState.Id);
    }

    public async Task ChangeParent(string folderId, string newParentId)
    {
        var lookup = FoldersCache.Lookup(folderId);
        if (!lookup.HasValue || lookup.Value.FolderState is null || !CanMoveUnder(folderId, newParentId))
        {
            return;
        }

        var oldParentId = lookup.Value.ParentId;
        if (oldParentId == newParentId)
        {
            return;
        }

        // The cache changes before the store is asked, and the folder takes the next order under
        // its new parent. The old parent's remaining folders keep their cached orders until
        // PersistSiblingOrdersAsync stores them.
        FoldersCache.AddOrUpdate(lookup.Value with { ParentId = newParentId, Order = GetNextOrder(newParentId) });
        await SetParent(lookup.Value.FolderState, GetModelFolderId(newParentId));
        await PersistSiblingOrdersAsync(oldParentId);
    }

    public async Task Reorder(string folderId, string relativeToFolderId, bool insertBefore)
    {
        var lookup = FoldersCache.Lookup(folderId);
        var relative = FoldersCache.Lookup(relativeToFolderId);
        if (!lookup.HasValue || !relative.HasValue || lookup.Value.FolderState is null || folderId == relativeToFolderId)
        {
            return;
        }

        var newParentId = relative.Value.ParentId;
        // A relative folder with no parent gives no sibling list to insert into, so nothing moves.
        if (newParentId is null || !CanMoveUnder(folderId, newParentId))
        {
            return;
        }

        var oldParentId = lookup.Value.ParentId;
        // Example: siblings A(0), B(1), C(2), moving C before A, give the list [A, B] without C. A
        // is at index 0, so inserting there yields [C, A, B].
        var siblings = GetOrderedSiblings(newParentId).Where(x => x.Id != folderId).ToList();
        var index = siblings.FindIndex(x => x.Id == relativeToFolderId);
        if (index < 0)
        {
            return;
        }

        siblings.Insert(insertBefore ? index : index + 1, lookup.Value with { ParentId = newParentId });

        // One Edit batch rewrites every sibling's Order to its list index, so the example becomes
        // C 0, A 1, B 2.
        FoldersCache.Edit(updater =>
        {
            for (var order = 0; order < siblings.Count; order++)
            {
                updater.AddOrUpdate(siblings[order] with { Order = order });
            }
        });

        // The store's parent changes only when the folder leaves its old parent, whose order is
        // then stored as well.
        if (oldParentId != newParentId)
        {
            await SetParent(lookup.Value.FolderState, GetModelFolderId(newParentId));
            await PersistSiblingOrdersAsync(oldParentId);
        }

        await PersistSiblingOrdersAsync(newParentId);
    }

    public async Task RenameFolder(string folderId, string newName)
    {
        var lookup = FoldersCache.Lookup(folderId);
        // Renaming to the current name does nothing.
        if (!lookup.HasValue || lookup.Value.FolderState is null || lookup.Value.Name == newName)
        {
            return;
        }

        FoldersCache.AddOrUpdate(lookup.Value with { Name = newName });
        await Rename(lookup.Value.FolderState, newName);
    }

    public async Task<bool> DeleteFolder(string folderId)
    {
        var lookup = FoldersCache.Lookup(folderId);
        if (!lookup.HasValue || !lookup.Value.CanDelete || lookup.Value.FolderState is null)
        {
            return false;
        }

        var hierarchy = GetHierarchyStartingFrom(folderId);
        // Skip(1) passes over the folder being deleted, which the hierarchy starts from.
        // Descendants with no FolderState are not reported.
        foreach (var descendant in hierarchy.Skip(1).Where(x => x.FolderState is not null))
        {
            await OnDeleteDescendant(descendant);
        }

        // Only the top folder goes to Delete; the cache then drops it together with every folder
        // below it.
        await Delete(lookup.Value.FolderState, GetModelFolderId(lookup.Value.ParentId));
        FoldersCache.RemoveKeys(hierarchy.Select(x => x.Id).ToList());
        return true;
    }

    /// <summary>A folder can't go under itself or under one of its own folders.</summary>
    private bool CanMoveUnder(string folderId, string newParentId)
    {
        // Fails for a null or unknown parent, or when the parent is the folder itself or lies
        // below it, such as moving A under its child B.
        return newParentId is not null && FoldersCache.Lookup(newParentId).HasValue &&
               GetHierarchyStartingFrom(folderId).All(x => x.Id != newParentId);
    }
}
