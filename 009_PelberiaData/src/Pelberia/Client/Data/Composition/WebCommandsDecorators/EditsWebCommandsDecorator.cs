/*
 * Wraps edit commands so that update, shared-with, segment and bookmark calls first check the edit
 * changes store. They throw when the edit still has a pending Add without a Delete. Create,
 * reorder, share, share-with-invite, delete and restore pass straight through without the check.
 * The batch update checks every edit before the wrapped command is called.
 */
using Pelberia.Data;
using Pelberia.Data.Commands;
using Pelberia.Data.OfflineSupport;
using LanvaLix.Editor;
using LanvaLix.Security;

namespace Pelberia.Client.Data.Composition.WebCommandsDecorators;

internal class EditsWebCommandsDecorator(
    IDataEditsCommands decoratedCommands,
    IChangesStoreFactory changesStoreFactory)
    : BaseWebCommandsDecorator, IDataEditsCommands
{
    private readonly IDataEditsCommands _decoratedCommands = decoratedCommands;
    private readonly IChangesStore<CustomerEdit> _editsChangesStore = changesStoreFactory.CreateCustomerEditChangeStore();

    public Task Create(CustomerEditState edit) => _decoratedCommands.Create(edit);

    public Task Create(IEnumerable<CustomerEditState> edits) => _decoratedCommands.Create(edits);

    public async Task Update(IEnumerable<CustomerEditState> edits)
    {
        // Example: of edits e1 and e2, if e2 has an Add change and no Delete, the guard throws on
        // e2 and no edit is updated.
        foreach (var c in edits)
        {
            await ThrowIfHasAddChange(_editsChangesStore, c.Data.Id);
        }
        await _decoratedCommands.Update(edits);
    }

    public Task Reorder(EditType editType, IDictionary<string, uint> editsOrder) => _decoratedCommands.Reorder(editType, editsOrder);

    /// <summary>
    /// Share takes an edit id but is not guarded, so it reaches the wrapped command even while that
    /// edit's Add is pending.
    /// </summary>
    public Task Share(string editId, IEnumerable<string> clipIds, IEnumerable<UserRef> targetCustomers) => _decoratedCommands.Share(editId, clipIds, targetCustomers);

    public Task<string> ShareWithInvite(string editId) => _decoratedCommands.ShareWithInvite(editId);

    public async Task SetSharedWith(CustomerEditState edit)
    {
        await ThrowIfHasAddChange(_editsChangesStore, edit.Data.Id);
        await _decoratedCommands.SetSharedWith(edit);
    }

    public Task Delete(IEnumerable<string> editIds) => _decoratedCommands.Delete(editIds);

    public async Task UpdateSegments(CustomerEditState edit)
    {
        await ThrowIfHasAddChange(_editsChangesStore, edit.Data.Id);
        await _decoratedCommands.UpdateSegments(edit);
    }

    public async Task UpdateBookmarks(CustomerEditState edit)
    {
        await ThrowIfHasAddChange(_editsChangesStore, edit.Data.Id);
        await _decoratedCommands.UpdateBookmarks(edit);
    }

    public Task Restore(ICollection<string> editIds) => _decoratedCommands.Restore(editIds);
}
