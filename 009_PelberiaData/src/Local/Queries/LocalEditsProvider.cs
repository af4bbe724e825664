/*
 * Serves customer edits offline from a local permanent store, wrapping each stored CustomerEdit in
 * a new CustomerEditState. Edits can be looked up by a single key, by a list of ids, or by an
 * optional type and update time. The server-kept lists of sent and deleted edits throw
 * NotSupportedInOfflineModeException instead.
 */
using Pelberia.Data.OfflineSupport;
using Pelberia.Data.Queries;
using LanvaLix.Editor;

namespace Pelberia.Data.Local.Queries;

public class LocalEditsProvider : IDataEditsProvider
{
    private readonly IPermanentStore<CustomerEdit> _editsStore;

    public LocalEditsProvider(IPermanentStoreFactory permanentStoreFactory)
    {
        _editsStore = permanentStoreFactory.CreateCustomerEditStore();
    }

    public async Task<CustomerEditState> Get(string editId, CancellationToken cancellation = default)
    {
        cancellation.ThrowIfCancellationRequested();

        var editEntity = await _editsStore.GetAsync<string>(editId, cancellation).ConfigureAwait(false);

        var edit = new CustomerEditState(editEntity);
        return edit;
    }

    public async Task<IEnumerable<CustomerEditState>> Get(string[] editIds, CancellationToken cancellation = default)
    {
        cancellation.ThrowIfCancellationRequested();

        // Typing the ids as IEnumerable makes the predicate's Contains bind to the LINQ extension;
        // ids that are not in the store are simply absent from the result.
        var ids = editIds.AsEnumerable();
        var queryBuilder = new ExpressionBuilder<CustomerEdit>().When(e => ids.Contains(e.Id));
        var editEntities = await _editsStore.QueryAsync(queryBuilder.Build(), cancellation).ConfigureAwait(false);

        var edits = editEntities.Select(e =>
        {
            return new CustomerEditState(e);
        }).ToArray();
        return edits;
    }

    public async Task<IEnumerable<CustomerEditState>> GetAll(EditType? type = null, DateTime? since = null, CancellationToken cancellation = default)
    {
        cancellation.ThrowIfCancellationRequested();

        var queryBuilder = new ExpressionBuilder<CustomerEdit>()
            .When(since, e => e.Updated > since);

        // The type filter is added only when a type is given; with no type, edits of every type
        // pass.
        if (type.HasValue)
        {
            if (type.Value == EditType.MyMagicClips)
            {
                // Special case for MyMagicClips, where we want to show both MyMagicClips and MyMagicClips_Edit edits.
                queryBuilder = queryBuilder.When(type, e => e.EditType == EditType.MyMagicClips || e.EditType == EditType.MyMagicClips_Edit);
            }
            else
            {
                queryBuilder = queryBuilder.When(type, e => e.EditType == type);
            }
        }

        var editEntities = await _editsStore.QueryAsync(queryBuilder.Build(), cancellation).ConfigureAwait(false);

        // Newest edits come first. The sequence is not materialised, so a new CustomerEditState is
        // created for each edit every time the caller enumerates it.
        var edits = editEntities.OrderByDescending(e => e.Updated)
            .Select(e =>
            {
                return new CustomerEditState(e);
            });
        
        return edits;
    }

    public Task<IEnumerable<CustomerEditState>> GetSentEdits(string originalEditId, CancellationToken cancellation = default)
    {
        // Cancellation is checked before the throw, so a cancelled token raises
        // OperationCanceledException rather than the offline exception.
        cancellation.ThrowIfCancellationRequested();
        // Sent edits are kept by the server only.
        throw new NotSupportedInOfflineModeException("Sent edits are not available in offline mode", nameof(GetSentEdits));
    }

    public Task<IEnumerable<CustomerEditState>> GetDeletedEdits(CancellationToken cancellation = default)
    {
        cancellation.ThrowIfCancellationRequested();
        // The deleted edits list is the server's, as the sent edits are.
        throw new NotSupportedInOfflineModeException("Deleted edits are not available in offline mode", nameof(GetDeletedEdits));
    }
}
