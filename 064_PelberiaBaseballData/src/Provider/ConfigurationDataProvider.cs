/*
 * Configuration entries are read and written through a web provider and a local provider, chosen
 * by the context's mode. Every successful online read is refreshed into the permanent store, so
 * the local copy follows the last web answer. Writes go to the web first and are then repeated on
 * the local provider. In offline or Local mode, writes run on the local provider only and are also
 * recorded in the change store.
 */
using Pelberia.Data.OfflineSupport;
using LanvaLix.Config;
using ApplicationId = LanvaLix.Config.ApplicationId;

namespace Pelberia.Baseball.Data.Provider;

internal sealed class ConfigurationDataProvider : OfflineSupportDataProviderBase<IConfigurationDataProvider>, IConfigurationDataProvider
{
    private readonly IPermanentStore<AppStorage> _store;
    /// <summary>
    /// Collects inserts, updates and deletes made while not online, through the RegisterAdd,
    /// RegisterUpdate and RegisterDelete calls below; online writes are not recorded here.
    /// </summary>
    private readonly IChangesStore<AppStorage> _changeStore;

    internal ConfigurationDataProvider(
        IOfflineSupportDataProviderContext context,
        IConfigurationDataProvider webProvider,
        IConfigurationDataProvider localProvider,
        IPermanentStore<AppStorage> store,
        IChangesStore<AppStorage> changesStore
    ) : base(context, webProvider, localProvider)
    {
        _store = store;
        _changeStore = changesStore;
    }


    #region IConfigurationDataProvider Members
    
    public Task<IEnumerable<AppStorage>> GetByOwner(ApplicationId clientId, string ownerId, string directory, CancellationToken cancellation = default)
        => Query(
                p => p.GetByOwner(clientId, ownerId, directory, cancellation), //Web or Local
                () => true, // Always retry online
                async configurations => await _store.RefreshAsync(configurations), // always sync data locally                
                cancellation);

    public Task<IEnumerable<AppStorage>> GetById(IEnumerable<string> ids, CancellationToken cancellation = default)
        => Query(
                p => p.GetById(ids, cancellation), //Web or Local
                () => true, // Always retry online
                async webConfigurations => await _store.RefreshAsync(webConfigurations),// update the local data as well
                cancellation);

    public Task<AppStorage> GetGlobal(ApplicationId clientId, string directory, CancellationToken cancellation = default)
        => Query(
                p => p.GetGlobal(clientId, directory, cancellation), //Web or Local
                () => true, // Always retry online
                async webConfig => await _store.RefreshAsync(webConfig),
                cancellation);

    /// <summary>
    /// If the online insert fails, the error reaches the caller even when the mode has switched to
    /// offline, because the base Execute passes a retryAfterSwitchToOffline that always returns
    /// false for writes.
    /// </summary>
    public Task Insert(IEnumerable<AppStorage> configurationData)
        => Execute(
                command: p => p.Insert(configurationData), 
                registerChangeOffline: () => _changeStore.RegisterAddAsync(configurationData));

    public Task Update(IEnumerable<AppStorage> configurationData)
        => Execute(
                command: p => p.Update(configurationData), 
                registerChangeOffline: () => _changeStore.RegisterUpdateAsync(configurationData));

    public Task DeleteById(IEnumerable<string> configurationIds)
         => Execute(
                command: p => p.DeleteById(configurationIds), 
                registerChangeOffline: () => _changeStore.RegisterDeleteAsync(configurationIds));
    
    #endregion
}
