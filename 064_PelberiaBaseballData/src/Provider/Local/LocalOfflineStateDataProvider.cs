/*
 * Keeps per-entity offline state entries and per-user app state in two lazily created local
 * stores, so neither store is built until first used. Entries can be read by type or by id, are
 * created or updated only when none is marked Online, and are removed by id and type together. App
 * state is keyed by user id, and its LastUpdated is marked as UTC when read.
 */
using Pelberia.Baseball.Model.Games;
using Pelberia.Data.OfflineSupport;
using LanvaLix.Local;
using System.Linq.Expressions;

namespace Pelberia.Baseball.Data.Provider.Local;

internal sealed class LocalOfflineStateDataProvider(
    Lazy<IPermanentStore<OfflineStateEntry>> store,
    Lazy<IPermanentStore<AppOfflineStateEntry>> appStore) : ILocalDataProvider, IOfflineStateDataProvider
{
    private readonly Lazy<IPermanentStore<OfflineStateEntry>> _store = store;
    private readonly Lazy<IPermanentStore<AppOfflineStateEntry>> _appStore = appStore;

    public Task<IEnumerable<OfflineStateEntry>> GetAll(CancellationToken cancellation = default) =>
        _store.Value.QueryAsync(null, cancellation);

    public async Task<IEnumerable<OfflineStateEntry>> GetByType(OfflineStateEntityType entityType, CancellationToken cancellation = default)
    {
        var result = await _store.Value.QueryAsync(s => s.EntityType == entityType, cancellation);
        // For Game entries, an empty typed query triggers a second pass. All entries are loaded,
        // filtered by type in memory, written back with Update and then returned.
        if (entityType == OfflineStateEntityType.Game && !result.Any())
        {
            result = await GetAll(cancellation);
            result = result.Where(x => x.EntityType == entityType).ToArray();
            _store.Value.Update(result, cancellation);
        }
        return result;
    }

    public Task<IEnumerable<OfflineStateEntry>> Get(OfflineStateEntityType entityType, IEnumerable<string> entityIds, CancellationToken cancellation = default)
    {
        // An empty id list returns before the lazy store is touched, so the store is not created
        // by that call.
        if (entityIds.IsEmpty())
            return Task.FromResult(Enumerable.Empty<OfflineStateEntry>());

        return _store.Value.QueryAsync(e => e.EntityType == entityType && entityIds.Contains(e.EntityId), cancellation);
    }

    public async Task<AppOfflineStateEntry?> GetAppState(string userId, CancellationToken cancellation = default)
    {
        var entry = await _appStore.Value.GetAsync(userId, cancellation);
        if (entry != null && entry.LastUpdated != null)
        {
            // SpecifyKind changes only the Kind, not the clock value, so a stored 14:00 reads back
            // as 14:00 UTC.
            entry.LastUpdated = DateTime.SpecifyKind(entry.LastUpdated, DateTimeKind.Utc);
        }
        return entry;
    }

    public Task CreateOrUpdate(AppOfflineStateEntry entity)
    {
        _appStore.Value.Refresh(entity);
        return Task.CompletedTask;
    }

    public Task Create(IEnumerable<OfflineStateEntry> entities)
    {
        // The Online check covers the whole batch before any write, so a single Online entry
        // rejects all of them and nothing is stored.
        if (entities.Any(e => e.OfflineState == EntityOfflineState.Online))
        {
            throw new InvalidOperationException("Cannot create offline game with GameOfflineState.Online.");
        }

        // An empty batch skips the Refresh call.
        if (entities.Any())
        {
            _store.Value.Refresh(entities);
        }

        return Task.CompletedTask;
    }

    public Task Update(IEnumerable<OfflineStateEntry> entities)
    {
        if (entities.Any(e => e.OfflineState == EntityOfflineState.Online))
        {
            throw new InvalidOperationException("Cannot update offline game with GameOfflineState.Online.");
        }

        if (entities.Any())
        {
            _store.Value.Refresh(entities);
        }
        return Task.CompletedTask;
    }

    public Task Delete(string entityId, OfflineStateEntityType entityType)
    {
        // Removal matches both id and type, so entries with the same id but another type stay.
        _store.Value.Remove(e => e.EntityId == entityId && e.EntityType == entityType);
        return Task.CompletedTask;
    }
}
