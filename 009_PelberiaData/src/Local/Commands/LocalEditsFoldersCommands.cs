/*
 * Applies edits-folder commands to the local permanent store. Create and Update both write through
 * Refresh, Delete removes by id, and SetParent loads the folder, sets its parent reference and
 * refreshes it.
 */
using Pelberia.Data.Commands;
using Pelberia.Data.OfflineSupport;
using LanvaLix;
using LanvaLix.Editor;

namespace Pelberia.Data.Local.Commands;

public class LocalEditsFoldersCommands : IDataEditsFoldersCommands
{
    private readonly IPermanentStore<EditsFolder> _editsFoldersStore;

    public LocalEditsFoldersCommands(IPermanentStoreFactory permanentStoreFactory)
    {
        _editsFoldersStore = permanentStoreFactory.CreateEditsFolderStore();
    }

    public Task Create(EditsFolderState folder)
    {
        _editsFoldersStore.Refresh(folder.Data);
        return Task.CompletedTask;
    }

    public Task Create(IEnumerable<EditsFolderState> edits)
    {
        _editsFoldersStore.Refresh(edits.Select(e => e.Data));
        return Task.CompletedTask;
    }

    public Task Update(IEnumerable<EditsFolderState> folders)
    {
        _editsFoldersStore.Refresh(folders.Select(e => e.Data));
        return Task.CompletedTask;
    }

    public Task Delete(IEnumerable<string> folderIds)
    {
        _editsFoldersStore.Remove<string>(folderIds);
        return Task.CompletedTask;
    }

    public async Task SetParent(string folderId, string parentId)
    {
        // The stored folder is loaded by id, so SetParent works without the caller holding a state
        // object.
        var folder = await _editsFoldersStore.Get<string>(folderId);
        // The parent id is turned into a DocumentRef by DocumentRefFactory.CreateOrDefault.
        folder.ParentFolder = DocumentRefFactory.CreateOrDefault(parentId);
        await _editsFoldersStore.Refresh(folder);
    }
}
