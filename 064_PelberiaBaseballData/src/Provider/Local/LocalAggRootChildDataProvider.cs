/*
 * Deletes the children of given parent records from a local store, optionally also clearing their
 * queued offline changes, using the store and change store held by the shared local provider base.
 */
using Pelberia.Data.OfflineSupport;
using LanvaLix;

namespace Pelberia.Baseball.Data.Provider.Local;

public abstract class LocalAggRootChildDataProvider<T> : LocalDataProviderBase<T> where T : class, IApiEntity
{
    protected LocalAggRootChildDataProvider(IPermanentStore<T> store, IChangesStore<T> changeStore, IdFactory idFactory) : base(store, changeStore, idFactory)
    {
    }

    /// <summary>
    /// An empty parentIds returns at once. With cleanChangeStore, the caller's callback supplies
    /// the children, which are then removed by id. Otherwise the selector removes them and the
    /// change store is left untouched.
    /// </summary>
    protected async Task DeleteByParent
    (
        IEnumerable<string> parentIds,
        bool cleanChangeStore,
        Func<Task<IEnumerable<T>>> getChildrenByParents,
        System.Linq.Expressions.Expression<Func<T, bool>> selector
    )
    {
        if (parentIds.IsEmpty() == true) return;

        if (cleanChangeStore == true)
        {
            var children = await getChildrenByParents();

            if (children.IsEmpty() == false)
            {
                var childrenIds = children.Select(c => c.Id).ToArray();

                _store.Remove(childrenIds);

                // && binds tighter than ||, so a change is dropped when its entity is non-null
                // with a listed id, or when its ChangedEntityId is listed.
                _changeStore.DropChanges(c => c.Entity != null && childrenIds.Contains(c.Entity.Id) || childrenIds.Contains(c.ChangedEntityId));
            }
        }
        else _store.Remove(selector);
    }
}
