/*
 * Forwards edit commands to the wrapped commands, awaits them, and then reports the result to an
 * edit-state visitor and an optional visitor of CustomerEditOperation values. Create reports both
 * the states and an Add operation. Update and UpdateSegments report states, and Delete reports a
 * Delete operation by ids. The remaining commands are forwarded with no visit, and a throwing
 * inner command skips all visits.
 */
using Pelberia.Data.Commands;
using Pelberia.Data.Composition.Decorators;
using LanvaLix.Editor;
using LanvaLix.Security;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Pelberia.Data.Composition.CommandsDecorators;

class EditsCommandsDecorator : IDataEditsCommands
{
    
    private readonly IDataEditsCommands _decoratedCommands;
    private readonly IArgumentVisitor<CustomerEditState> _editVisitor;
    /// <summary>
    /// This stays null with the two-argument constructor, and every use goes through ?., so
    /// operations are then not reported.
    /// </summary>
    private readonly IArgumentVisitor<CustomerEditOperation> _editArrangementVisitor;
    
    public EditsCommandsDecorator(IDataEditsCommands decoratedCommands, IArgumentVisitor<CustomerEditState> editVisitor)
    {
        _decoratedCommands = decoratedCommands;
        _editVisitor = editVisitor;
    }

    public EditsCommandsDecorator(
        IDataEditsCommands decoratedCommands, 
        IArgumentVisitor<CustomerEditState> clipVisitor,
        IArgumentVisitor<CustomerEditOperation> editArrangementVisitor) : this(decoratedCommands, clipVisitor)
    {
        _editArrangementVisitor = editArrangementVisitor;
    }

    public async Task Create(CustomerEditState edit)
    {
        await _decoratedCommands.Create(edit);
        _editVisitor.Visit(edit);
        // The state visit comes before the arrangement visit, so the operation is reported after
        // its edit has been visited.
        _editArrangementVisitor?.Visit(CustomerEditOperation.Add([edit]));
    }

    public async Task Create(IEnumerable<CustomerEditState> edits)
    {
        await _decoratedCommands.Create(edits);
        foreach (var edit in edits)
        {
            _editVisitor.Visit(edit);
        }
        // ToArray enumerates edits a second time, after the per-edit loop, to build one Add
        // operation for the whole batch.
        _editArrangementVisitor?.Visit(CustomerEditOperation.Add(edits.ToArray()));
    }

    public async Task Update(IEnumerable<CustomerEditState> edits)
    {
        await _decoratedCommands.Update(edits);
        foreach (var edit in edits)
        {
            _editVisitor.Visit(edit);
        }
    }

    public async Task Reorder(EditType type, IDictionary<string, uint> editsOrder)
    {
        await _decoratedCommands.Reorder(type, editsOrder);
    }

    public async Task Share(string editId, IEnumerable<string> clipIds, IEnumerable<UserRef> targetCustomers)
    {
        await _decoratedCommands.Share(editId, clipIds, targetCustomers);
    }

    public async Task<string> ShareWithInvite(string editId)
    {
        return await _decoratedCommands.ShareWithInvite(editId);
    }

    public Task SetSharedWith(CustomerEditState edit)
    {
        return _decoratedCommands.SetSharedWith(edit);
    }

    public async Task Delete(IEnumerable<string> editIds)
    {
        await _decoratedCommands.Delete(editIds);
        // Only ids are available here, so the edit-state visitor is not called and only the
        // operation is reported.
        _editArrangementVisitor?.Visit(CustomerEditOperation.Delete(editIds.ToArray()));
    }

    public async Task UpdateSegments(CustomerEditState edit)
    {
        await _decoratedCommands.UpdateSegments(edit);
        _editVisitor.Visit(edit);
    }

    public Task UpdateBookmarks(CustomerEditState edit) => _decoratedCommands.UpdateBookmarks(edit);
    public Task Restore(ICollection<string> editIds) => _decoratedCommands.Restore(editIds);
}
