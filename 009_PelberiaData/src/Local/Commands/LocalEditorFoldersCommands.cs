/*
 * Applies editor folder commands to a local permanent folder store, storing each folder state's
 * Data. Batch create and update turn the states into an array and write it in one Refresh call.
 * Delete passes the ids straight through to Remove.
 */
using Pelberia.Api.Commands;
using Pelberia.Data.Commands;
using Pelberia.Data.OfflineSupport;
using LanvaLix.Editor;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Pelberia.Data.Local.Commands;

public class LocalEditorFoldersCommands : IDataEditorFoldersCommands
{
    private readonly IPermanentStore<EditorFolder> _editorFoldersStore;

    public LocalEditorFoldersCommands(IPermanentStoreFactory permanentStoreFactory)
    {
        _editorFoldersStore = permanentStoreFactory.CreateEditorFolderStore();
    }

    public Task Create(EditorFolderState folder)
    {
        return _editorFoldersStore.Refresh(folder.Data);
    }

    public Task Create(IEnumerable<EditorFolderState> edits)
    {
        return _editorFoldersStore.Refresh(edits.Select(e => e.Data).ToArray());
    }

    public Task Update(IEnumerable<EditorFolderState> folders)
    {
        return _editorFoldersStore.Refresh(folders.Select(e => e.Data).ToArray());
    }

    public Task Delete(IEnumerable<string> folderIds)
    {
        return _editorFoldersStore.Remove(folderIds);
    }

    /// <summary>
    /// SetParent loads the stored folder and replaces its parent reference with one built from
    /// parentId by DocumentRefFactory.CreateOrDefault. It writes the folder back only after the
    /// read has completed, so the rest of the folder's stored fields are kept.
    /// </summary>
    public async Task SetParent(string folderId, string parentId)
    {
        var folder = await _editorFoldersStore.Get(folderId);
        folder.ParentFolder = LanvaLix.DocumentRefFactory.CreateOrDefault(parentId);
        await _editorFoldersStore.Refresh(folder);
    }
}
