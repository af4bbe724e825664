/*
 * Records pending add, update and delete changes for entities of type T, and each Register call
 * returns a sequence of strings. Changes can later be dropped by id, by Change or by ChangeSet,
 * and listed either all together or per entity id. The store can also keep only the last change
 * among those matching a predicate, mark a change set as failed, and move recorded changes from
 * one entity id to another.
 */
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Threading.Tasks;

namespace Pelberia.Data.OfflineSupport;

public interface IChangesStore<T>
{
    Task<IEnumerable<string>> RegisterAdd(T entity);

    Task<IEnumerable<string>> RegisterAdd(IEnumerable<T> entities);

    Task<IEnumerable<string>> RegisterUpdate(T entity);

    Task<IEnumerable<string>> RegisterUpdate(IEnumerable<T> entities);

    Task<IEnumerable<string>> RegisterDelete(string entityId);

    Task<IEnumerable<string>> RegisterDelete(IEnumerable<string> entitiesId);

    Task DropChange(string changeId);

    Task DropChanges(IEnumerable<string> changesId);

    Task DropChanges(IEnumerable<Change<T>> changes);

    Task DropChanges(ChangeSet<T> changeSet);

    Task DropChanges(IEnumerable<ChangeSet<T>> changeSets);

    Task KeepOnlyLastChange(Expression<System.Func<Change<T>, bool>> predicate);

    Task<IEnumerable<Change<T>>> GetByEntityId(string entityId);

    Task<IEnumerable<Change<T>>> GetAll();

    Task SetChangesFailed(ChangeSet<T> changeSet);

    Task UpdateChangesEntityId(string previousEntityId, string newEntityId);
}
