/*
 * Persists application data in a local permanent store created by the factory. SetApplicationData
 * writes the entity through Refresh and returns that write's task, so callers can await it and see
 * its failures.
 */
using Pelberia.Data.Commands;
using Pelberia.Data.Entities;
using Pelberia.Data.OfflineSupport;
using System.Threading.Tasks;

namespace Pelberia.Data.Local.Commands;

public class LocalApplicationStorageCommands : IDataApplicationStorageCommands
{
    private readonly IPermanentStore<ApplicationDataEntity> _appDataStore;

    public LocalApplicationStorageCommands(IPermanentStoreFactory permanentStoreFactory)
    {
        _appDataStore = permanentStoreFactory.CreateApplicationDataStore();
    }

    public Task SetApplicationData(ApplicationDataEntity entity)
    {
        return _appDataStore.Refresh(entity);
    }
}
