/*
 * Reads generic items from the offline permanent store: all of them, those of one type, or one by
 * id. List results are materialized before they are returned.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Pelberia.Data.OfflineSupport;
using Pelberia.Data.Queries;
using LanvaLix.Editor;

namespace Pelberia.Data.Local.Queries;

public class LocalGenericItemsProvider : IDataGenericItemsProvider
{
    private readonly IPermanentStore<GenericItem> _genericItemsStore;

    public LocalGenericItemsProvider(IPermanentStoreFactory permanentStoreFactory)
    {
        _genericItemsStore = permanentStoreFactory.CreateGenericItemsStore();
    }

    public async Task<IEnumerable<GenericItem>> GetAllByType(GenericItemType type, CancellationToken cancellation = default)
    {
        // Type is matched by comparing the integer values of the stored enum and the requested
        // enum.
        var results = await _genericItemsStore.QueryAsync(hi => (int)hi.Type == (int)type, cancellation).ConfigureAwait(false);
        return results.ToList();
    }

    public async Task<IEnumerable<GenericItem>> GetAll(CancellationToken cancellation = default)
    {
        // A null filter is passed for the unfiltered listing.
        var results = await _genericItemsStore.QueryAsync(null, cancellation).ConfigureAwait(false);
        return results.ToList();
    }

    public async Task<GenericItem> GetById(string id, CancellationToken cancellation = default)
    {
        return await _genericItemsStore.GetAsync(id, cancellation).ConfigureAwait(false);
    }
}
