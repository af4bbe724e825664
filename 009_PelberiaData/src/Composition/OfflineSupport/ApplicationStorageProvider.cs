/*
 * Serves named application data through IFlow.ProcessQuery, which gets a local query, a web query,
 * a step that caches an online result in the permanent store and a step that overlays offline
 * edits not yet synced. The overlay step reads the pending change set for the name from the
 * changes filter. When the online query succeeded, it keeps the online AppStorageId on the merged
 * entity.
 */
using Pelberia.Data.Entities;
using Pelberia.Data.Queries;
using Pelberia.Data.OfflineSupport;
using Pelberia.Data.Local.Storage;
using Pelberia.Data.Local;
using System;
using System.Threading;
using System.Threading.Tasks;



namespace Pelberia.Data.Composition.OfflineSupport;

/// <summary>
/// App data provider with support for local caching and offline changes
/// </summary>
internal class ApplicationStorageProvider : IDataApplicationStorageProvider
{
    private readonly IDataApplicationStorageProvider _localProvider;
    private readonly IDataApplicationStorageProvider _webProvider;
    private readonly IPermanentStore<ApplicationDataEntity> _appDataStore;
    private readonly IChangesFilter<ApplicationDataEntity> _appDataChangesFilter;
    private readonly IFlow _flow;
    private readonly IOffline _offline;

    /// <param name="permanentStoreFactory">
    /// Permanent store to cache and read data from
    /// </param>
    /// <param name="changesStoreFactory">
    /// Changes store to get the locally changed data from
    /// </param>
    public ApplicationStorageProvider(IDataApplicationStorageProvider localProvider, IDataApplicationStorageProvider webProvider,
                                      IPermanentStoreFactory permanentStoreFactory, IChangesStoreFactory changesStoreFactory, IFlow flow, IOffline offline)
    {
        _localProvider = localProvider;
        _webProvider = webProvider;
        // Only flow and offline are null-checked. The factories are called once here to build the
        // store and the changes filter that every later query reuses.
        _flow = flow ?? throw new ArgumentNullException(nameof(flow));
        _offline = offline ?? throw new ArgumentNullException(nameof(offline));

        _appDataStore = permanentStoreFactory.CreateApplicationDataStore();
        var changesStore = changesStoreFactory.CreateApplicationDataChangesStore();
        _appDataChangesFilter = ChangesFilterFactory.CreateApplicationDataChangesFilter(changesStore);
    }

    public Task<ApplicationDataEntity> GetApplicationData(string name, CancellationToken cancellation = default)
    {
        return _flow.ProcessQuery(async cancellationToken => await _localProvider.GetApplicationData(name, cancellationToken),
            async cancellationToken => await _webProvider.GetApplicationData(name, cancellationToken),
            offlineUpdate: appData => _appDataStore.Refresh(appData.OnlineResult.Result, cancellation),
            mergeOfflineChanges: async context =>
                   {
                       var entity = context.Result;
                       var offlineMergedResult = await ApplyPendingChanges(entity, name);
                       // Applying a change set replaces the entity with the entity of the last add
                       // or update change, so the online AppStorageId is copied back onto it. When
                       // online did not succeed, the merged entity keeps its own id.
                       if (context.OnlineSuccess)
                       {
                           offlineMergedResult.AppStorageId = context.Result.AppStorageId;
                       }

                       return offlineMergedResult;
                   },
            publishChanges: null, cancellation: cancellation, callerName: "GetApplicationData");
    }

    private async Task<ApplicationDataEntity> ApplyPendingChanges(ApplicationDataEntity entity, string name)
    {
        var result = entity;
        // TryQuery reports a failure in changesResult rather than throwing, so a failing changes
        // store only logs a warning and the entity comes back unmerged.
        var changesResult = await _offline.TryQuery(() => _appDataChangesFilter.Get(name));
        if (!changesResult.Success)
        {
            Logger.Warning(changesResult.Error, $"Failed to apply changes for '{name}'");
        }

        // Changes are applied only when the query succeeded, returned a change set and that set
        // has changes; otherwise the input entity is returned as is.
        if (changesResult.Success && changesResult.Result != null && changesResult.Result.HasChanges)
        {
            result = result.ApplyChanges(changesResult.Result);
        }

        return result;
    }
}
