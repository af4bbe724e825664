/*
 * Forwards folder commands to the wrapped commands and, once each command has completed, passes
 * the affected folders to a visitor. If the inner call fails, the visit is skipped.
 */
using Pelberia.Data.Composition.Decorators;
using Pelberia.Data.Commands;
using LanvaLix.Editor;
using LanvaLix;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Pelberia.Data.Composition.CommandsDecorators;

class EditorFoldersCommandsDecorator : IDataEditorFoldersCommands
{
    private readonly IDataEditorFoldersCommands _decoratedCommands;
    private readonly ArgumentVisitor<EditorFolderState> _visitor;

    public EditorFoldersCommandsDecorator(
        IDataEditorFoldersCommands decoratedCommands,
        ArgumentVisitor<EditorFolderState> visitor)
    {
        _decoratedCommands = decoratedCommands;
        _visitor = visitor;
    }

    public async Task Create(EditorFolderState folder)
    {
        await _decoratedCommands.Create(folder);
        _visitor.Visit(folder);
    }

    public async Task Update(IEnumerable<EditorFolderState> folders)
    {
        await _decoratedCommands.Update(folders);
        foreach (var folder in folders)
        {
            _visitor.Visit(folder);
        }
    }

    public async Task Delete(IEnumerable<string> folderIds)
    {
        await _decoratedCommands.Delete(folderIds);
        foreach (var folderId in folderIds)
        {
            // Delete receives only ids, so each visit gets a folder state built from an
            // EditorFolder with only Id set.
            _visitor.Visit(new EditorFolderState(new EditorFolder
            {
                Id = folderId
            }));
        }
    }

    public async Task SetParent(string folderId, string parentId)
    {
        await _decoratedCommands.SetParent(folderId, parentId);
        // The visit carries only the folder id and the parent reference that
        // DocumentRefFactory.CreateOrDefault builds from parentId. Other folder fields are left at
        // their defaults.
        _visitor.Visit(new EditorFolderState(new EditorFolder
        {
            Id = folderId,
            ParentFolder = DocumentRefFactory.CreateOrDefault(parentId)
        }));
    }
}
