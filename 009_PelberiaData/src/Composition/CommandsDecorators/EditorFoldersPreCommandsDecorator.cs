/*
 * Visits folder states before Create and Update pass them to the wrapped commands. Delete and
 * SetParent carry only ids, so they are forwarded without any visit.
 */
using Pelberia.Data.Composition.Decorators;
using Pelberia.Data.Commands;
using LanvaLix.Editor;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Pelberia.Data.Composition.CommandsDecorators;

class EditorFoldersPreCommandsDecorator : IDataEditorFoldersCommands
{
    private readonly IDataEditorFoldersCommands _decoratedCommands;
    private readonly IArgumentVisitor<EditorFolderState> _editsFoldersVisitor;

    public EditorFoldersPreCommandsDecorator(
        IDataEditorFoldersCommands decoratedCommands,
        IArgumentVisitor<EditorFolderState> editsFoldersVisitor)
    {
        _decoratedCommands = decoratedCommands;
        _editsFoldersVisitor = editsFoldersVisitor;
    }

    public async Task Create(EditorFolderState folder)
    {
        // Because this is an async method, an exception from the visitor surfaces through the
        // returned task rather than at the call.
        _editsFoldersVisitor.Visit(folder);
        await _decoratedCommands.Create(folder);
    }

    public async Task Update(IEnumerable<EditorFolderState> folders)
    {
        // Every folder is visited before the wrapped Update starts, so a visitor that throws stops
        // the whole batch.
        foreach (var folder in folders)
        {
            _editsFoldersVisitor.Visit(folder);
        }
        await _decoratedCommands.Update(folders);
    }

    public async Task Delete(IEnumerable<string> folderIds)
    {
        await _decoratedCommands.Delete(folderIds);
    }

    public async Task SetParent(string folderId, string parentId)
    {
        await _decoratedCommands.SetParent(folderId, parentId);
    }
}
