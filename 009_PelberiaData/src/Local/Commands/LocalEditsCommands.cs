/*
 * Applies edit commands to local stores for customer edits and edit ordering. Each write is
 * started and its task discarded, and the method returns an already completed task. Callers
 * therefore do not wait for the store, and store failures do not reach them. Share,
 * ShareWithInvite and Restore throw NotSupportedInOfflineModeException with the method name
 * instead of doing any work.
 */
using Pelberia.Data.Commands;
using Pelberia.Data.Entities;
using Pelberia.Data.OfflineSupport;
using LanvaLix.Editor;
using LanvaLix.Security;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Pelberia.Data.Local.Commands;

public class LocalEditsCommands : IDataEditsCommands
{
    private readonly IPermanentStore<CustomerEdit> _editsStore;
    private readonly IPermanentStore<EditsOrderEntity> _editsOrderStore;

    public LocalEditsCommands(IPermanentStoreFactory permanentStoreFactory)
    {
        _editsStore = permanentStoreFactory.CreateCustomerEditStore();
        _editsOrderStore = permanentStoreFactory.CreateEditsOrderStore();
    }

    public Task Create(CustomerEditState edit)
    {
        // Because the write task is discarded, Create can return before the edit is stored, and a
        // read made right after it may not see the edit yet.
        _ = _editsStore.Refresh(edit.Data);
        return Task.CompletedTask;
    }

    public Task Create(IEnumerable<CustomerEditState> edits)
    {
        _ = _editsStore.Refresh(edits.Select(e => e.Data).ToArray());
        return Task.CompletedTask;
    }

    public Task Update(IEnumerable<CustomerEditState> edits)
    {
        _ = _editsStore.Refresh(edits.Select(e => e.Data).ToArray());
        return Task.CompletedTask;
    }

    public Task Reorder(EditType editType, IDictionary<string, uint> editsOrder)
    {
        // The whole order for one edit type is stored as a single EditsOrderEntity built from the
        // type and the dictionary.
        _ = _editsOrderStore.Refresh(new EditsOrderEntity(editType, editsOrder));
        return Task.CompletedTask;
    }

    public Task Delete(IEnumerable<string> editIds)
    {
        _ = _editsStore.Remove(editIds);
        return Task.CompletedTask;
    }

    public Task Share(string editId, IEnumerable<string> clipIds, IEnumerable<UserRef> targetCustomers)
    {
        // The exception is thrown directly and not returned as a faulted task, so it surfaces at
        // the call itself, before any await.
        throw new NotSupportedInOfflineModeException(
            "Can't share edit while offline",
            nameof(Share)
        );
    }

    public Task<string> ShareWithInvite(string editId)
    {
        throw new NotSupportedInOfflineModeException(
            "Can't share edit while offline",
            nameof(ShareWithInvite)
        );
    }

    /// <summary>
    /// Sharing state is persisted by rewriting the whole edit entity, the same way UpdateSegments
    /// and UpdateBookmarks do.
    /// </summary>
    public Task SetSharedWith(CustomerEditState edit)
    {
        _ = _editsStore.Refresh(edit.Data);
        return Task.CompletedTask;
    }

    public Task UpdateSegments(CustomerEditState edit)
    {
        _ = _editsStore.Refresh(edit.Data);
        return Task.CompletedTask;
    }

    public Task UpdateBookmarks(CustomerEditState edit)
    {
        _ = _editsStore.Refresh(edit.Data);
        return Task.CompletedTask;
    }

    public Task Restore(ICollection<string> editIds)
    {
        throw new NotSupportedInOfflineModeException(
            "Can't restore edit while offline",
            nameof(Restore)
        );
    }
}
