/*
 * Reads edits folders from the local permanent store, either one by id or all of them sorted by
 * their Updated value.
 */
using Pelberia.Api.Commands.Editor;
using Pelberia.Data.OfflineSupport;
using Pelberia.Data.Queries;
using LanvaLix;
using LanvaLix.Editor;

namespace Pelberia.Data.Local.Queries;

public class LocalEditsFoldersProvider : IDataEditsFoldersProvider
{
    private readonly IPermanentStore<EditsFolder> _editsFoldersStore;

    public LocalEditsFoldersProvider(IPermanentStoreFactory permanentStoreFactory)
    {
        _editsFoldersStore = permanentStoreFactory.CreateEditsFolderStore();
    }
    
    public async Task<EditsFolder?> Get(string folderId, CancellationToken cancellation = default)
    {
        // An already-cancelled token throws here, before the store is touched.
        cancellation.ThrowIfCancellationRequested();
        return await _editsFoldersStore.GetAsync(folderId, cancellation).ConfigureAwait(false);
    }

    public async Task<IEnumerable<EditsFolder>> GetAll(CancellationToken cancellation = default)
    {
        cancellation.ThrowIfCancellationRequested();
        // No conditions are added to the builder before Build, and the resulting expression is
        // what the store query receives.
        var builder = new ExpressionBuilder<EditsFolder>();
        var expression = builder.Build();
        var loadedSamples = await _editsFoldersStore.QueryAsync(expression, cancellation).ConfigureAwait(false);
        // Sorting is done in memory after the query, with the most recently updated folder first.
        return loadedSamples.OrderByDescending(f => f.Updated);
    }
}
