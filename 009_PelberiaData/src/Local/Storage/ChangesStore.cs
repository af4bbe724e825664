/*
 * Keeps pending add, update and delete changes for entities of type T in a local database, and
 * lets callers look them up, drop them, record failed retries and re-key them. Each Register
 * method builds Change<T> records through a ChangeFactory and stores them. It then queries back
 * the ids of every stored change for the affected entity ids, so the result also includes changes
 * registered earlier for those entities. The database is opened on first use and reused
 * afterwards.
 */
using Pelberia.Data.OfflineSupport;
using Pelberia.Data.Utils;
using System.Linq.Expressions;

namespace Pelberia.Data.Local.Storage;
public class ChangesStore<T>(Func<ILocalDatabase> dbFactory, IdFactory idFactory, IdSelector idSelector) : IChangesStore<T>
{
    private readonly IdSelector _idSelector = idSelector;
    private readonly ChangeFactory<T> _changeFactory = new(idFactory, idSelector);

    /// <summary>
    /// With ExecutionAndPublication, concurrent first callers trigger a single factory call and
    /// share its result. If that call throws, Lazy caches the exception and rethrows it on every
    /// later access.
    /// </summary>
    private readonly Lazy<ILocalDatabase> _database = new(dbFactory, LazyThreadSafetyMode.ExecutionAndPublication);
    public async Task<IEnumerable<string>> RegisterAdd(T entity)
    {
        var db = _database.Value;
        var change = _changeFactory.Create(entity, ChangeType.Add);
        await db.Store(change);
        return await GetChangesByEntities(entity);
    }
    public async Task<IEnumerable<string>> RegisterAdd(IEnumerable<T> entities)
    {
        var db = _database.Value;
        var changes = entities.Select(entity => _changeFactory.Create(entity, ChangeType.Add)).ToList();

        await db.Store<Change<T>>(changes);
        return await GetChangesByEntities(entities);
    }

    public async Task<IEnumerable<string>> RegisterUpdate(T entity)
    {
        var db = _database.Value;
        var change = _changeFactory.Create(entity, ChangeType.Update);
        await db.Store(change);
        return await GetChangesByEntities(entity);
    }
    public async Task<IEnumerable<string>> RegisterUpdate(IEnumerable<T> entities)
    {
        var db = _database.Value;
        var changes = entities.Select(entity => _changeFactory.Create(entity, ChangeType.Update)).ToList();

        await db.Store<Change<T>>(changes);
        return await GetChangesByEntities(entities);
    }
    public async Task<IEnumerable<string>> RegisterDelete(string entityId)
    {
        var db = _database.Value;
        // Delete changes are built from the id alone, so no entity instance is needed to register
        // a removal.
        var change = _changeFactory.Delete(entityId);
        await db.Store(change);
        return await GetChangesByEntities(entityId);
    }
    public async Task<IEnumerable<string>> RegisterDelete(IEnumerable<string> entitiesId)
    {
        var db = _database.Value;
        var changes = entitiesId.Select(entityId => _changeFactory.Delete(entityId)).ToList();
        await db.Store<Change<T>>(changes);
        return await GetChangesByEntities(entitiesId);
    }
    
    public async Task DropChange(string changeId)
    {
        await _database.Value.Remove<Change<T>, string>(changeId);
    }
    public async Task DropChanges(IEnumerable<string> changesId)
    {
        await _database.Value.Remove<Change<T>, string>(changesId);
    }
    public async Task DropChanges(ChangeSet<T> changeSet)
    {
        await _database.Value.Remove<Change<T>, string>(changeSet.Select(ch => ch.Id));
    }
    public async Task DropChanges(IEnumerable<ChangeSet<T>> changeSets)
    {
        var db = _database.Value;
        // Ids from all change sets are flattened into one array for a single Remove call; for
        // example, sets holding 2 and 3 changes give 5 ids.
        var changesId = changeSets.SelectMany(cs => cs.Select(c => c.Id)).ToArray();
        await db.Remove<Change<T>, string>(changesId);
    }
    public Task DropChanges(IEnumerable<Change<T>> changes)
    {
        return DropChanges(changes.Select(c => c.Id));
    }

    public async Task<IEnumerable<Change<T>>> GetByEntityId(string entityId)
    {
        return await _database.Value.Query((Change<T> ch) =>
        ch.ChangedEntityId == entityId);
    }

    public async Task<IEnumerable<Change<T>>> GetAll()
    {
        return await _database.Value.Query<Change<T>>(null);
    }

    public async Task SetChangesFailed(ChangeSet<T> changeSet)
    {
        var db = _database.Value;
        var change = changeSet.GetLastChange(true);
        if (change is not null)
        {
            // The change is read again from the database so the retry count is raised on the
            // stored copy rather than on the copy in the change set. If either lookup returns
            // null, nothing is written.
            change = await db.Get<Change<T>, string>(change.Id);
            if (change is not null)
            {
                change.LastRetry = DateTime.UtcNow;
                change.RetriedCount++;
                await db.Store(change);
            }
        }
    }

    /// <summary>
    /// Removes the query matches that TakeAllButLast yields and leaves the last match in place, so
    /// which change survives depends on the order Query returns them in.
    /// </summary>
    public async Task KeepOnlyLastChange(Expression<Func<Change<T>, bool>> predicate)
    {
        var db = _database.Value;
        var changes = (await db.Query(predicate))
            .TakeAllButLast();
        await db.Remove<Change<T>, string>(changes.Select(ch => ch.Id));
    }

    private Task<IEnumerable<string>> GetChangesByEntities(T entity)
    {
        return GetChangesByEntities(Enumerable.Repeat(entity, 1));
    }
    private Task<IEnumerable<string>> GetChangesByEntities(string entityId)
    {
        return GetChangesByEntities(Enumerable.Repeat(entityId, 1));
    }

    private async Task<IEnumerable<string>> GetChangesByEntities(IEnumerable<T> entities)
    {
        // Ids are copied into an array first, so the query predicate captures a fixed set instead
        // of re-running the selector for each comparison.
        var entityIds = entities.Select(e => _idSelector.GetIdFromEntity(e)).ToArray();
        return await GetChangesByEntities(entityIds);
    }
    private async Task<IEnumerable<string>> GetChangesByEntities(IEnumerable<string> entityIds)
    {
        return (await _database.Value.Query((Change<T> ch)
            => entityIds.Contains(ch.ChangedEntityId)))
            .Select(ch => ch.Id)
            .ToArray();
    }

    /// <summary>
    /// Sets newEntityId on ChangedEntityId of every change for the old id. It also sets it inside
    /// the stored entity when a change carries one, then stores all changes back in one call.
    /// </summary>
    public async Task UpdateChangesEntityId(string previousEntityId, string newEntityId)
    {
        var db = _database.Value;
        // ToArray holds the loaded change objects, so the edits made in the loop are exactly the
        // objects stored below.
        var changes = (await GetByEntityId(previousEntityId)).ToArray();
        foreach (var change in changes)
        { 
            if (change.Entity is not null)
            {
                _idSelector.SetIdOfEntity(change.Entity, newEntityId);
            }
            change.ChangedEntityId = newEntityId;
        }
        await db.Store<Change<T>>(changes);
    }
}
