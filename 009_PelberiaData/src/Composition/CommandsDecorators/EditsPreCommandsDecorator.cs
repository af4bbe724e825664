/*
 * Prepares edits before the wrapped commands see them. Creating runs a create visitor and then an
 * update visitor on each edit, while updating runs only the update visitor. Both sharing methods
 * first await an optional async visitor on the edit id. The remaining commands are forwarded as
 * they are.
 */
using Pelberia.Data.Commands;
using Pelberia.Data.Composition.Decorators;
using LanvaLix.Editor;
using LanvaLix.Security;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Pelberia.Data.Composition.CommandsDecorators;

class EditsPreCommandsDecorator : IDataEditsCommands
{
    private readonly IDataEditsCommands _decoratedCommands;
    private readonly IArgumentVisitor<CustomerEditState> _editCreateVisitor;
    private readonly IArgumentVisitor<CustomerEditState> _editUpdateVisitor;
    /// <summary>
    /// This is optional because the constructor defaults it to null, in which case the sharing
    /// methods skip the content visit.
    /// </summary>
    private readonly IArgumentAsyncVisitor<string> _editContentVisitor;
    
    public EditsPreCommandsDecorator(
        IDataEditsCommands decoratedCommands, 
        IArgumentVisitor<CustomerEditState> editCreateVisitor, 
        IArgumentVisitor<CustomerEditState> editUpdateVisitor, 
        IArgumentAsyncVisitor<string> editContentVisitor = null)
    {
        _decoratedCommands = decoratedCommands;
        _editCreateVisitor = editCreateVisitor;
        _editUpdateVisitor = editUpdateVisitor;
        _editContentVisitor = editContentVisitor;
    }

    public Task Create(CustomerEditState edit)
    {
        // The create visitor runs before the update visitor, so the update visitor gets the edit
        // after the create visitor has handled it.
        _editCreateVisitor.Visit(edit);
        _editUpdateVisitor.Visit(edit);
        
        // This method is not async, so a visitor exception is thrown to the caller directly and no
        // task is returned.
        return _decoratedCommands.Create(edit);
    }

    public Task Create(IEnumerable<CustomerEditState> edits)
    {
        // Both visitors run on each edit before moving to the next. For edits e1 and e2, the order
        // is create e1, update e1, create e2, update e2.
        foreach (var edit in edits)
        {
            _editCreateVisitor.Visit(edit);
            _editUpdateVisitor.Visit(edit);
        }

        return _decoratedCommands.Create(edits);
    }

    public Task Update(IEnumerable<CustomerEditState> edits)
    {
        foreach (var edit in edits)
        {
            _editUpdateVisitor.Visit(edit);
        }

        return _decoratedCommands.Update(edits);
    }

    public Task Reorder(EditType editType, IDictionary<string, uint> editsOrder)
    {
        return _decoratedCommands.Reorder(editType, editsOrder);
    }

    public async Task Share(string editId, IEnumerable<string> clipIds, IEnumerable<UserRef> targetCustomers)
    {
        if (_editContentVisitor != null)
        {
            // The content visit is awaited to completion before sharing, so if it throws, the
            // share is not sent.
            await _editContentVisitor.VisitAsync(editId);
        }

        await _decoratedCommands.Share(editId, clipIds, targetCustomers);
    }

    public async Task<string> ShareWithInvite(string editId)
    {
        if (_editContentVisitor != null)
        {
            await _editContentVisitor.VisitAsync(editId);
        }

        return await _decoratedCommands.ShareWithInvite(editId);
    }

    public Task SetSharedWith(CustomerEditState edit) => _decoratedCommands.SetSharedWith(edit);

    public Task Delete(IEnumerable<string> editIds)
    {
        return _decoratedCommands.Delete(editIds);
    }

    public Task UpdateSegments(CustomerEditState edit) => _decoratedCommands.UpdateSegments(edit);

    public Task UpdateBookmarks(CustomerEditState edit) => _decoratedCommands.UpdateBookmarks(edit);

    public Task Restore(ICollection<string> editIds) => _decoratedCommands.Restore(editIds);
}
