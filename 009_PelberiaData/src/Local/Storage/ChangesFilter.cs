/*
 * Turns stored change records into per-entity ChangeSets. Get wraps one entity's records as
 * returned by the store. GetAll loads every record, drops those without a ChangedEntityId, groups
 * the rest by it, keeps the sets that pass the predicate and keys them by entity id.
 */
using Pelberia.Data.OfflineSupport;

namespace Pelberia.Data.Local.Storage;

public class ChangesFilter<T>(IChangesStore<T> changesStore) : IChangesFilter<T>
{
    public async Task<ChangeSet<T>> Get(string changedEntityId)
    {
        var changes = await changesStore.GetByEntityId(changedEntityId);
        return new ChangeSet<T>(changedEntityId, changes);
    }

    public async Task<IDictionary<string, ChangeSet<T>>> GetAll(System.Func<ChangeSet<T>, bool> changeSetPredicate)
    {
        var changes = await changesStore.GetAll();
        return changes
            .Where(change => change.ChangedEntityId is not null)
            .GroupBy(change => change.ChangedEntityId!)
            .Select(changeGroup => new ChangeSet<T>(changeGroup.Key, changeGroup))
            .Where(changeSetPredicate)
            .ToDictionary(g => g.ChangedEntityId, g => g);
    }
}
