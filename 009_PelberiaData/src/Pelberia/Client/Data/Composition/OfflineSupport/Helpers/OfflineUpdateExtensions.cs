/*
 * Reconciles a permanent offline store with the online half of a query result. Online items are
 * converted to store models and refreshed into the store. Offline items whose id no longer appears
 * online are then removed. Three thin overloads fix how the id and the stored model are taken from
 * an item, either the item itself or its Data, and all of them feed the general OfflineUpdate.
 * Refresh runs before the removal pass, and both passes key items by the same id selector.
 */
using System.Collections.Immutable;
using Pelberia.Data;
using static Pelberia.Data.Composition.Flow;
using Pelberia.Data.OfflineSupport;
using LanvaLix;
using Serilog;

namespace Pelberia.Client.Data.Composition.OfflineSupport.Helpers;

public static class OfflineUpdateExtensions
{
    internal static Task OfflineUpdateData<T>(this IPermanentStore<T> store, QueryResults<IEnumerable<T>> queryResult,
        CancellationToken cancellation) where T : class, IDataEntity =>
        store.OfflineUpdate(queryResult, x => x.Id, x => x, cancellation);

    internal static Task OfflineUpdate<TStore, TModel>(this IPermanentStore<TStore> store,
        QueryResults<IEnumerable<TModel>> queryResult, CancellationToken cancellation)
        where TStore : class, IDocument
        where TModel : ModelState<TStore> =>
        store.OfflineUpdate(queryResult, x => x.Data.Id, x => x.Data, cancellation);

    internal static Task OfflineUpdate<T>(this IPermanentStore<T> store, QueryResults<IEnumerable<T>> queryResult,
        CancellationToken cancellation) where T : class, IDocument => store.OfflineUpdate(queryResult, x => x.Id, x => x, cancellation);

    internal static async Task OfflineUpdate<TStore, TModel>(
        this IPermanentStore<TStore> store,
        QueryResults<IEnumerable<TModel>> queryResult,
        Func<TModel, string> idSelector,
        Func<TModel, TStore> storeModelFactory,
        CancellationToken cancellation)
        where TStore : class
    {
        var offlineUpdateModels = queryResult.OnlineResult.Result.Select(storeModelFactory).ToArray();
        // An empty online result skips Refresh but still reaches the removal pass, so every
        // offline item is then deleted.
        if (offlineUpdateModels.Length > 0)
        {
            await store.Refresh(offlineUpdateModels, cancellation);
        }
            
        await store.OfflineRemoveOnly(queryResult, idSelector, cancellation);
    }

    internal static async Task OfflineRemoveOnly<TStore, TModel>(
        this IPermanentStore<TStore> store,
        QueryResults<IEnumerable<TModel>> queryResult,
        Func<TModel, string> idSelector,
        CancellationToken cancellation)
        where TStore : class
    {
        var onlineIds = queryResult.OnlineResult.Result.Select(idSelector).ToImmutableHashSet();
        // Example: online ids {a, b} and offline ids {b, c} give a delete list of just c.
        var idsToDelete = queryResult.OfflineResult.Result.Where(e => !onlineIds.Contains(idSelector(e)))
            .Select(idSelector).ToArray();
        if (idsToDelete.Length > 0)
        {
            Log.Information("Deleting {Count} item(s) from {StoreName} offline store",
                idsToDelete.Length, typeof(TStore).Name);
            await store.Remove(idsToDelete, cancellation);
        }
    }
}
