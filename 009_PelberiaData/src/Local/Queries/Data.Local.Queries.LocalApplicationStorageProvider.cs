/*
 * Loads named application data from the offline permanent store, and builds a fresh entity when
 * nothing is stored under the name.
 */
using System.Threading;
using System.Threading.Tasks;
using Pelberia.Data.Entities;
using Pelberia.Data.OfflineSupport;
using Pelberia.Data.Queries;

namespace Pelberia.Data.Local.Queries;

public class LocalApplicationStorageProvider : IDataApplicationStorageProvider
{
    private readonly IPermanentStore<ApplicationDataEntity> _appDataStore;

    public LocalApplicationStorageProvider(IPermanentStoreFactory permanentStoreFactory)
    {
        _appDataStore = permanentStoreFactory.CreateApplicationDataStore();
    }

    public async Task<ApplicationDataEntity> GetApplicationData(string name, CancellationToken cancellation = default)
    {
        cancellation.ThrowIfCancellationRequested();
        // The fallback carries the requested name and a null second argument, so an unknown name
        // returns a built entity rather than null.
        return await _appDataStore.GetAsync(name, cancellation).ConfigureAwait(false) ?? ApplicationDataEntity.From(name, null);
    }
}
