/*
 * Wraps another folder-commands implementation and runs an argument visitor over each folder state
 * before the wrapped Create or Update call, so every folder reaching the inner commands has been
 * visited first. Delete carries only ids, so it passes them straight through without a visit.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Pelberia.Data.Commands;
using Pelberia.Data.Composition.Decorators;

namespace Pelberia.Data.Composition.CommandsDecorators;

internal class EditsFoldersPreCommandsDecorator : IDataEditsFoldersCommands
{
    private readonly IDataEditsFoldersCommands _decoratedCommands;
    private readonly IArgumentVisitor<EditsFolderState> _editsFoldersVisitor;

    public EditsFoldersPreCommandsDecorator(
        IDataEditsFoldersCommands decoratedCommands,
        IArgumentVisitor<EditsFolderState> editsFoldersVisitor)
    {
        _decoratedCommands = decoratedCommands;
        _editsFoldersVisitor = editsFoldersVisitor;
    }
    
    public async Task Create(EditsFolderState folder)
    {
        _editsFoldersVisitor.Visit(folder);
        await _decoratedCommands.Create(folder);
    }

    public async Task Update(IEnumerable<EditsFolderState> folders)
    {
        // The whole sequence is visited before anything is forwarded, so a visitor that throws
        // stops the batch before the inner Update starts.
        foreach (var folder in folders) _editsFoldersVisitor.Visit(folder);
        await _decoratedCommands.Update(folders);
    }

    public async Task Delete(IEnumerable<string> folderIds)
    {
        await _decoratedCommands.Delete(folderIds);
    }
}
