/*
 * Holds a permanent store and a change store for one entity type and maps inserts, updates and
 * deletes onto that store, running the store calls on the thread pool; subclasses reuse the
 * protected fields and query helpers.
 */
using Pelberia.Data.OfflineSupport;
using LanvaLix;

namespace Pelberia.Baseball.Data.Provider.Local;

public abstract partial class LocalDataProviderBase<T> : ILocalDataProvider where T : IApiEntity
{
    protected readonly IPermanentStore<T> _store;
    protected readonly IChangesStore<T> _changeStore;
    protected readonly IdFactory _idFactory;

    protected LocalDataProviderBase(IPermanentStore<T> store, IChangesStore<T> changeStore, IdFactory idFactory)
    {
        _store = store;
        _changeStore = changeStore;
        _idFactory = idFactory;
    }

    /// <summary>
    /// Insert and Update follow the same path: an empty input does nothing, otherwise Prepare runs
    /// on the entities and the store's Refresh writes them.
    /// </summary>
    public virtual Task Insert(IEnumerable<T> entities)
    {
        if (entities.IsEmpty() == true) return Task.CompletedTask;

        Prepare(entities);

        return Task.Run(() => _store.Refresh(entities));
    }

    /// <summary>
    /// Single-entity overloads wrap the entity in a one-element collection and call the batch
    /// version.
    /// </summary>
    public virtual Task Insert(T entity) => Insert([entity]);

    protected Task<IEnumerable<T>> Get(CancellationToken cancellation = default) => _store.QueryAsync(cancellation: cancellation);

    protected Task<IEnumerable<T>> Get(System.Linq.Expressions.Expression<Func<T, bool>> predicate, CancellationToken cancellation = default)
        => _store.QueryAsync(predicate, cancellation);

    public virtual Task Update(IEnumerable<T> entities)
    {
        if (entities.IsEmpty() == true) return Task.CompletedTask;

        Prepare(entities);

        return Task.Run(() => _store.Refresh(entities));
    }

    public virtual Task Update(T entity) => Update([entity]);

    public virtual Task DeleteById(IEnumerable<string> ids)
    {
        return ids.IsEmpty() == true ? Task.CompletedTask : Task.Run(() => _store.Remove(ids));
    }

    public virtual Task DeleteById(string entityId) => DeleteById([entityId]);

    /// <summary>
    /// Undelete always throws NotSupportedException.
    /// </summary>
    public Task Undelete(IEnumerable<string> ids) => throw new NotSupportedException();

    /// <summary>
    /// True only when a pending (not yet synced) insert for this id exists; the changes store is the user's own.
    /// </summary>
    public bool IsCreatedOfflineInSameSession(string entityId)
    {
        // Blocks until the change store returns every pending change, then looks for an Add whose
        // ChangedEntityId equals entityId.
        var changes = _changeStore.GetAll().GetAwaiter().GetResult();

        return changes.Any(c => c.ChangedEntityId == entityId && c.Type == ChangeType.Add);
    }
}
